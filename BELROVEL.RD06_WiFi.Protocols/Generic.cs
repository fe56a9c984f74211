/*
 * Parses one raw device packet into a report object. Analysis reads fixed byte offsets for the
 * identity, firmware and device clock, then walks three length-prefixed blocks in turn, where each
 * two-byte big-endian length says where the next block starts. The tag block goes to GetTAG06List,
 * which flattens its fixed-size nodes into the comma-separated hex string that TAG.ConvertTag06
 * splits. Fields the packet does not fill keep the constructor defaults, and any parsing exception
 * makes Analysis return null instead of a partial report.
 */
using System;

namespace BELROVEL.RD06_WiFi.Protocols
{
    public class Generic
    {
        /// <summary>
        /// 硬體類別
        /// </summary>
        public string HardwareType { get; set; }
        
        /// <summary>
        /// 韌體版本
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// 封包訊息
        /// </summary>
        public string Message { get; set; }
        
        /// <summary>
        /// 伺服器時間
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// 設備序號
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// 設備時間
        /// </summary>
        public DateTime RTC { get; set; }

        /// <summary>
        /// 設備狀態
        /// </summary>
        public string Alram { get; set; }

        /// <summary>
        /// 終端訊息
        /// </summary>
        public string TerminalInfo { get; set; }

        /// <summary>
        /// 電池電壓
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// 外接電壓
        /// </summary>
        public decimal VCV { get; set; }

        /// <summary>
        /// 子設備訊息
        /// </summary>
        public string TagList { get; set; }

        /// <summary>
        /// 流水號
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 建構
        /// </summary>
        public Generic()
        {
            // These defaults stand for fields a packet may leave empty: when the alarm block has
            // zero length, the voltages stay -1000 and Alram stays "AA".
            ServerTime = DateTime.UtcNow;
            Message = "";
            Alram = "AA";
            RTC = Convert.ToDateTime("1970/01/01");
            TerminalInfo = "";
            VBV = -1000;
            VCV = -1000;
        }

        /// <summary>
        /// 訊息解析
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Generic Analysis(byte[] data)
        {
            // Every step reads at fixed or derived offsets without checking the length, so a short
            // or malformed packet throws into the catch and the method returns null.
            try
            {
                // A fresh object is built, so the instance Analysis is called on is neither read
                // nor changed.
                var rpt = new Generic();

                rpt.ServerTime = DateTime.UtcNow;
                rpt.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                // Bytes 12-19 become 16 hex digits, and Substring(1) drops the first digit,
                // leaving 15.
                rpt.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);
                rpt.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");
                rpt.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");
                // Bytes 20-25 are year without century, month, day, hour, minute and second as
                // binary values. Each becomes two decimal digits, for example 0x0C gives "12", and
                // "20" is put before the year; ParseExact throws on an impossible value.
                var RTC_Y = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                var RTC_M = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                var RTC_D = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                var RTC_HH = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                var RTC_MM = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                var RTC_SS = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");
                rpt.RTC = DateTime.ParseExact("20" + RTC_Y + RTC_M + RTC_D + RTC_HH + RTC_MM + RTC_SS, "yyyyMMddHHmmss", null);
                // The block at 26 is skipped using only its two-byte big-endian length, so length
                // bytes 00 05 give alarm_index = 26 + 5 + 2 = 33.
                int index = 26;
                int individual_length = data[index] * 256 + data[index + 1];
                int alarm_index = index + individual_length + 2;
                var alarm_length = data[alarm_index] * 256 + data[alarm_index + 1];
                if (alarm_length > 0)
                {
                    rpt.Alram = BitConverter.ToString(data, alarm_index + 2, 1).Replace("-", "");
                    // The byte after Alram becomes an 8-character bit string, so 0x05 gives
                    // "00000101".
                    rpt.TerminalInfo = Convert.ToString(data[alarm_index + 3], 2).PadLeft(8, '0');
                    // Each voltage is a big-endian 16-bit value in hundredths, so bytes 01 72 =
                    // 370 give 3.70; the bytes at offsets +4 and +5 are not read.
                    rpt.VBV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, alarm_index + 6, 2).Replace("-", ""), 16)) / 100d);
                    rpt.VCV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, alarm_index + 8, 2).Replace("-", ""), 16)) / 100d);
                }

                // The tag block starts after the alarm block's two length bytes and its payload,
                // found the same way as the alarm block.
                int tag_index = alarm_index + alarm_length + 2;
                var tag_length = data[tag_index] * 256 + data[tag_index + 1];
                if (tag_length > 0)
                {
                    // The copy keeps the two length bytes, so the tag data in tag_block starts at
                    // index 2; the length must not run past the end of data or Array.Copy throws.
                    byte[] tag_block = new byte[tag_length + 2];
                    Array.Copy(data, tag_index, tag_block, 0, tag_block.Length);
                    // The tag block is parsed only when its first data byte is 0; otherwise
                    // TagList stays null.
                    if (Convert.ToInt32(BitConverter.ToString(tag_block, 2, 1), 16) == 0)
                    {
                        rpt.TagList = GetTAG06List(tag_block);
                    }
                }
                // The serial is read from the end of the packet, from the two bytes starting six
                // before the end, as a big-endian number printed in decimal, whatever the block
                // lengths are.
                rpt.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();
                return rpt;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 取得標籤資料
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public string GetTAG06List(byte[] temp)
        {
            // Expects the block as Analysis copies it, with the length prefix included: byte 3 is
            // the node count, byte 4 is each node's length, and the nodes are packed from byte 5.
            try
            {
                //節點個數
                var nodecount = Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);
                //節點長度
                var individual_length = Convert.ToInt32(BitConverter.ToString(temp, 4, 1), 16);
                //標籤節點清單組成
                string liststr = "";
                for (int i = 0; i < nodecount; i++)
                {
                    // Node i starts at 5 + length * i, so with length 11, node 1 starts at 16.
                    // Each node is added as hex plus a comma, and Trim removes the last comma.
                    liststr += BitConverter.ToString(temp, 5 + individual_length * i, individual_length).Replace("-", "") + ",";
                }

                return liststr.Trim(',');
            }
            catch (Exception)
            {
            }
            // An out-of-range read also discards nodes already read, so the whole result is an
            // empty string.
            return "";
        }
    }
}
