/*
 * Checks the LoRa parser, which fills TagList with the tag section's record hex only when its type
 * byte is 01. It also checks TAG.ConvertTag06, which reads the optional RSSI byte and clock from
 * each record.
 */
using BELROVEL.LoRa.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class LoRaTests
    {
        [Theory]
        [InlineData("01", "00000071800E1040FA324B")]
        [InlineData("02", null)]
        public void ReportReadsTheTagListOnlyForTagType1(string type, string expectedTags)
        {
            var report = new Generic().Analysis(Packet.Build("0004 1234ABCD" + "0008 01 00 1F 05 0172 04B0" +
                "000E" + type + "01 0B 00000071 80 0E10 40FA 32 4B"));

            Assert.Equal((Packet.IMEI, "0402", Packet.Clock), (report.IMEI, report.HardwareType, report.RTC));
            // Status byte 05 is printed as the bits 00000101, and 0x0172 = 370 gives 3.70 V.
            Assert.Equal(("1234ABCD", "01", 31, "00000101", 3.70m, 12.00m),
                (report.LACCI, report.Alram, report.GSMCSQ, report.GSMStatus, report.VBV, report.VCV));
            Assert.Equal(expectedTags, report.TagList);
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Fact]
        public void ConvertTag06()
        {
            // Humidity byte 0x65 = 101 would be 1.01, over 1, so it becomes -1000; 0x4B = 75 gives
            // RSSI -75; the 20-digit second record leaves RSSI -1000 and RTC null.
            var tags = new TAG().ConvertTag06("00000071800E1040FA654B18071F0A1E00,00000072000E1000FA32");

            Assert.Equal(2, tags.Count);
            // Humidity over 1 becomes -1000; the clock is kept as text.
            Assert.Equal(("00000071", true, 3.6m, -25.0m, -1000m, -75, "2024/07/31 10:30:00"),
                (tags[0].SN, tags[0].IsLowVoltage, tags[0].VBV, tags[0].Temperature, tags[0].Humidity, tags[0].RSSI, tags[0].RTC));
            Assert.Equal((25.0m, 0.5m, -1000, null), (tags[1].Temperature, tags[1].Humidity, tags[1].RSSI, tags[1].RTC));
        }
    }
}
