/*
 * Checks the TT11 parser on an 8-byte location block and the alarm block, where the header's
 * hardware type decides whether the last byte is read as humidity.
 */
using BELROVEL.TT11.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class TT11Tests
    {
        [Theory]
        [InlineData("0402", 0.55)]
        [InlineData("0401", -1000)]
        public void HumidityIsReadOnlyForHardwareType0402(string hardware, double humidity)
        {
            // A location block of 8 bytes (LAC/CI, MCC, MNC), then the alarm block.
            var report = new Generic().Analysis(Packet.Build("0008 1234ABCD 0466 0011" + "0009 01 00 1F 01 0172 412C 37", hardware));

            // 0x0466 and 0x0011 are read as their hex digits, giving MCC 466 and MNC 11.
            Assert.Equal((Packet.IMEI, Packet.Clock, "1234ABCD", 466, 11), (report.IMEI, report.RTC, report.LACCI, report.MCC, report.MNC));
            Assert.Equal(("01", 31, "00000001", 3.70m, -3.00m), (report.Alram, report.GSMCSQ, report.GSMStatus, report.VBV, report.Temperature));
            Assert.Equal((decimal)humidity, report.Humidity);
            Assert.Equal(Packet.Serial, report.Serial);
        }
    }
}
