/*
 * Parses one binary device packet into a flat set of readings. Analysis reads fixed offsets for
 * the IMEI, hardware type, firmware version and clock. It then walks three blocks in order: GPS,
 * cell and terminal. Each block starts with a two-byte length, and each block's start is computed
 * from the lengths before it, so the three reads must stay in that order. Fields the packet does
 * not supply keep the constructor's defaults. Most parse errors make Analysis return null, while
 * errors in the clock, GPS time and temperature steps only leave that one field at its default.
 */
using System;

namespace BELROVEL.TT11_3G.Protocols
{
    public class Generic
    {
        /*
        ADD     Structure                       Bytes
         0      Header ”[”(line feed)            1
         1      Length                                          2                               From "Header head part" to "Rear end of the Header"
         2      Protocol type                 1
         3      Serial number                 2
         6      hardware type                 2
         8      Firmware version number       4
         12     IMEI                                2+15 high hardware + IMEI
         20     Real time clock                     7
         27     GPS information                     0x16(22)
         49     LBS information                     0x14(20)
         69     Alarm information                   0x18(24)
         93     Header tail ”]”(carriage line)      1
         94     Simplified protocol        6         4 serial number (2 byyes) + 2 CRCCheck
         */
        public string HardwareType { get; set; }
        public string FirmwareVersion { get; set; }
        public string Message { get; set; }
        public DateTime ServerTime { get; set; }
        public string IMEI { get; set; }
        public DateTime RTC { get; set; }
        public string GPSStatus { get; set; }
        public DateTime GPSTime { get; set; }
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }
        public decimal HDOP { get; set; }
        public int Altitude { get; set; }
        public int Angle { get; set; }
        public decimal Speed { get; set; }
        public int SatelliteNumber { get; set; }
        public string LACCI { get; set; }
        public int MCC { get; set; }
        public int MNC { get; set; }
        public string Alram { get; set; }
        public string TerminalInfo { get; set; }
        public int GSMCSQ { get; set; }
        public string GSMStatus { get; set; }
        public decimal VBV { get; set; }
        public decimal Temperature { get; set; }
        public decimal Humidity { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// Sets sentinel values that readers can test for "not reported": Lat and Lng of -1000,
        /// times of 1970-01-01, and Alram "AA". MCC and MNC start at 460 and 1. HardwareType,
        /// FirmwareVersion, TerminalInfo and Serial stay null unless Analysis sets them.
        /// </summary>
        public Generic()
        {
            this.ServerTime = DateTime.UtcNow;
            this.Message = "";
            this.IMEI = "";
            this.Alram = "AA";
            this.RTC = Convert.ToDateTime("1970/01/01");
            this.GPSStatus = "";
            this.GPSTime = Convert.ToDateTime("1970/01/01");
            this.Lat = -1000;
            this.Lng = -1000;
            this.HDOP = 0;
            this.Altitude = 0;
            this.Angle = 0;
            this.Speed = 0;
            this.SatelliteNumber = 0;
            this.LACCI = "";
            this.MCC = 460;
            this.MNC = 1;
            this.GSMCSQ = 0;
            this.GSMStatus = "";
            this.VBV = 0;
            this.Temperature = 0;
        }

        /// <summary>
        /// Reads nothing from this instance and builds and returns a new object. Any exception
        /// thrown outside the inner try blocks, including an index past the end of a short packet,
        /// is swallowed and null is returned.
        /// </summary>
        public Generic Analysis(byte[] data)
        {
            try
            {
                Generic generic = new Generic();
                generic.ServerTime = DateTime.UtcNow;
                // Keeps the whole raw packet as uppercase hex with no separators.
                generic.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                // Bytes 12 to 19 give 16 hex digits, and the leading digit is dropped to leave 15.
                generic.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);
                generic.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");
                generic.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");
                /*
                20部分、数据上传的年份、比如如果服务器使用unsigned char 显示。 值是20表示2020年。一共7字节

                21部分、数据上传的月份、比如01表示是一月份。unsigned char类型表示

                22部分、数据上传的天、比如如果服务器使用unsigned char 显示。9表示9号。

                23部分数据上传的小时数。比如23表示23：冒号31，冒号53

                24部分，数据上传的分钟数。31 33
                25部分，数据上传的秒数 34 26 37
                26部分，预留位 0
                          */
                try
                {
                    // Each clock byte is read as a plain number and then printed as decimal, so
                    // year byte 0x14 becomes "20" and the parsed year is 2020.
                    string year = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                    string month = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                    string day = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                    string hour = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                    string minute = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                    string second = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");
                    // An impossible date, such as month 0, throws inside ParseExact and the empty
                    // catch leaves RTC at 1970-01-01.
                    generic.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                }
                catch (Exception)
                {
                }

                int nStartIndex = 26;
                // The GPS block length is big-endian. Its fields are read at fixed offsets from
                // 26, whatever length it states, as long as that length is above zero.
                int GPSLength = (data[nStartIndex]) * 256 + (data[nStartIndex + 1]);
                if (GPSLength > 0)
                {
                    // Byte 28 is both the raw status and the source of the hemisphere bits read
                    // below.
                    generic.GPSStatus = BitConverter.ToString(data, nStartIndex + 2, 1).Replace("-", "");
                    try
                    {
                        string year = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 3, 1), 16).ToString("d2");
                        string month = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 4, 1), 16).ToString("d2");
                        string day = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 5, 1), 16).ToString("d2");
                        string hour = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 6, 1), 16).ToString("d2");
                        string minute = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 7, 1), 16).ToString("d2");
                        string second = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 8, 1), 16).ToString("d2");
                        generic.GPSTime = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                    }
                    catch (Exception)
                    {
                    }

                    // A four-byte big-endian value is divided by 100000 and then by 60. For
                    // example, 180000000 gives 1800 and then 30 degrees. The sign is applied
                    // afterwards from the status bits.
                    generic.Lat = Convert.ToDecimal((Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 9, 4).Replace("-", ""), 16)) / 100000) / 60);
                    generic.Lng = Convert.ToDecimal((Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 13, 4).Replace("-", ""), 16)) / 100000) / 60);

                    // The status byte as an eight-character binary string, with bit 7 first and
                    // bit 0 last.
                    string GpsLatLng = Convert.ToString(data[nStartIndex + 2], 2).PadLeft(8, '0');

                    // Bit 0 of the status byte chooses the hemisphere: 1 means N and 0 means S,
                    // and S negates Lat below.
                    string NS = !Convert.ToBoolean(int.Parse(GpsLatLng.Substring(7, 1))) ? "S" : "N";
                    // Bit 1 chooses the longitude side: 0 means E and 1 means W, and W negates Lng
                    // below.
                    string WE = !Convert.ToBoolean(int.Parse(GpsLatLng.Substring(6, 1))) ? "E" : "W";

                    if (NS.ToUpper() == "S")
                        generic.Lat = generic.Lat * -1;

                    if (WE.ToUpper() != "E")
                        generic.Lng = generic.Lng * -1;
                    // HDOP and Speed are two-byte values in tenths, so 0x0023 (35) gives 3.5.
                    // Altitude, Angle and the satellite count are used as they are.
                    generic.HDOP = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 17, 2).Replace("-", ""), 16)) / 10);
                    generic.Altitude = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 19, 2).Replace("-", ""), 16);
                    generic.Angle = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 21, 2).Replace("-", ""), 16);
                    generic.Speed = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 23, 2).Replace("-", ""), 16)) / 10);
                    generic.SatelliteNumber = Convert.ToInt32(BitConverter.ToString(data, nStartIndex + 25, 1), 16);
                }

                // The cell block starts right after the GPS length field plus GPSLength bytes.
                // When GPSLength is zero it starts at 28.
                int nCellStartIndex = GPSLength + nStartIndex + 2;
                int CELLLength = (data[nCellStartIndex]) * 256 + (data[nCellStartIndex + 1]);
                if (CELLLength > 0)
                {
                    // LACCI is six raw bytes as 12 hex digits. These are read whenever the block
                    // length is above zero, even if that length is below 6.
                    generic.LACCI = BitConverter.ToString(data, nCellStartIndex + 2, 6).Replace("-", "");
                    if (CELLLength > 4)
                    {
                        // Two bytes always give four hex digits, so the Length > 3 test below is
                        // always true for mcc.
                        string mcc = BitConverter.ToString(data, nCellStartIndex + 8, 2).Replace("-", "");
                        string mnc = BitConverter.ToString(data, nCellStartIndex + 10, 2).Replace("-", "");
                        // The hex digits are parsed as decimal. Bytes 04 60 give "0460", then
                        // "460", then 460. A digit from A to F throws, and Analysis then returns
                        // null.
                        generic.MCC = mcc.Length > 3 ? Convert.ToInt32(mcc.Substring(1)) : Convert.ToInt32(mcc);
                        // A leading 8 keeps three digits, so "8123" gives 123. Otherwise only the
                        // last two digits are kept, so "0001" gives 1.
                        if (mnc.Length > 3 && mnc.Substring(0, 1) == "8")
                        {
                            generic.MNC = Convert.ToInt32(mnc.Substring(1));
                        }
                        else
                        {
                            generic.MNC = Convert.ToInt32(mnc.Substring(2));
                        }

                    }
                }

                /*
                 Termianl information Length
                Alarm (1 byte): Please see the table below the TI.
                Terminal Info: 1 byte, see next table TI
                GSM CSQ (1 byte): GSM RF signal strength, the range is 0 - 31, 0 means less than or equal to -113 dbm, 1 means -111 dbm, 2-30 corresponds to -109 to -53 dbm, 31 means greater than or equal to -51 dbm, 99 means unknown signal strength.
                GSM state (1 byte): Whether register to GSM network, 2 means not registered, 1 means registered.
                Power Voltage (2 bytes)
                Humidity (1 byte): Percentage of air humidity, the range of value is "0" - "95". "0" means 0, “95” means 95%.
                　
                Alarm (1 byte):
                 00 ： 沒有報警 normal
                 01 ： 震動報警 vibration alarm
                 02 ： 進入電子圍欄（已廢棄）
                 03 ： 離開電子圍欄（已廢棄）
                 04 ： 開機插入主電源（已廢棄）
                 05 ： 關機拔掉主電源（已廢棄）
                 06 ： 超速報警 over speed
                 07 ： 外部電池低電壓 low battery
                 08 ： Not used
                 09 ： 主電源斷開 主電源disconnect
                 0A ： 緊急警報 emergency
                 0B ： 進入電子圍欄 Enter the fence
                 0C ： 離開電子圍欄 Leave the fence
                 0D ： 折彎報警 Bend the alarm
                 0E ： 進入盲區 Into the blind zone
                 0F ： 離開盲區 Out of the blind zone

                 TI (1 byte)：
                                        BIT7	BIT6	BIT5	BIT4	Bit3	BI2	BIT1	BIT0
                                        shell opening	ACC（Acceleration sensor）	Power supply	External battery	GPS chip	GSM modules	GPS location module　	GPS Damager
                 */
                int nTerStartIndex = nCellStartIndex + CELLLength + 2;
                // The terminal block starts after the cell length field plus CELLLength bytes.
                int TERMINALLength = (data[nTerStartIndex]) * 256 + (data[nTerStartIndex + 1]);
                if (TERMINALLength > 0)
                {
                    generic.Alram = BitConverter.ToString(data, nTerStartIndex + 2, 1).Replace("-", "");
                    // TerminalInfo and GSMStatus are kept as eight-character binary strings, with
                    // bit 7 first.
                    generic.TerminalInfo = Convert.ToString(data[nTerStartIndex + 3], 2).PadLeft(8, '0');
                    generic.GSMCSQ = data[nTerStartIndex + 4];
                    generic.GSMStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, nTerStartIndex + 5, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                    // Two-byte voltage in hundredths, so 0x0172 (370) gives 3.70.
                    generic.VBV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, nTerStartIndex + 6, 2).Replace("-", ""), 16)) / 100);
                    // Temperature stays at this sentinel if bit 7 of the first temperature byte is
                    // set or if parsing throws.
                    generic.Temperature = -1000;
                    try
                    {
                        // Uses the first temperature byte as binary text. In it, bit 7 must be 0,
                        // bit 6 is the sign, and bits 5 to 0 are the high part of the value.
                        string temp = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, nTerStartIndex + 8, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                        if (Convert.ToInt32(temp.Substring(0, 1)) == 0)
                        {
                            int isNegative = Convert.ToInt32(temp.Substring(1, 1));
                            temp = "00" + temp.Substring(2);
                            // The six low bits are written as unpadded hex and joined to the next
                            // byte's two hex digits. For bytes 09 C4 this gives "9" + "C4" = 0x9C4
                            // = 2500, so the temperature is 25.00. Bytes 49 C4 give -25.00.
                            generic.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(Convert.ToString(Convert.ToInt32(temp, 2), 16) + BitConverter.ToString(data, nTerStartIndex + 9, 1), 16)) / 100);
                            if (isNegative == 1)
                            {
                                generic.Temperature = generic.Temperature * -1;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // The raw byte is divided by 100, so a byte of 50 gives 0.50.
                    generic.Humidity = Convert.ToDecimal(data[nTerStartIndex + 10] / 100d);
                }
                // The serial is the two bytes that sit six and five bytes from the end of the
                // packet. They are read big-endian and stored as a decimal string, so 00 2A gives
                // "42".
                generic.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();
                return generic;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
