/*
 * Runs the TT11_3G GPS block through the TT11B parser, whose cell block is 8 bytes with a 4-byte
 * LAC/CI, and checks the same GPS, MNC, terminal and temperature results.
 */
using System;
using BELROVEL.TT11B.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class TT11BTests
    {
        [Theory]
        [InlineData("8123", 123, "412C", -3.00)]
        [InlineData("0123", 23, "812C", -1000)]
        public void ReportWithGpsCellAndTerminalBlocks(string mnc, int expectedMnc, string temperature, double expectedTemperature)
        {
            // 0x412C has bit 14 over 0x12C = 300, giving -3.00, and 0x32 = 50 gives humidity 0.50.
            var report = new Generic().Analysis(Packet.Build(TT113GTests.Gps + "0008 1234ABCD 0460" + mnc + "0009 0A 80 1F 01 0172" + temperature + "32"));

            Assert.Equal((Packet.IMEI, Packet.Clock, "02", new DateTime(2024, 7, 31, 9, 0, 0)), (report.IMEI, report.RTC, report.GPSStatus, report.GPSTime));
            Assert.Equal((-30m, -60m, 3.5m, 100, 300, 10.0m, 8),
                (report.Lat, report.Lng, report.HDOP, report.Altitude, report.Angle, report.Speed, report.SatelliteNumber));
            Assert.Equal(("1234ABCD", 460, expectedMnc), (report.LACCI, report.MCC, report.MNC));
            Assert.Equal(("0A", "10000000", 31, 3.70m, 0.50m), (report.Alram, report.TerminalInfo, report.GSMCSQ, report.VBV, report.Humidity));
            Assert.Equal((decimal)expectedTemperature, report.Temperature);
            Assert.Equal(Packet.Serial, report.Serial);
        }
    }
}
