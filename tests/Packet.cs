using System;

namespace BELROVEL.Protocols.Tests
{
    /// <summary>
    /// Builds a report from hex: the common header (bytes 0-25), the body, then the 6-byte trailer.
    /// </summary>
    internal static class Packet
    {
        public const string IMEI = "861234567890123";
        public const string Serial = "42";
        public static readonly DateTime Clock = new DateTime(2024, 7, 31, 10, 0, 0);

        public static byte[] Hex(string hex) => Convert.FromHexString(hex.Replace(" ", ""));

        /// <summary>
        /// Header: 4 bytes, "$$" at 4-5, hardware type, firmware, IMEI 0861234567890123 and the
        /// clock (2024-07-31 10:00:00 by default); trailer: serial 0x002A, then 4 bytes.
        /// </summary>
        public static byte[] Build(string body, string hardware = "0402", string firmware = "01020304", string clock = "18071F0A0000")
            => Hex("7B000000 2424" + hardware + firmware + "0861234567890123" + clock + body + "002A 00000000");
    }
}
