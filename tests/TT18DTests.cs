/*
 * Checks the TT18D parser, whose GPS coordinates and station entries are read differently
 * depending on the header's firmware bytes. It also checks the TT18D command-reply parser.
 */
using System;
using BELROVEL.TT18D.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class TT18DTests
    {
        [Fact]
        public void FirmwareFrom0303ReadsDecimalDegrees()
        {
            // GPS status 03 (north, west), two 11-byte station entries (2G, then LTE), the alarm block.
            var report = new Generic().Analysis(Packet.Build(
                "0013 03 18071F090000 01C9C380 03938700 012C 0064" +
                "0017 02 0A 0ABC 1234 046001000000 CA 0DEF 5678 046002000000" +
                "000B 01 80 1F 01 0190 4105 157C 00", firmware: "03030000"));

            Assert.Equal((Packet.IMEI, "03.03.00.00", Packet.Clock, new DateTime(2024, 7, 31, 9, 0, 0)),
                (report.IMEI, report.FirmwareVersion, report.RTC, report.TrackerTime));
            // From 03.03 the coordinates are millionths of a degree: 0x01C9C380 = 30,000,000 gives
            // 30, and 0x03938700 = 60,000,000 gives -60 under west.
            Assert.Equal((30m, "N", -60m, "W", 300m, 18.52m), (report.Lat, report.NS, report.Lng, report.WE, report.Direction, report.Speed));
            // 0x0ABC and 0x1234 come out as their last three hex digits, followed by the 6
            // remaining bytes; the second entry's byte 0xCA gives NetworkType LTE.
            Assert.Equal(new[] { new[] { "ABC", "234", "046001000000" }, new[] { "DEF", "678", "046002000000" } }, report.LACCI);
            Assert.Equal("LTE", report.NetworkType);
            Assert.Equal(("01", "10000000", 31, "00000001", 4.00m), (report.Alram, report.TerminalInfo, report.GSMCSQ, report.GSMStatus, report.VBV));
            // 0x4105 has bit 14 over 0x105 = 261, giving -26.1, and 0x157C = 5500 gives 5.5.
            Assert.Equal((-26.1m, 5.5m, 0m), (report.Temperature, report.Humidity, report.Light));
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Fact]
        public void FirmwareBefore0303ReadsMinutesAndTheEntryLength()
        {
            // GPS status 00 (south, east), one NB station entry of length 8, invalid readings.
            var report = new Generic().Analysis(Packet.Build(
                "0013 00 18071F090000 0ABA9500 15752A00 012C 0064" +
                "000A 01 48 0ABC 1234 04600100" +
                "000B 01 80 1F 01 0190 8105 957C 01"));

            // Before 03.03 the coordinates use TT11_3G's 1/100000-minute scale, and status 00
            // negates only the latitude.
            Assert.Equal((-30m, "S", 60m, "E"), (report.Lat, report.NS, report.Lng, report.WE));
            // The entry byte 0x48 has low four bits 8, matching the 8 bytes that follow it.
            Assert.Equal(new[] { new[] { "ABC", "234", "04600100" } }, report.LACCI);
            Assert.Equal("NB", report.NetworkType);
            // Bit 15 in 0x8105 and 0x957C marks both readings invalid; light byte 01 gives 1.
            Assert.Equal((-1000m, -1000m, 1m), (report.Temperature, report.Humidity, report.Light));
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Fact]
        public void CommandReply()
        {
            var reply = new CMD().Analysis(Packet.Build("05 0007 01 ABCD"));

            Assert.Equal((Packet.IMEI, "01.02.03.04", Packet.Clock), (reply.IMEI, reply.FirmwareVersion, reply.RTC));
            // Mode byte 05, ID 0x0007 printed as 007, status byte 01 as false, and the rest of the
            // body as data.
            Assert.Equal((5, "007", false, "ABCD", Packet.Serial),
                (reply.CommandMode, reply.CommandID, reply.CommandResponseStatus, reply.CommandResponseData, reply.Serial));
        }
    }
}
