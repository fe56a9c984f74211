/*
 * Checks the TT11_3G parser on a GPS block, a 10-byte cell block and the terminal block, with the
 * MNC and temperature cases supplied as theory data; TT11BTests reuses the Gps constant.
 */
using System;
using BELROVEL.TT11_3G.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class TT113GTests
    {
        // GPS block, shared with TT11B: status 02 (south, west), GPS time, 30° and 60° in
        // 1/100000 minute, HDOP 3.5, altitude 100, angle 300, speed 10.0, 8 satellites.
        internal const string Gps = "0018 02 18071F090000 0ABA9500 15752A00 0023 0064 012C 0064 08";

        [Theory]
        [InlineData("8123", 123, "412C", -3.00)]
        [InlineData("0123", 23, "812C", -1000)]
        public void ReportWithGpsCellAndTerminalBlocks(string mnc, int expectedMnc, string temperature, double expectedTemperature)
        {
            // 0x0ABA9500 = 180,000,000 is 30 × 60 × 100000, giving 30 degrees; 0x0023 = 35 gives
            // HDOP 3.5; MNC 0x8123 keeps three digits and 0x0123 two; bit 15 in 0x812C makes the
            // temperature -1000.
            var report = new Generic().Analysis(Packet.Build(Gps + "000A 1234ABCD5678 0460" + mnc + "0009 0A 80 1F 01 0172" + temperature + "32"));

            Assert.Equal((Packet.IMEI, Packet.Clock, "02", new DateTime(2024, 7, 31, 9, 0, 0)), (report.IMEI, report.RTC, report.GPSStatus, report.GPSTime));
            Assert.Equal((-30m, -60m, 3.5m, 100, 300, 10.0m, 8),
                (report.Lat, report.Lng, report.HDOP, report.Altitude, report.Angle, report.Speed, report.SatelliteNumber));
            Assert.Equal(("1234ABCD5678", 460, expectedMnc), (report.LACCI, report.MCC, report.MNC));
            Assert.Equal(("0A", "10000000", 31, 3.70m, 0.50m), (report.Alram, report.TerminalInfo, report.GSMCSQ, report.VBV, report.Humidity));
            Assert.Equal((decimal)expectedTemperature, report.Temperature);
            Assert.Equal(Packet.Serial, report.Serial);
        }
    }
}
