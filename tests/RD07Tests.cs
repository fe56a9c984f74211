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
            Assert.Equal(("00000071", "00000101", 3.548m, 1.0, 0.5, 1, -11, new DateTime(2024, 7, 31, 10, 30, 0)),
                (first.SN, first.TagStatus, first.VBV, first.V, first.A, first.Switch, first.RSSI, first.RTC));
            var second = report.Tag11List[1];
            Assert.Equal(("00000072", 3.2m, 0, -80, new DateTime(2024, 7, 31, 11, 0, 0)),
                (second.SN, second.VBV, second.Switch, second.RSSI, second.RTC));
        }
    }
}
