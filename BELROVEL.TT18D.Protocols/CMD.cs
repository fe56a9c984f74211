/*
 * Decodes a command packet from a raw byte array into a new CMD whose properties hold each field
 * as hex or decimal text. Analysis reads a fixed header: hardware type at bytes 6–7, firmware at
 * 8–11, IMEI at 12–19 and the device clock at 20–25. It then reads the command block from byte 26,
 * a variable-length response payload, and a two-byte serial counter six bytes before the end. The
 * instance it is called on is left unchanged; the caller gets a fresh object, or null when any
 * read fails.
 */
using System;

namespace BELROVEL.TT18D.Protocols
{
    /// <summary>
    /// CMD Package
    /// </summary>
    public class CMD
    {
        /// <summary>
        /// HardwareType
        /// </summary>
        public string HardwareType { get; set; }
        /// <summary>
        /// FirmwareVersion
        /// </summary>
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Server time
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// IMEI
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// RTC
        /// </summary>
        public DateTime RTC { get; set; }

        /// <summary>
        /// CommandMode
        /// </summary>
        public int CommandMode { get; set; }
        /// <summary>
        /// CommandID
        /// </summary>
        public string CommandID { get; set; }
        /// <summary>
        /// CommandResponseStatus (true = Respond by Device;false = Respond by Server)
        /// </summary>
        public bool CommandResponseStatus { get; set; }
        /// <summary>
        /// CommandResponseData
        /// </summary>
        public string CommandResponseData { get; set; }
        /// <summary>
        /// Serial number
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Command package
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public CMD Analysis(byte[] data)
        {
            // Any exception while reading, such as an array shorter than the offsets below need,
            // is swallowed and the method falls through to return null.
            try
            {
                CMD package = new CMD();
                package.ServerTime = DateTime.UtcNow;
                //Originally message
                package.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                package.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);
                //<硬件類型>
                package.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");

                //<固件版本>
                package.FirmwareVersion
                    = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2")
                    + "." + Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2")
                    + "." + Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2")
                    + "." + Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");



                //<日期/时间>
                string year = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                // Each clock byte is taken as a binary value, not BCD, so byte 0x0C becomes "12";
                // the year is prefixed with "20" below.
                string month = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                string day = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                string hour = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                string minute = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                string second = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");

                // An impossible date, such as month 0, makes ParseExact throw. It is caught here,
                // so RTC keeps its default value and decoding goes on.
                try
                {
                    package.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                }
                catch (Exception)
                {

                }

                //<命令解析>
                int commandIndex = 26;
                package.CommandMode = data[commandIndex];
                package.CommandID = Convert.ToInt32(BitConverter.ToString(data, commandIndex + 1, 2).Replace("-", ""), 16).ToString().PadLeft(3,'0');
                package.CommandResponseStatus = BitConverter.ToString(data, commandIndex + 3, 1).Replace("-", "") == "00";


                //检查CONTENT是否大于0
                int contentLength = data.Length - (commandIndex + 4) - 6;
                // The payload is everything between the four-byte command block (mode, a two-byte
                // ID and a status byte at 26–29) and the last six bytes. CommandID is the
                // big-endian ID as a decimal padded to three digits, so 00 0A gives "010", and the
                // status is true only for byte 0x00. For a 40-byte array there are 40 − 30 − 6 = 4
                // payload bytes at 30–33; at 36 bytes or fewer, CommandResponseData stays null.
                if (contentLength > 0)
                {
                    package.CommandResponseData = BitConverter.ToString(data, commandIndex + 4, contentLength).Replace("-", "");
                }

                //<流水号>
                package.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();

                // Serial is the big-endian pair at Length − 6 and Length − 5 as a decimal, so 01
                // 02 gives "258".
                return package;
            }

            catch (Exception)
            {

            }

            // Reached only after an exception in the block above.
            return null;
        }
    }
}
