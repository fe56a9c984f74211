/*
 * Checks the AVL19 parser, whose alarm section carries VBV before VCV (0x04B0 = 1200 gives 12,
 * 0x0190 = 400 gives 4). It covers the card section that is split into on and off lists only under
 * alarm A2, the raw TAG06 string and a bad header clock. It also checks that TAG.ConvertTag06
 * expands that string.
 */
using System;
using BELROVEL.AVL19.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class AVL19Tests
    {
        [Theory]
        [InlineData("A2", "000B 01 01 07 01234567 07654321", "1234567", "7654321")]
        [InlineData("01", "000A 02 07 01234567 07654321", null, null)]
        public void CardSectionSplitsOnAndOffOnlyUnderAlarmA2(string alarm, string cards, string on, string off)
        {
            // No GPS or LBS, the alarm section, four empty sections, the cards, four empty
            // sections, then one TAG06 record.
            var report = new Generic().Analysis(Packet.Build("0000 0000" +
                "0010" + alarm + "80 F00F 1F 01 04B0 0190 0064 00C8 092C" + "0000 0000 0000 0000" + cards +
                "0000 0000 0000 0000" + "000C 01 0A 00000071 80 0C80 40FA 32"));

            Assert.Equal((Packet.IMEI, Packet.Clock, alarm, "1", 0, "000000001111"),
                (report.IMEI, report.RTC, report.Alram, report.VCS, report.isEndPack, report.Status));
            Assert.Equal((31, 12m, 4m, 1m, 2m, 23.48m), (report.GSMCSQ, report.VBV, report.VCV, report.ADA, report.ADB, report.Temperature));
            Assert.Equal("1234567,7654321", report.TagIDList);
            // Under A2 the 11-byte section 01 01 07 puts the first card in the on list and the
            // second in the off list; under 01, with 02 07, both stay null, while TagIDList holds
            // both cards either way.
            Assert.Equal((on, off), (report.TagIDList_On, report.TagIDList_Out));
            Assert.Equal("00000071800C8040FA32", report.Tag06List);
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Fact]
        public void SignBitMakesTheTemperatureNegative()
        {
            // No GPS or LBS, the alarm section, then ten empty sections.
            var report = new Generic().Analysis(Packet.Build("0000 0000" + "0010 01 80 F00F 1F 01 04B0 0190 0064 00C8 492C" +
                "0000 0000 0000 0000 0000 0000 0000 0000 0000 0000"));

            // 0x492C sets bit 14 over 0x92C = 2348, giving -23.48.
            Assert.Equal(-23.48m, report.Temperature);
        }

        [Fact]
        public void ImpossibleClockLeavesRtcAtItsDefault()
        {
            var report = new Generic().Analysis(Packet.Build("0000 0000 0000 0000 0000 0000 0000 0000 0000 0000 0000 0000 0000",
                clock: "18131F0A0000"));

            // Month 0x13 = 19 leaves RTC at default(DateTime), yet the serial in the trailer is
            // still read.
            Assert.Equal(default(DateTime), report.RTC);
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Fact]
        public void ConvertTag06()
        {
            // 0x0C80 = 3200 gives 3.2 V, 0x40FA gives -25.0 and the last byte 0x50 = 80 gives RSSI
            // -80; the 20-digit second record has no RSSI byte, so it reads -1000.
            var tags = new TAG().ConvertTag06("00000071800C8040FA3250,00000072000C8000FA32,0000007300");

            Assert.Equal(2, tags.Count);
            Assert.Equal(("00000071", true, 3.2m, -25.0m, 0.5m, -80),
                (tags[0].SN, tags[0].IsLowVoltage, tags[0].VBV, tags[0].Temperature, tags[0].Humidity, tags[0].RSSI));
            Assert.Equal(("00000072", false, 25.0m, -1000), (tags[1].SN, tags[1].IsLowVoltage, tags[1].Temperature, tags[1].RSSI));
        }
    }
}
