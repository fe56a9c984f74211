using System;

namespace BELROVEL.TT11B.Protocols
{
    public class Generic
    {
        /// <summary>
        /// Filled by Analysis with bytes 6 and 7 as four upper-case hex digits; left null by the
        /// constructor, so it stays null until Analysis runs.
        /// </summary>
        public string HardwareType { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 服务器时钟
        /// </summary>
        public DateTime ServerTime { get; set; }
        /// <summary>
        ///IMEI
        /// </summary>
        public string IMEI { get; set; }
        /// <summary>
        /// Device clock from bytes 20 to 25; keeps the 1970-01-01 default when those bytes do not
        /// form a valid date.
        /// </summary>
        public DateTime RTC { get; set; }
        /// <summary>
        /// GPS定位状态
        /// </summary>
        public string GPSStatus { get; set; }
        public DateTime GPSTime { get; set; }
        /// <summary>
        /// Signed decimal degrees (south is negative); the -1000 default is outside the valid range
        /// and means no GPS block was read.
        /// </summary>
        public decimal Lat { get; set; }
        /// <summary>
        /// Signed decimal degrees (west is negative); -1000 means no GPS block was read.
        /// </summary>
        public decimal Lng { get; set; }
        public decimal HDOP { get; set; }
        public int Altitude { get; set; }
        public int Angle { get; set; }
        public decimal Speed { get; set; }
        public int SatelliteNumber { get; set; }
        /// <summary>
        /// 区域号和基站号
        /// </summary>
        public string LACCI { get; set; }
        public int MCC { get; set; }
        public int MNC { get; set; }
        /// <summary>
        /// 报警位
        /// </summary>
        public string Alram { get; set; }

        /// <summary>
        /// Eight-character binary string of the terminal byte, most significant bit first.
        /// </summary>
        public string TerminalInfo { get; set; }

        /// <summary>
        /// 信号强度
        /// </summary>
        public int GSMCSQ { get; set; }
        /// <summary>
        /// Eight-character binary string, most significant bit first.
        /// </summary>
        public string GSMStatus { get; set; }

        /// <summary>
        /// 当前供电电压(电池电压)
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// Stays -1000 after Analysis when the alarm block is present but the temperature bytes are
        /// not decoded.
        /// </summary>
        public decimal Temperature { get; set; } 

        /// <summary>
        /// 环境湿度
        /// </summary>
        public decimal Humidity { get; set; }

        /// <summary>
        /// Decimal text of the two bytes that start six bytes before the end of the packet.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Sets defaults that Analysis keeps for any block the packet leaves out, such as
        /// placeholder coordinates and 1970 dates.
        /// </summary>
        public Generic()
        {
            ServerTime = DateTime.UtcNow;
            Message = "";
            IMEI= "";
            Alram= "AA";

            RTC = Convert.ToDateTime("1970/01/01");
            GPSStatus = "";
            GPSTime= Convert.ToDateTime("1970/01/01");
            Lat = -1000;
            Lng = -1000;
            HDOP = 0;
            Altitude = 0;
            Angle = 0;
            Speed = 0;
            SatelliteNumber = 0;
            LACCI = "";
            MCC = 460;
            MNC = 1;

            GSMCSQ = 0;
            GSMStatus = "";
            VBV = 0;
            Temperature = 0;
        }

        /// <summary>
        /// Decodes a packet into a new Generic instance and leaves this instance untouched. Returns
        /// null when any step throws, for example on a packet too short for the offsets read. The
        /// GPS, cell and alarm blocks follow one another, and each starts with a two-byte
        /// big-endian length.
        /// </summary>
        public Generic Analysis(byte[] data)
        {
            try
            {
                Generic m = new Generic();
                m.ServerTime = DateTime.UtcNow;
                // The whole packet as upper-case hex with no separators.
                m.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                // Eight bytes give 16 hex digits; dropping the first digit leaves 15.
                m.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);

                m.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");
                // Each byte becomes its decimal value padded to two digits, so 0x0A gives "10".
                m.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." +
                                    Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." +
                                    Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." +
                                    Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");

                // A bad date is swallowed here so the remaining fields still decode, and RTC keeps
                // its default.
                try
                {
                    string year = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                    string month = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                    string day = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                    string hour = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                    string minute = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                    string second = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");
                    // Each byte becomes two decimal digits after "20"; for example bytes 18 05 1F
                    // 0C 00 00 give 0x18=24 and so on, producing 2024-05-31 12:00:00. A byte above
                    // 99 yields three digits, ParseExact then throws, and the catch below absorbs
                    // it.
                    m.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);


                }
                catch (Exception) { }


                int index = 26;
                // Big-endian length of the GPS body, which starts at index + 2.
                int gpsLength = data[index] * 256 + data[index + 1];

                if (gpsLength > 0)
                {

                    m.GPSStatus = BitConverter.ToString(data, index + 2, 1).Replace("-", "");

                    try
                    {
                        string year = Convert.ToInt32(BitConverter.ToString(data, index + 3, 1), 16).ToString("d2");
                        string month = Convert.ToInt32(BitConverter.ToString(data, index + 4, 1), 16).ToString("d2");
                        string day = Convert.ToInt32(BitConverter.ToString(data, index + 5, 1), 16).ToString("d2");
                        string hour = Convert.ToInt32(BitConverter.ToString(data, index + 6, 1), 16).ToString("d2");
                        string minute = Convert.ToInt32(BitConverter.ToString(data, index + 7, 1), 16).ToString("d2");
                        string second = Convert.ToInt32(BitConverter.ToString(data, index + 8, 1), 16).ToString("d2");
                        m.GPSTime = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);

                    }
                    catch (Exception) { }

                    // Four big-endian bytes read as a signed 32-bit value, then divided by 100000
                    // and by 60; for example 132000000 gives 1320, then 22 degrees.
                    m.Lat = Convert.ToDecimal((Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 9, 4).Replace("-", ""), 16)) / 100000) / 60);
                    m.Lng = Convert.ToDecimal((Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 13, 4).Replace("-", ""), 16)) / 100000) / 60);
                    // The status byte as binary text, most significant bit first, so position 7 is
                    // bit 0 and position 6 is bit 1.
                    string StatusBin = Convert.ToString(data[index + 2], 2).PadLeft(8, '0');
                    // Bit 0 clear means south; for example status 0x00 gives S and E, and 0x03
                    // gives N and W.
                    string NS = !Convert.ToBoolean(int.Parse(StatusBin.Substring(7, 1))) ? "S" : "N";
                    string WE = !Convert.ToBoolean(int.Parse(StatusBin.Substring(6, 1))) ? "E" : "W";

                    if (NS.ToUpper() == "S")
                    {
                        m.Lat = m.Lat * -1;
                    }
                    if (WE.ToUpper() != "E")
                    {
                        m.Lng = m.Lng * -1;
                    }

                    // Two big-endian bytes in tenths; 0x000F gives 1.5.
                    m.HDOP = Convert.ToDecimal((Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 17, 2).Replace("-", ""), 16)) / 10));

                    m.Altitude = Convert.ToInt32(BitConverter.ToString(data, index + 19, 2).Replace("-", ""), 16);
                    m.Angle = Convert.ToInt32(BitConverter.ToString(data, index + 21, 2).Replace("-", ""), 16);
                    // Two big-endian bytes in tenths, like HDOP.
                    m.Speed = Convert.ToDecimal((Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 23, 2).Replace("-", ""), 16)) / 10));
                    m.SatelliteNumber = data[index + 25];

                }



                // Skips the two GPS length bytes and the GPS body; for example gpsLength 24 gives
                // 26 + 24 + 2 = 52.
                int cellIndex = index + gpsLength + 2;
                int cellLength = data[cellIndex] * 256 + data[cellIndex + 1];

                if (cellLength > 0)
                {

                    // Four bytes kept as eight hex digits without being split further.
                    m.LACCI = BitConverter.ToString(data, cellIndex + 2, 4).Replace("-", "");

                    if (cellLength > 4)
                    {
                        string mcc = BitConverter.ToString(data, cellIndex + 6, 2).Replace("-", "");
                        string mnc = BitConverter.ToString(data, cellIndex + 8, 2).Replace("-", "");
                        // Two bytes always give four hex digits, so the first digit is dropped and
                        // the rest is read as decimal; bytes 04 60 give 460. A hex letter in those
                        // digits throws, and Analysis then returns null.
                        m.MCC = mcc.Length > 3 ? Convert.ToInt32(mcc.Substring(1)) : Convert.ToInt32(mcc);

                        // A leading '8' drops only that digit, so "8011" gives 11; otherwise the
                        // last two digits are used, so "0001" gives 1.
                        if (mnc.Length > 3 && mnc.Substring(0, 1) == "8")
                        {
                            m.MNC = Convert.ToInt32(mnc.Substring(1));
                        }
                        else
                        {
                            m.MNC = Convert.ToInt32(mnc.Substring(2));
                        }

                    }

                }



                // Skips the cell length bytes and the cell body to reach the alarm block.
                int alarmIndex = cellIndex + cellLength + 2;
                int alarmLength = data[alarmIndex] * 256 + data[alarmIndex + 1];

                if (alarmLength > 0)
                {

                    m.Alram = BitConverter.ToString(data, alarmIndex + 2, 1).Replace("-", "");
                    m.TerminalInfo = Convert.ToString(data[alarmIndex + 3], 2).PadLeft(8, '0');
                    m.GSMCSQ = data[alarmIndex + 4];

                    m.GSMStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, alarmIndex + 5, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                    // Two big-endian bytes in hundredths; 0x0190 = 400 gives 4.00.
                    m.VBV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, alarmIndex + 6, 2).Replace("-", ""), 16)) / 100);

                    // Set before decoding so an undecoded temperature reads -1000 rather than the
                    // constructor's 0.
                    m.Temperature = -1000;
                    try
                    {
                        string temp_str = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, alarmIndex + 8, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                        // Decoding happens only when the top bit is clear; otherwise Temperature
                        // stays -1000.
                        if (Convert.ToInt32(temp_str.Substring(0, 1)) == 0)
                        {
                            // Bit 6 holds the sign; the lower six bits and the next byte form a
                            // value in hundredths.
                            int is_negative = Convert.ToInt32(temp_str.Substring(1, 1));
                            temp_str = "00" + temp_str.Substring(2);
                            // Equals (low six bits × 256 + next byte) / 100; for example bytes 49
                            // 2C give sign 1, 9 × 256 + 44 = 2348, so 23.48, which is then negated
                            // to -23.48.
                            m.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(Convert.ToString(Convert.ToInt32(temp_str, 2), 16) + BitConverter.ToString(data, alarmIndex + 9, 1), 16)) / 100);
                            if (is_negative == 1)
                            {
                                m.Temperature = m.Temperature * -1;
                            }
                        }
                    }
                    catch (Exception) { }
                    // One byte in hundredths; 0x32 = 50 gives 0.5.
                    m.Humidity = Convert.ToDecimal((data[alarmIndex + 10] / 100d));
                }
                // Read from the end of the packet, so it does not depend on the block lengths;
                // bytes 00 2A give "42".
                m.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();

                return m;
            }
            catch (Exception) { }
            return null;
        }

    }
}
