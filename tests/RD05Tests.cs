/*
 * Checks that the RD05 parser, given a raw packet with no Packet.Build header, picks a layout by
 * its first byte. Fields a layout lacks are left at -1000, "" or null, Serial is reported as "0",
 * and Length is set to the input's byte count.
 */
using BELROVEL.RD05.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class RD05Tests
    {
        [Theory]
        [InlineData("7F 00 123456 00000071 00 0E10 412C 46 0000", "123456", "00000071", null, -30.0, -1000, 3.6, -70)]
        [InlineData("46 123456 00 00000071 012C 37", "123456", "00000071", null, 3.00, 0.55, -1000, -1000)]
        [InlineData("47 123456 00 00000071 812C C8", "123456", "00000071", null, -1000, -1000, 3.5, -1000)]
        [InlineData("40 00 123456 05 00000071", "123456", "00000071", "00000101", -1000, -1000, -1000, -1000)]
        [InlineData("45 123456 05 00000071 00", "123456", "00000071", "00000101", -1000, -1000, -1000, -1000)]
        [InlineData("45 05 00000071", "", "00000071", "00000101", -1000, -1000, -1000, -1000)]
        [InlineData("7E 00 123456 00000071 00 0E10 012C FF 46 0000", "123456", "00000071", null, 30.0, -1000, 3.6, -70)]
        [InlineData("41 00 123456 00000071", "", "", null, -1000, -1000, -1000, -1000)]
        public void EachFirstByteHasItsLayout(string hex, string imei, string sn, string status,
            double temperature, double humidity, double vbv, double rssi)
        {
            // For 0x7F, 0x412C is -30.0 (bit 14 negating 300 tenths), while for 0x46 the word
            // 0x012C is 3.00 and 0x37 = 55 gives humidity 0.55; the unknown first byte 0x41 reads
            // nothing.
            var report = new Generic().Analysis(Packet.Hex(hex));

            Assert.Equal((imei, sn, status), (report.IMEI, report.SN, report.Status));
            Assert.Equal(((decimal)temperature, (decimal)humidity, (decimal)vbv, (decimal)rssi),
                (report.Temperature, report.Humidity, report.VBV, report.RSSI));
            Assert.Equal(("0", Packet.Hex(hex).Length), (report.Serial, report.Length));
        }
    }
}
