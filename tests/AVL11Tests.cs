/*
 * Checks the AVL11 parser on packets from Packet.Build whose body sections each start with a
 * two-byte length, with 0000 marking an empty section, in the order GPS, LAC/CI, status, cards,
 * UHF, M1, tag IDs and temperature records. It also checks that TAG.ConvertTag04 expands a
 * comma-separated tag string.
 */
using System;
using BELROVEL.AVL11.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class AVL11Tests
    {
        // Sections after the GPS one: LAC/CI, status, RFID cards (7 digits), empty UHF, M1 and tag
        // IDs, then one temperature record.
        private const string AfterGps = "0006 1234ABCD0000" + "0010 01 80 F00F 1F 01 0190 04B0 0064 00C8 01F4" +
            "000A 02 07 01234567 07654321" + "0000 0000 0000" + "000E 01 0C 00000071 09C4 C064 4064 0064";

        [Fact]
        public void ReportWithEverySection()
        {
            // Flags 0x0B: fix, south, west and the ninth heading bit.
            var report = new Generic().Analysis(Packet.Build(
                "0016 08 0112A880 02255100 18071F090000 03E8 001388 0B 2C" + AfterGps));

            Assert.Equal((Packet.IMEI, "01.02.03.04", Packet.Clock), (report.IMEI, report.FirmwareVersion, report.RTC));
            Assert.Equal((8, -30m, -60m, "A", "S", "W"), (report.SatelliteNumber, report.Lat, report.Lng, report.GPRMCState, report.NS, report.WE));
            Assert.Equal((new DateTime(2024, 7, 31, 9, 0, 0), 18.52m, 5m, 300m), (report.TrackerTime, report.Speed, report.Mileage, report.Direction));
            Assert.Equal("1234ABCD", report.LACCI);
            Assert.Equal(("01", "1", 0, "10000000", "000000001111"), (report.Alram, report.VCS, report.isEndPack, report.TerminalInfo, report.Status));
            Assert.Equal((31, "00000001", 4m, 12m, 1m, 2m, 5m),
                (report.GSMCSQ, report.GSMStatus, report.VBV, report.VCV, report.ADA, report.ADB, report.Temperature));
            Assert.Equal("1234567,7654321", report.RFID);
            Assert.Null(report.UHF);
            // After the 0x09C4 = 2500 reading (25), each word is printed as bit15|bit14|rest/100,
            // so 0xC064 gives 1|1|1 and 0x4064 gives 0|1|1.
            Assert.Equal("00000071_25_1|1|1_0|1|1_0|0|1", report.TemperatureList);
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Fact]
        public void SignBitMakesTheTemperatureNegative()
        {
            // No GPS or LAC/CI, the status section, then five empty sections.
            var report = new Generic().Analysis(Packet.Build("0000 0000" + "0010 01 80 F00F 1F 01 0190 04B0 0064 00C8 41F4" +
                "0000 0000 0000 0000 0000"));

            // Bit 14 of 0x41F4 negates the 0x1F4 = 500 reading, which is 5 in the first test.
            Assert.Equal(-5m, report.Temperature);
        }

        [Fact]
        public void ImpossibleGpsTimeFallsBackToTheClock()
        {
            // Flags 0x04: no fix, north, east.
            var report = new Generic().Analysis(Packet.Build(
                "0016 08 0112A880 02255100 18131F090000 03E8 001388 04 10" + AfterGps));

            // Month byte 0x13 = 19 is no date, so TrackerTime takes the header clock; heading byte
            // 0x10 = 16 has no ninth bit here.
            Assert.Equal(Packet.Clock, report.TrackerTime);
            Assert.Equal(("V", 30m, 60m, 16m), (report.GPRMCState, report.Lat, report.Lng, report.Direction));
        }

        [Fact]
        public void ConvertTag04()
        {
            // Flag byte 0x80 sets low voltage, 0x4064 gives -1.00, bit 15 in 0x8064 gives -1000
            // and 0x32 = 50 gives 0.5; the 8-digit third record is dropped.
            var tags = new TAG().ConvertTag04("8000000071406432,0000000072806432,00000073");

            Assert.Equal(2, tags.Count);
            Assert.Equal(("00000071", true, -1.00m, 0.5m), (tags[0].SN, tags[0].IsLowVoltage, tags[0].Temperature, tags[0].Humidity));
            Assert.Equal(("00000072", false, -1000m), (tags[1].SN, tags[1].IsLowVoltage, tags[1].Temperature));
        }
    }
}
