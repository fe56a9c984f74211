/*
 * Checks the WF501 report parser on its single 10-byte block, including an empty block, and the
 * WF501 command-reply parser with and without response data.
 */
using BELROVEL.WF501.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class WF501Tests
    {
        [Fact]
        public void Report()
        {
            var report = new Generic().Analysis(Packet.Build("000A 92 01 1F 83 0186 4069 157C"));

            Assert.Equal((Packet.IMEI, "0402", Packet.Clock), (report.IMEI, report.HardwareType, report.RTC));
            // 0x0186 = 390 gives 3.90 V; 0x4069 has bit 14 over 0x69 = 105, giving -10.5; 0x157C =
            // 5500 gives 5.5.
            Assert.Equal(("92", "00000001", 31, "10000011", 3.90), (report.Alram, report.TerminalInfo, report.RSSI, report.WiFiStatus, report.VBV));
            Assert.Equal((-10.5, 5.5), (report.Temperature, report.Humidity));
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Theory]
        [InlineData("000A 92 01 1F 83 0186 0069 957C", "92", 10.5, -1000)]
        [InlineData("0000", "AA", -1000, -1000)]
        public void PositiveTemperatureInvalidHumidityAndEmptyBlock(string body, string alarm, double temperature, double humidity)
        {
            var report = new Generic().Analysis(Packet.Build(body));

            // Bit 15 in 0x957C makes humidity -1000; an empty block leaves alarm AA and both
            // readings at -1000.
            Assert.Equal((alarm, temperature, humidity, Packet.Serial), (report.Alram, report.Temperature, report.Humidity, report.Serial));
        }

        [Theory]
        [InlineData("03 0007 00 ABCD", 3, true, "ABCD")]
        [InlineData("05 0007 01", 5, false, null)]
        public void CommandReply(string body, int mode, bool status, string responseData)
        {
            var reply = new CMD().Analysis(Packet.Build(body));

            Assert.Equal((Packet.IMEI, "01.02.03.04", Packet.Clock), (reply.IMEI, reply.FirmwareVersion, reply.RTC));
            // Status byte 00 gives true and 01 gives false; with nothing after the status byte,
            // the data is null.
            Assert.Equal((mode, "007", status, responseData, Packet.Serial),
                (reply.CommandMode, reply.CommandID, reply.CommandResponseStatus, reply.CommandResponseData, reply.Serial));
        }
    }
}
