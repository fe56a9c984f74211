/*
 * Checks the RD06_WiFi parser, which skips the leading 4-byte block, decodes the alarm block and
 * keeps the tag block's record hex only for type 00. It also checks TAG.ConvertTag06 on
 * comma-separated records.
 */
using BELROVEL.RD06_WiFi.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class RD06WiFiTests
    {
        [Theory]
        [InlineData("00", "00000071800BB840FA3246")]
        [InlineData("01", null)]
        public void ReportReadsTheTagListOnlyForTagType0(string type, string expectedTags)
        {
            // A skipped block of 4 bytes, the alarm block, then the tag block.
            var report = new Generic().Analysis(Packet.Build("0004 1F901F90" + "0008 01 40 0000 012C 04B0" +
                "000E" + type + "01 0B 00000071 80 0BB8 40FA 32 46"));

            Assert.Equal(Packet.IMEI, report.IMEI);
            Assert.Equal(Packet.Clock, report.RTC);
            // Terminal byte 0x40 is printed as 01000000, and 0x012C = 300 gives VBV 3.00.
            Assert.Equal(("01", "01000000", 3.00m, 12.00m), (report.Alram, report.TerminalInfo, report.VBV, report.VCV));
            Assert.Equal(expectedTags, report.TagList);
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Fact]
        public void ConvertTag06()
        {
            var tags = new TAG().ConvertTag06("00000071800BB840FA3246,00000072000C8080FA324600,0000007300");

            Assert.Equal(2, tags.Count);
            // 0x0BB8 = 3000 gives 3.0 V, 0x40FA gives -25.0 and the last byte 0x46 = 70 gives RSSI
            // -70; the 8-digit third record is dropped.
            Assert.Equal(("00000071", true, 3.0m, -25.0m, 0.5m, -70),
                (tags[0].SN, tags[0].IsLowVoltage, tags[0].VBV, tags[0].Temperature, tags[0].Humidity, tags[0].RSSI));
            // Bit 15 marks the temperature invalid; RSSI is read only from a record of 22 digits.
            Assert.Equal(("00000072", false, -1000m, -1000), (tags[1].SN, tags[1].IsLowVoltage, tags[1].Temperature, tags[1].RSSI));
            Assert.Null(new TAG().ConvertTag06(null));
            Assert.Null(new TAG().ConvertTag06(""));
        }
    }
}
