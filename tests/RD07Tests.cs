/*
 * Checks the RD07 parser's LAC/CI block in its 4- and 10-byte forms, along with the alarm block.
 * It covers the tag block, whose kind byte routes records to Tag0708List (01, 04), Tag07CList (02)
 * or Tag11List (08) and leaves the other lists null. It also calls the TAG converters directly and
 * checks that a bad clock or a bodiless packet gives a null report.
 */
using System;
using BELROVEL.RD07.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class RD07Tests
    {
        [Fact]
        public void ReportThatTheProgramAcknowledges()
        {
            // LAC/CI block of 4 bytes, alarm block, tag block of kind 0x08 with two 19-byte records.
            var data = Packet.Build("0004 1234ABCD" + "0008 01 80 1F 01 0190 04B0" +
                "0029 08 02 13" +
                "00000071 05 0DDC 03E8 01F4 00 0B 18071F0A1E00" +
                "00000072 00 0C80 0000 0000 01 50 18071F0B0000");

            var report = new Generic().Analysis(data);

            Assert.Equal(Packet.IMEI, report.IMEI);
            Assert.Equal("01.02.03.04", report.FirmwareVersion);
            Assert.Equal(Packet.Clock, report.RTC);
            Assert.Equal("1234ABCD", report.LACCI);
            Assert.Equal(4.00m, report.VBV);
            Assert.Equal(12.00m, report.VCV);
            Assert.Equal(Packet.Serial, report.Serial);
            Assert.Equal(2, report.Tag11List.Count);
            var first = report.Tag11List[0];
            // 0x29 = 41 bytes cover kind, count, length and two 19-byte records; in the first
            // record, 0x0DDC = 3548 gives 3.548 V, 0x03E8 = 1000 gives V 1.0, 0x01F4 = 500 gives A
            // 0.5, and 0x0B = 11 gives RSSI -11.
            Assert.Equal(("00000071", "00000101", 3.548m, 1.0, 0.5, 1, -11, new DateTime(2024, 7, 31, 10, 30, 0)),
                (first.SN, first.TagStatus, first.VBV, first.V, first.A, first.Switch, first.RSSI, first.RTC));
            var second = report.Tag11List[1];
            Assert.Equal(("00000072", 3.2m, 0, -80, new DateTime(2024, 7, 31, 11, 0, 0)),
                (second.SN, second.VBV, second.Switch, second.RSSI, second.RTC));
        }

        [Fact]
        public void Kind01ReadsOneHumidityByteAndTheOptionalRssiAndClock()
        {
            var report = new Generic().Analysis(Packet.Build("0000 0000 0014 01 01 11 00000071 80 0DDC 40FA 32 46 18071F0A1E00"));

            var tag = Assert.Single(report.Tag0708List);
            // Kind 01 records are 0x11 = 17 bytes: flag 0x80 for low voltage, 0x40FA for -25.0,
            // one humidity byte 0x32 = 50 for 0.50, RSSI 0x46 = 70, then the clock.
            Assert.Equal(("00000071", true, 3.548m, -25.0m, 0.50m, -70, new DateTime(2024, 7, 31, 10, 30, 0)),
                (tag.SN, tag.IsLowVoltage, tag.VBV, tag.Temperature, tag.Humidity, tag.RSSI, tag.RTC));
            Assert.Null(report.Tag07CList);
            Assert.Null(report.Tag11List);

            // An 11-byte record has RSSI but no clock.
            var shortTag = Assert.Single(new TAG().ConvertTag0708("00000072000DDC00FA3246", 0));
            // With no clock bytes, RTC is 1970-01-01 rather than default(DateTime).
            Assert.Equal((false, 25.0m, -70, new DateTime(1970, 1, 1)), (shortTag.IsLowVoltage, shortTag.Temperature, shortTag.RSSI, shortTag.RTC));
        }

        [Fact]
        public void Kind04ReadsTwoHumidityBytes()
        {
            var report = new Generic().Analysis(Packet.Build("0000 0000 0015 04 01 12 00000072 00 0C80 80FA 01F4 50 18071F0A1E00"));

            var tag = Assert.Single(report.Tag0708List);
            // Kind 04 records are 0x12 = 18 bytes, with humidity as the word 0x01F4 = 500 (0.5);
            // bit 15 in 0x80FA makes the temperature -1000.
            Assert.Equal(("00000072", 3.2m, -1000m, 0.5m, -80, new DateTime(2024, 7, 31, 10, 30, 0)),
                (tag.SN, tag.VBV, tag.Temperature, tag.Humidity, tag.RSSI, tag.RTC));
        }

        [Fact]
        public void Kind02ReadsPressureAndItsInvalidBit()
        {
            var report = new Generic().Analysis(Packet.Build("0000 0000 0027 02 02 12" +
                "00000073 00 0DDC 00FA 03F5 46 18071F0A1E00" + "00000074 00 0DDC 00FA 83F5 46 18071F0A1E00"));

            Assert.Equal(2, report.Tag07CList.Count);
            var tag = report.Tag07CList[0];
            // Pressure 0x03F5 = 1013 is a whole number, and bit 15 in 0x83F5 makes it -1000; kind
            // 02 records carry no humidity, so it reads -1000.
            Assert.Equal(("00000073", 25.0m, 1013m, -1000m, -70, new DateTime(2024, 7, 31, 10, 30, 0)),
                (tag.SN, tag.Temperature, tag.Pressure, tag.Humidity, tag.RSSI, tag.RTC));
            Assert.Equal(-1000m, report.Tag07CList[1].Pressure);
            Assert.Null(report.Tag0708List);

            // A record under 36 hex digits is skipped.
            Assert.Empty(new TAG().ConvertTag07C("00000073000DDC00FA03F54618071F0A1E"));
        }

        [Theory]
        [InlineData("00")]
        [InlineData("03")]
        public void KindsWithoutTagsLeaveTheListsNull(string kind)
        {
            var report = new Generic().Analysis(Packet.Build("0000 0000 0014" + kind + "01 11 00000071 80 0DDC 40FA 32 46 18071F0A1E00"));

            // Kinds 00 and 03 fill no list, yet the block is stepped over and the trailer serial
            // is still read.
            Assert.Equal(Packet.Serial, report.Serial);
            Assert.Null(report.Tag0708List);
            Assert.Null(report.Tag07CList);
            Assert.Null(report.Tag11List);
        }

        [Theory]
        [InlineData("8123", "460|123|0123456789AB")]
        [InlineData("0123", "460|23|0123456789AB")]
        public void LacCiBlockOfTenBytesIsSplit(string loc, string expected)
        {
            var report = new Generic().Analysis(Packet.Build("000A 0123456789AB 0460" + loc + "0000 0000"));

            // The first 6 bytes are printed whole and 0x0460 as 460; the MNC word keeps three
            // digits when its high bit is set (0x8123 gives 123) and two otherwise (0x0123 gives
            // 23).
            Assert.Equal(expected, report.LACCI);
        }

        [Theory]
        [InlineData("7B000000 2424 0402 01020304 0861234567890123 18131F0A0000 0000 0000 0000 002A 00000000")]
        [InlineData("7B000000 2424 0402 01020304 0861234567890123 18071F0A0000")]
        public void ImpossibleClockOrShortPacketGivesNull(string hex)
        {
            // Month 0x13 = 19 gives a null report here, unlike AVL19, and a packet ending after
            // the header clock also gives null.
            Assert.Null(new Generic().Analysis(Packet.Hex(hex)));
        }
    }
}
