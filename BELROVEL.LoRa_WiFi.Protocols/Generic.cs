/*
 * Parses a raw gateway packet into a Generic record. Analysis first reads header fields at fixed
 * offsets, then walks three length-prefixed blocks in order, because each block's start depends on
 * the previous block's length. Two-byte fields are read big-endian. The sensor block is passed to
 * GetSensorList, which builds the comma-separated hex string that Sensor.ConvertSensor splits. Any
 * exception yields null instead of a partial result.
 */
using System;

namespace BELROVEL.LoRa_WiFi.Protocols
{
    public class Generic
    {
        
        public string HardwareType { get; set; }
        public string FirmwareVersion { get; set; }
        public string Message { get; set; }
        public DateTime ServerTime { get; set; }
        public string IMEI { get; set; }
        public DateTime RTC { get; set; }
        public string Alram { get; set; }
        public string TerminalInfo { get; set; }
        public decimal VBV { get; set; }
        public decimal VCV { get; set; }
        public string SensorIDList { get; set; }

        /// <summary>
        /// 閘道器編號
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// These sentinel values remain whenever the packet has no alarm block: -1000 voltages,
        /// "AA" alarm, empty terminal info and an RTC of 1970-01-01.
        /// </summary>
        public Generic()
        {
            ServerTime = DateTime.UtcNow;
            Message = "";
            Alram = "AA";
            RTC = Convert.ToDateTime("1970/01/01");
            TerminalInfo = "";
            VBV = -1000;
            VCV = -1000;
        }

        /// <summary>
        /// Returns a fresh object; the instance it is called on is neither read nor changed. A
        /// packet too short for any offset read, or a malformed date, throws inside the try and
        /// yields null.
        /// </summary>
        public Generic Analysis(byte[] data)
        {
            try
            {
                Generic generic = new Generic();
                generic.ServerTime = DateTime.UtcNow;
                generic.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                // Bytes 12–19 give 16 hex digits, and dropping the first digit leaves 15.
                generic.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);
                generic.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");
                generic.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");

                // A byte above 99 formats as three digits, which makes ParseExact throw, so the
                // whole method returns null.
                string year = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                string month = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                string day = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                string hour = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                string minute = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                string second = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");
                // The year byte holds the last two digits of the year, so "20" is prefixed: 0x18
                // gives 2024.
                generic.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);

                int IPPort_Index = 26;
                // Big-endian length of the block at offset 26. For example, 00 0A means 10 bytes,
                // which places the alarm block at 26+2+10=38.
                int IPPort_Length = data[IPPort_Index] * 256 + data[IPPort_Index + 1];

                int AlarmIndex = IPPort_Index + IPPort_Length + 2;
                int AlarmLength = data[AlarmIndex] * 256 + data[AlarmIndex + 1];

                // With a zero-length alarm block, the constructor defaults stay.
                if (AlarmLength > 0)
                {
                    // The payload starts two bytes past the length header. Byte +3 becomes an
                    // eight-character bit string, and bytes +4 and +5 are not read.
                    generic.Alram = BitConverter.ToString(data, AlarmIndex + 2, 1).Replace("-", "");
                    generic.TerminalInfo = Convert.ToString(data[AlarmIndex + 3], 2).PadLeft(8, '0');
                    // Big-endian value divided by 100: 01 72 is 370, giving 3.70.
                    generic.VBV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, AlarmIndex + 6, 2).Replace("-", ""), 16)) / 100);
                    generic.VCV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, AlarmIndex + 8, 2).Replace("-", ""), 16)) / 100);
                }
                int SensorListIndex = AlarmIndex + AlarmLength + 2;
                int SensorListLength = data[SensorListIndex] * 256 + data[SensorListIndex + 1];
                if (SensorListLength > 0)
                {
                    // The copy keeps the two length bytes, so temp[2] is the first payload byte.
                    // It must be 0x01 for the list to be read; otherwise SensorIDList stays null.
                    byte[] temp = new byte[SensorListLength + 2];
                    Array.Copy(data, SensorListIndex, temp, 0, temp.Length);

                    if (Convert.ToInt32(BitConverter.ToString(temp, 2, 1), 16) == 0x01)
                    {
                        generic.SensorIDList = GetSensorList(temp);
                    }
                }
                // Two bytes starting six from the end, as a decimal string: 01 2C gives "300".
                generic.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();
                return generic;
            }
            catch (Exception)
            {

            }
            return null;

        }

        /// <summary>
        /// 依封包格式取得感測器ID列表
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public string GetSensorList(byte[] temp)
        {
            try
            {
                // temp[3] is the sensor count and temp[4] the byte length of each entry. Entries
                // follow back to back from offset 5, so with a length of 10 the second entry
                // starts at 15.
                int SensorCount = Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);
                int SensorLength = Convert.ToInt32(BitConverter.ToString(temp, 4, 1), 16);
                string SensorList = "";
                for (int i = 0; i < SensorCount; i++)
                {
                    SensorList += BitConverter.ToString(temp, 5 + (SensorLength * i), SensorLength).Replace("-", "") + ",";
                }

                // Drops the trailing comma. A count of zero gives an empty string, and so does any
                // exception, which discards entries already read.
                return SensorList.Trim(',');
            }
            catch (Exception)
            {

            }
            return "";
        }
    }
}
