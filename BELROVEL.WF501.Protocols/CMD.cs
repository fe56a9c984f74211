/*
 * Turns one raw device frame into a new CMD object holding identity fields, the device clock and a
 * command-response section, all read from fixed byte offsets. The frame layout used by Analysis
 * is: hardware type at bytes 6–7, four firmware bytes at 8–11, IMEI at 12–19, clock at 20–25,
 * command fields from 26 on, and the serial six bytes before the end. Any exception returns null
 * instead of a partly filled object, except a bad clock value, which is swallowed.
 */
namespace BELROVEL.WF501.Protocols
{
    using System;

    public class CMD
    {
        public string HardwareType
        {
            get;
            set;

        }

        public string FirmwareVersion
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public DateTime ServerTime
        {
            get;
            set;
        }

        public string IMEI
        {
            get;
            set;
        }

        public DateTime RTC
        {
            get;
            set;
        }

        /// <summary>
        /// 3: 一次性指令, 5: 重啟後自動下指令
        /// </summary>
        public int CommandMode
        {
            get;
            set;
        }

        /// <summary>
        /// 相應的指令代表碼, 詳見命令列表說明
        /// </summary>
        public string CommandID
        {
            get;
            set;
        }

        /// <summary>
        /// 00: 執行成功, 01: 終端無法執行
        /// </summary>
        public bool CommandResponseStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 指令回應資料
        /// </summary>
        public string CommandResponseData
        {
            get;
            set;
        }

        public string Serial
        {
            get;
            set;
        }

        /// <summary>
        /// Uses no instance state and always builds a fresh result, so any CMD instance can act as
        /// the parser. A null or too-short array throws inside the try and yields null.
        /// </summary>
        public CMD Analysis(byte[] data)
        {
            try
            {
                CMD result = new CMD();

                result.ServerTime = System.DateTime.UtcNow;

                result.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");

                // Eight bytes give sixteen hex digits, and Substring(1) drops the first one,
                // leaving fifteen.
                result.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);

                result.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");

                result.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." +
                                       Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." +
                                       Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." +
                                       Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");

                // Date bytes are read as plain binary, not BCD: 0x18 becomes 24, which becomes
                // year "2024" below.
                string yearStr = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");

                string monthStr = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");

                string dayStr = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");

                string hourStr = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");

                string minStr = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");

                string secStr = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");

                // An impossible date, such as month 13, leaves RTC at DateTime's default value and
                // parsing continues.
                try
                {
                    result.RTC = DateTime.ParseExact("20" + yearStr + monthStr + dayStr + hourStr + minStr + secStr, "yyyyMMddHHmmss", null);
                }
                catch (System.Exception)
                {

                }

                int index = 26;

                result.CommandMode = data[index];

                // The two bytes are read big-endian and padded to three decimal digits, so 00 05
                // gives "005".
                result.CommandID = Convert.ToInt32(BitConverter.ToString(data, index + 1, 2).Replace("-", ""), 16).ToString().PadLeft(3, '0');

                result.CommandResponseStatus = BitConverter.ToString(data, index + 3, 1).Replace("-", "") == "00";

                // Thirty header bytes and six trailing bytes are excluded, so a 40-byte frame
                // leaves 4 data bytes. When nothing is left, CommandResponseData stays null.
                int datalen = data.Length - (index + 4) - 6;

                if (datalen > 0)
                {
                    result.CommandResponseData = BitConverter.ToString(data, index + 4, datalen).Replace("-", "");
                }

                // The first two of the last six bytes are read big-endian, so 01 2C gives "300".
                result.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();

                return result;

            }
            catch (System.Exception)
            {

            }

            return null;
        }
    }
}
