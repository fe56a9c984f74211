/*
 * Decodes one binary uplink packet into a Generic record of device identity, clock, cell, alarm,
 * voltage and tag data. Analysis reads fixed byte positions for the header (hardware type,
 * firmware, IMEI, clock). It then walks three length-prefixed sections in order, each starting
 * where the previous one ended. The tag section goes to GetTAG06List, which flattens it into a
 * comma-separated hex string. Values absent from the packet keep the constructor defaults, and any
 * parse failure makes Analysis return null rather than a partial result.
 */
using System;
namespace BELROVEL.LoRa.Protocols
{
    /// <summary>
    /// TZONE通用LoRa SDK
    /// </summary>
    public class Generic
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Generic()
        {
            // The defaults mean "not reported": -1000 voltages, the "AA" alarm and the 1970 clock
            // remain whenever the matching packet section is empty.
            ServerTime = DateTime.UtcNow;

            Message = "";
            Alram = "AA";

            RTC = Convert.ToDateTime("1970/01/01");
            LACCI = "";
            GSMCSQ = 0;
            GSMStatus = "";

            VBV = -1000;
            VCV = -1000;
            }

        /// <summary>
        /// 硬体类型
        /// </summary>
        public string HardwareType { get; set; }

        /// <summary>
        /// 韌體版本
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// 訊息內容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 伺服器時間
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// IMEI號碼
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// RTC時間(UTC)
        /// </summary>
        public DateTime RTC { get; set; }

        /// <summary>
        /// LACCI
        /// </summary>
        public string LACCI { get; set; }

        /// <summary>
        /// ALRAM
        /// </summary>
        public string Alram { get; set; }

        /// <summary>
        /// GSM CSQ
        /// </summary>
        public int GSMCSQ { get; set; }

        /// <summary>
        /// GSM STATUS
        /// </summary>
        public string GSMStatus { get; set; }

        /// <summary>
        /// 基板電壓
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// 內要電壓
        /// </summary>
        public decimal VCV { get; set; }

        /// <summary>
        /// TAG清單
        /// </summary>
        public string TagList { get; set; }

        /// <summary>
        /// 序號
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 開始解析資料
        /// </summary>
        /// <param name="data">原始資料</param>
        /// <returns></returns>
        public Generic Analysis(byte[] data)
        {
            // Analysis leaves this instance unchanged and fills and returns a new one. Any
            // exception, such as an index past the end of a short packet or an impossible clock
            // value, yields null.
            try
            {
                Generic result = new Generic();
                result.ServerTime = DateTime.UtcNow;
                result.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                // Bytes 12-19 give 16 hex digits, and dropping the first one leaves a 15-digit
                // IMEI.
                result.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);

                result.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");
                result.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");

                var year = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                var month = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                var day = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                var hour = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                var min = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                var second = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");
                // Clock bytes 20-25 hold year-within-century, month, day, hour, minute and second
                // as plain binary values. ParseExact throws on an impossible value such as month
                // 0, which makes Analysis return null.
                result.RTC = DateTime.ParseExact("20" + year + month + day + hour + min + second, "yyyyMMddHHmmss", null);

                int offset = 26;
                // Section lengths are two-byte big-endian counts that exclude the prefix itself.
                // For LACCI, only the first four bytes of the section are read.
                int lbsLen = data[offset] * 256 + data[offset + 1];
                if (lbsLen > 0)
                {
                    result.LACCI = BitConverter.ToString(data, offset + 2, 4).Replace("-", "");
                }

                // Skipping the length plus its two-byte prefix lands on the next section's prefix,
                // so the three sections must appear in this order.
                offset += lbsLen + 2;
                int alarmLen = data[offset] * 256 + data[offset + 1];
                if (alarmLen > 0)
                {
                    result.Alram = BitConverter.ToString(data, offset + 2, 1).Replace("-", "");

                    // Byte offset+3 is not read.
                    result.GSMCSQ = data[offset + 4];
                    // GSM status is kept as an 8-character binary string, e.g. 0x05 becomes
                    // "00000101".
                    result.GSMStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, offset + 5, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                    // Voltages are big-endian hundredths: 0x01 0x9A is 410, stored as 4.10.
                    result.VBV = Convert.ToDecimal((double)Convert.ToInt32(BitConverter.ToString(data, offset + 6, 2).Replace("-", ""), 16) / 100);
                    result.VCV = Convert.ToDecimal((double)Convert.ToInt32(BitConverter.ToString(data, offset + 8, 2).Replace("-", ""), 16) / 100);
                }

                offset += alarmLen + 2;
                int tagLen = data[offset] * 256 + data[offset + 1];
                if (tagLen > 0)
                {
                    // The copy includes the two-byte length prefix, which is why the type byte is
                    // read at index 2 and GetTAG06List reads its header from index 3.
                    byte[] tags = new byte[tagLen + 2];
                    Array.Copy(data, offset, tags, 0, tags.Length);
                    // Only tag type 1 is decoded; any other type leaves TagList null.
                    if (Convert.ToInt32(BitConverter.ToString(tags, 2, 1), 16) == 1)
                        result.TagList = GetTAG06List(tags);
                }

                // Serial is the big-endian 16-bit value six bytes from the end of the packet,
                // written as a decimal string.
                result.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();
                return result;
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// 解析Tag資料
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public string GetTAG06List(byte[] temp)
        {
            try
            {
                // temp[3] is the tag count and temp[4] the byte length of each tag. Records follow
                // back to back from index 5.
                int count = Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);
                int length = Convert.ToInt32(BitConverter.ToString(temp, 4, 1), 16);
                string tagList = "";

                for (int i = 0; i < count; i++)
                {
                    tagList = tagList + BitConverter.ToString(temp, 5 + (length * i), length).Replace("-", "") + ",";
                }
                // Trim drops the trailing separator. A count of zero gives an empty string, as
                // does any read past the end of the array.
                return tagList.Trim(',');
            }
            catch (Exception) { }

            return "";
        }
    }
}
