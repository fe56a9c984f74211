/*
 * Decodes a tracker's periodic report from raw bytes into a Generic holding clock, position, cell
 * stations and sensor readings. Analysis reads the common header, picks a decoder by the firmware
 * version it just built, lets that decoder fill the rest, and then reads the serial counter near
 * the end of the array. Both decoders walk the same chain of length-prefixed sections from byte
 * 26: GPS, then stations, then the alarm/sensor block, each found from the previous section's
 * length. They differ in how latitude and longitude are scaled and in how many MCC/MNC bytes each
 * station yields. Fields a report omits keep the constructor's defaults.
 */
using System;
using System.Collections.Generic;

namespace BELROVEL.TT18D.Protocols
{
    /// <summary>
    /// Generic Package
    /// </summary>
    public class Generic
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
        /// Device time
        /// </summary>
        public DateTime RTC { get; set; }

        /// <summary>
        /// Tracker time
        /// </summary>
        public DateTime TrackerTime { get; set; }

        /// <summary>
        /// Latitude
        /// </summary>
        public decimal Lat { get; set; }
        /// <summary>
        /// Latitude NS
        /// </summary>
        public string NS { get; set; }
        /// <summary>
        /// Longitude
        /// </summary>
        public decimal Lng { get; set; }
        /// <summary>
        /// Longitude WE
        /// </summary>
        public string WE { get; set; }
        /// <summary>
        /// Direction
        /// </summary>
        public decimal Direction { get; set; }
        /// <summary>
        /// Speed
        /// </summary>
        public decimal Speed { get; set; }
        /// <summary>
        /// NetworkType
        /// </summary>
        public string NetworkType { get; set; }

        /// <summary>
        /// Alram
        /// </summary>
        public string Alram { get; set; }
        /// <summary>
        /// TerminalInfo
        /// </summary>
        public string TerminalInfo { get; set; }
        /// <summary>
        /// GSMCSQ
        /// </summary>
        public int GSMCSQ { get; set; }
        /// <summary>
        /// GSMStatus
        /// </summary>
        public string GSMStatus { get; set; }
        /// <summary>
        /// Voltage
        /// </summary>
        public decimal VBV { get; set; }
        /// <summary>
        /// Temperature
        /// </summary>
        public decimal Temperature { get; set; }
        /// <summary>
        /// Humidity
        /// </summary>
        public decimal Humidity { get; set; }
        /// <summary>
        /// Light
        /// </summary>
        public decimal Light { get; set; }

        /// <summary>
        /// Main Station
        /// </summary>
        public List<string[]> LACCI = new List<string[]>();
        

        /// <summary>
        /// Serial number
        /// </summary>
        public string Serial { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public Generic()
        {
            // Defaults stand for "not reported": -1000 in the four sensor values, the epoch for
            // both clocks, 0/N/E for position and "AA" for the alarm. The decoders overwrite them
            // only for sections that are present and valid.
            this.ServerTime = DateTime.UtcNow;
            this.Message = "";
            this.Alram = "AA";
            this.RTC = Convert.ToDateTime("1970/01/01");
            this.TrackerTime = Convert.ToDateTime("1970-01-01");
            this.Lat = 0;
            this.NS = "N";
            this.Lng = 0;
            this.WE = "E";
            this.Speed = 0;
            this.Direction = 0;
            this.NetworkType = "";
            this.GSMCSQ = 0;
            this.GSMStatus = "";
            this.VBV = -1000;
            this.Temperature = -1000;
            this.Humidity = -1000;
            this.Light = -1000;
        }

        /// <summary>
        /// Decode
        /// </summary>
        /// <param name="rawMessage"></param>
        /// <returns></returns>
        public Generic Analysis(byte[] rawMessage)
        {
            // Any exception not caught inside the decoders, typically an offset past the end of
            // the array, ends here, and the method returns null.
            try
            {
                // A fresh instance is filled, so the object Analysis is called on is left
                // unchanged. The header reads match CMD: hex hardware type at 6–7, four
                // decimal-formatted firmware bytes at 8–11, and the IMEI from the 16 hex digits at
                // 12–19 minus the first.
                Generic package = new Generic();
                package.ServerTime = DateTime.UtcNow;
                //Originally message
                package.Message = BitConverter.ToString(rawMessage, 0, rawMessage.Length).Replace("-", "");
                package.IMEI = BitConverter.ToString(rawMessage, 12, 8).Replace("-", "").Substring(1);
                //<硬件類型>
                package.HardwareType = BitConverter.ToString(rawMessage, 6, 2).Replace("-", "");

                //<固件版本>
                package.FirmwareVersion
                    = Convert.ToInt32(BitConverter.ToString(rawMessage, 8, 1), 16).ToString("d2")
                    + "." + Convert.ToInt32(BitConverter.ToString(rawMessage, 9, 1), 16).ToString("d2")
                    + "." + Convert.ToInt32(BitConverter.ToString(rawMessage, 10, 1), 16).ToString("d2")
                    + "." + Convert.ToInt32(BitConverter.ToString(rawMessage, 11, 1), 16).ToString("d2");


                //<设备识别码> uint8_t
                package.IMEI = BitConverter.ToString(rawMessage, 12, 8).Replace("-", "").Substring(1);

                //解码
                if (Version.Parse(package.FirmwareVersion) >= Version.Parse("03.03.0.0"))
                {
                    //解码V03.03.0.0之后的版本
                    Decode_v3_03(rawMessage, ref package);
                }
                //兼容旧版
                else if(Version.Parse(package.FirmwareVersion) >= Version.Parse("00.00.0.0"))
                {
                    Decode_v0_00(rawMessage, ref package);                    
                }
                else
                {
                    return null;
                }

                //<流水号>
                package.Serial = Convert.ToInt32(BitConverter.ToString(rawMessage, rawMessage.Length - 6, 2).Replace("-", ""), 16).ToString();

                // Serial is read after the decoders from the two big-endian bytes at Length − 6,
                // so it does not depend on the section lengths; 00 2A gives "42".
                return package;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Compatible with V0.00.0.0 and above
        /// </summary>
        /// <param name="rawMessage"></param>
        /// <param name="package"></param>
        public void Decode_v0_00(byte[] rawMessage, ref Generic package)
        {
            //<日期/时间>
            string year = Convert.ToInt32(BitConverter.ToString(rawMessage, 20, 1), 16).ToString("d2");
            // Clock bytes are binary, not BCD, so 0x1E becomes "30". If the result is no valid
            // date, the catch below leaves RTC at the constructor's epoch.
            string month = Convert.ToInt32(BitConverter.ToString(rawMessage, 21, 1), 16).ToString("d2");
            string day = Convert.ToInt32(BitConverter.ToString(rawMessage, 22, 1), 16).ToString("d2");
            string hour = Convert.ToInt32(BitConverter.ToString(rawMessage, 23, 1), 16).ToString("d2");
            string minute = Convert.ToInt32(BitConverter.ToString(rawMessage, 24, 1), 16).ToString("d2");
            string second = Convert.ToInt32(BitConverter.ToString(rawMessage, 25, 1), 16).ToString("d2");

            try
            {
                package.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
            }
            catch (Exception)
            {

            }

            // Sections are located by a running offset. Each starts with a big-endian two-byte
            // length that counts only the bytes after it, so the next section begins at index +
            // length + 2; with gpsLength 0x0015 = 21, the station section starts at 26 + 21 + 2 =
            // 49. GPS layout after the length: status at +2, time at +3..+8, latitude at +9..+12,
            // longitude at +13..+16, heading at +17..+18 and speed at +19..+20.
            int index = 26;
            //<GPS资料长度>  uint16
            int gpsLength = rawMessage[index] * 256 + rawMessage[index + 1];

            //<GPS資料>去掉福字符串判斷
            if (gpsLength > 0)
            {
                // If the GPS time is no valid date, TrackerTime falls back to the device clock
                // already in RTC, which is why RTC is decoded first.
                try
                {
                    //<GPS时间>
                    string gps_year = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 3, 1), 16).ToString("d2");
                    string gps_month = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 4, 1), 16).ToString("d2");
                    string gps_day = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 5, 1), 16).ToString("d2");
                    string gps_hour = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 6, 1), 16).ToString("d2");
                    string gps_minute = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 7, 1), 16).ToString("d2");
                    string gps_second = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 8, 1), 16).ToString("d2");
                    package.TrackerTime = DateTime.ParseExact("20" + gps_year + gps_month + gps_day + gps_hour + gps_minute + gps_second, "yyyyMMddHHmmss", null);
                }
                catch (Exception)
                {
                    package.TrackerTime = package.RTC;
                }

                //<均为NMEA格式(1ddmm mmmm)，需要自行转换> int32    ddmm.mmmm => (ddmm.mmmm/60)
                package.Lat = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 9, 4).Replace("-", ""), 16)) /100000.0 / 60.0);
                package.Lng = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 13, 4).Replace("-", ""), 16)) / 100000.0 / 60.0);

                //<BIN格式>
                package.Direction = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 17, 2).Replace("-", ""), 16)));

                //<BIN格式>(Knot转kmph)
                package.Speed = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 19, 2).Replace("-", ""), 16)) / 10 * 1.852);
                package.Speed = Math.Round(package.Speed, 2);

                //<GPS状态>         index + 2
                string gpsStatus = Convert.ToString(rawMessage[index + 2], 2).PadLeft(8, '0');
                
                package.WE = !Convert.ToBoolean(int.Parse(gpsStatus.Substring(6, 1))) ? "E" : "W";
                package.NS = !Convert.ToBoolean(int.Parse(gpsStatus.Substring(7, 1))) ? "S" : "N";
                // Coordinates arrive unsigned, and the status bits set the sign. Latitude and
                // longitude are total minutes × 100000, so raw 150000000 gives 150000000 / 100000
                // / 60 = 25.0 degrees. Speed is tenths of a knot converted to km/h and rounded to
                // two places, so 0x0064 = 100 gives 10 × 1.852 = 18.52. In the status string,
                // written MSB first, character 7 is bit 0 (1 = N, 0 = S) and character 6 is bit 1
                // (1 = W, 0 = E); status 0x01 keeps both values positive.
                if (package.NS.ToUpper() == "S")
                    package.Lat = package.Lat * -1;
                if (package.WE.ToUpper() != "E")
                    package.Lng = package.Lng * -1;
            }


            ///////////////////////
            //定义
            index = index + gpsLength + 2;
            //<STATION資料長度>	uint16
            int stationLength = rawMessage[index] * 256 + rawMessage[index + 1];

            //<STATION個數>     uint8
            //<STATION	x; LACCI>
            if (stationLength > 0)
            {
                package.LACCI = new List<string[]>();
                // Station section layout: a count byte at +2, then items from +3. The loop
                // advances by the count and by each item's own length, not by stationLength; the
                // next section's start still comes from stationLength.
                int stationCount = rawMessage[index + 2];
                int stationIndex = index + 3;
                for (int i = 0; i < stationCount; i++)
                {
                    try
                    {
                        // Each item starts with a type byte. Its top two bits pick the network
                        // label (0 2G, 1 NB, 2 CATM1, 3 LTE), and its low four bits give the
                        // length of the rest of the item; type 0x4A ("01001010") gives NB and
                        // length 10. NetworkType is overwritten per item, so it ends up holding
                        // the last decoded station's type.
                        string[] myLACCI = new string[3];
                        //00 00000000
                        //駐網類型-預留功能 + 駐網類型-wifi屬性
                        string type = Convert.ToString(Convert.ToInt32(BitConverter.ToString(rawMessage, stationIndex, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                        int networktype = Convert.ToInt32(type.Substring(0, 2), 2);
                        if (networktype == 0)
                            package.NetworkType = "2G";
                        else if (networktype == 1)
                            package.NetworkType = "NB";
                        else if (networktype == 2)
                            package.NetworkType = "CATM1";
                        else if (networktype == 3)
                            package.NetworkType = "LTE";
                        //驐局资料长度
                        int stationitemLength = Convert.ToInt32(type.Substring(4), 2);

                        //基地台cell id
                        string cellId = BitConverter.ToString(rawMessage, stationIndex + 1, 2).Replace("-", "");
                        //基地臺編碼Tracking Area Code
                        string TACLAC = BitConverter.ToString(rawMessage, stationIndex + 3, 2).Replace("-", "");
                        

                        // Two bytes give four hex digits, so the first is always dropped and cell
                        // ID and TAC/LAC keep three digits each; 1A2B gives "A2B".
                        myLACCI[0] = cellId.Length > 3 ? cellId.Substring(1) : cellId;//CellID
                        myLACCI[1] = TACLAC.Length > 3 ? TACLAC.Substring(1) : TACLAC;//TAC/LAC
                        // MCC/MNC takes the item bytes after the four cell/TAC bytes, so an item
                        // length of 10 yields the 6 bytes at +5..+10.
                        myLACCI[2] = BitConverter.ToString(rawMessage, stationIndex + 5, stationitemLength - 4).Replace("-", "");//Mcc/Mnc
                        package.LACCI.Add(myLACCI);
                        // Skip the type byte plus the item, so length 10 moves 11 bytes ahead.
                        stationIndex += (stationitemLength + 1);
                    }
                    catch (Exception)
                    {
                        // An item that runs past the array end, or whose length is under 4, stops
                        // the loop; stations already added stay in LACCI.
                        break;
                    }
                }
            }

            //alarm package
            //<考勤包> uint16
            index = index + stationLength + 2;
            // Alarm/sensor block: alarm ID at +2 as two hex digits, device-state bits at +3, CSQ
            // at +4, GSM status bits at +5, and battery at +6..+7 in hundredths of a volt (0x0190
            // = 400 gives 4.00).
            int alarmLength = rawMessage[index] * 256 + rawMessage[index + 1];
            // With a zero length, every field below keeps its constructor default. Humidity is
            // valid only when bit 7 of byte +10 is 0; bytes +10..+11 are then divided by 1000
            // (0x0320 = 800 gives 0.8), otherwise it is -1000. Light is 0 when byte +12 is 0 and 1
            // for any other value.
            if (alarmLength > 0)
            {
                //<报警ID> uint8
                package.Alram = BitConverter.ToString(rawMessage, index + 2, 1).Replace("-", "");

                //<Device State> uint8
                // The byte is shown as an eight-character bit string with the most significant bit
                // first.
                // TerminalInfo keeps the bits as text, so position 0 is bit 7.
                package.TerminalInfo = Convert.ToString(rawMessage[index + 3], 2).PadLeft(8, '0');

                //<csq> uint8
                package.GSMCSQ = rawMessage[index + 4];

                //<gsm><gsmacc><telecareversion><PMU sleep><PMU reason><bmm>
                //<gsm> uint8
                //<gsmacc> uint8
                //<telecareversion> uint8
                //<PMU sleep> uint8
                //<PMU reason> uint8
                //<bmm> uint8
                package.GSMStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 5, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');

                //<GSM电量>  uint16    V
                package.VBV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 6, 2).Replace("-", ""), 16)) / 100);

                //<一线通> temperature     int16    °C
                package.Temperature = -1000;
                // Temperature uses bytes +8 and +9. Bit 7 of +8 must be 0, or the reading stays
                // -1000; bit 6 is the sign, and the low six bits with byte +9 form a big-endian
                // value in tenths of a degree. For 0x41 0x2C, the high part 0x01 gives "1" + "2C"
                // = 0x12C = 300, which is 30.0, negated to -30.0 because bit 6 is set.
                try
                {
                    string temperature = Convert.ToString(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 8, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                    //第一位是否是True
                    if (Convert.ToInt32(temperature.Substring(0, 1)) == 0)
                    {
                        //是否为负数
                        int isNegative = Convert.ToInt32(temperature.Substring(1, 1));
                        //只取温度的值
                        temperature = "00" + temperature.Substring(2);
                        // The high part is written as hex without padding, which still lines up
                        // because byte +9 always supplies two hex digits.
                        temperature = Convert.ToString(Convert.ToInt32(temperature, 2), 16) + BitConverter.ToString(rawMessage,index + 9, 1);
                        package.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(temperature, 16)) / 10.0);
                        if (isNegative == 1)
                            package.Temperature = package.Temperature * -1;
                    } 
                }
                catch (Exception)
                {

                }

                //<外置湿度> humidity;  uint16
                //<外置光照> light;     uint16
                //流明 = 无光检测：//0x00:无光，0x01:有光
                //30 40 00 00 00 12 03
                //30 40 CD 8D 08 12 04

                //当前温湿度数据的高字节最高bit是0时采集有效,hextobin转换成2进制
                if (Convert.ToString(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 10, 1).Replace("-", ""), 16), 2).PadLeft(8, '0').Substring(0, 1) == "0")
                {
                    package.Humidity = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 10, 2).Replace("-", ""), 16)) / 10 / 100);
                }
                else
                {
                    //无效的数据
                    package.Humidity = -1000;
                }

                package.Light = rawMessage[index + 12] == 0 ? 0 : 1;
            }

         }

        /// <summary>
        /// Compatible with V03.03.0.0 and above
        /// </summary>
        /// <param name="rawMessage"></param>
        /// <param name="package"></param>
        public void Decode_v3_03(byte[] rawMessage, ref Generic package)
        {
            //<日期/时间>
            string year = Convert.ToInt32(BitConverter.ToString(rawMessage, 20, 1), 16).ToString("d2");
            // The device clock and GPS time are decoded as in Decode_v0_00. RTC must again be set
            // before the GPS block so the GPS-time fallback has a value.
            string month = Convert.ToInt32(BitConverter.ToString(rawMessage, 21, 1), 16).ToString("d2");
            string day = Convert.ToInt32(BitConverter.ToString(rawMessage, 22, 1), 16).ToString("d2");
            string hour = Convert.ToInt32(BitConverter.ToString(rawMessage, 23, 1), 16).ToString("d2");
            string minute = Convert.ToInt32(BitConverter.ToString(rawMessage, 24, 1), 16).ToString("d2");
            string second = Convert.ToInt32(BitConverter.ToString(rawMessage, 25, 1), 16).ToString("d2");

            try
            {
                package.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
            }
            catch (Exception)
            {

            }

            // Same chain of length-prefixed sections from byte 26 as in Decode_v0_00.
            int index = 26;
            //<GPS资料长度>  uint16
            int gpsLength = rawMessage[index] * 256 + rawMessage[index + 1];

            //<GPS資料>去掉福字符串判斷
            if (gpsLength > 0)
            {
                try
                {
                    //<GPS时间>
                    string gps_year = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 3, 1), 16).ToString("d2");
                    string gps_month = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 4, 1), 16).ToString("d2");
                    string gps_day = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 5, 1), 16).ToString("d2");
                    string gps_hour = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 6, 1), 16).ToString("d2");
                    string gps_minute = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 7, 1), 16).ToString("d2");
                    string gps_second = Convert.ToInt32(BitConverter.ToString(rawMessage, index + 8, 1), 16).ToString("d2");
                    package.TrackerTime = DateTime.ParseExact("20" + gps_year + gps_month + gps_day + gps_hour + gps_minute + gps_second, "yyyyMMddHHmmss", null);
                }
                catch (Exception)
                {
                    package.TrackerTime = package.RTC;
                }

                //<Decimal degrees> int32    value => (value/1000000)
                package.Lat = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 9, 4).Replace("-", ""), 16)) / 1000000.0);
                package.Lng = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 13, 4).Replace("-", ""), 16)) / 1000000.0);

                //<BIN格式>
                package.Direction = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 17, 2).Replace("-", ""), 16)));

                //<BIN格式>(Knot转kmph)
                package.Speed = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 19, 2).Replace("-", ""), 16)) / 10 * 1.852);
                package.Speed = Math.Round(package.Speed, 2);

                //<GPS状态>         index + 2
                string gpsStatus = Convert.ToString(rawMessage[index + 2], 2).PadLeft(8, '0');

                package.WE = !Convert.ToBoolean(int.Parse(gpsStatus.Substring(6, 1))) ? "E" : "W";
                package.NS = !Convert.ToBoolean(int.Parse(gpsStatus.Substring(7, 1))) ? "S" : "N";
                // Here coordinates are plain millionths of a degree, so raw 25123456 gives
                // 25.123456. The status bits then set the sign as in the older decoder.
                if (package.NS.ToUpper() == "S")
                    package.Lat = package.Lat * -1;
                if (package.WE.ToUpper() != "E")
                    package.Lng = package.Lng * -1;
            }


            ///////////////////////
            //定义
            index = index + gpsLength + 2;
            //<STATION資料長度>	uint16
            int stationLength = rawMessage[index] * 256 + rawMessage[index + 1];

            //<STATION個數>     uint8
            //<STATION	x; LACCI>
            if (stationLength > 0)
            {
                package.LACCI = new List<string[]>();
                // Station items are walked as in Decode_v0_00.
                int stationCount = rawMessage[index + 2];
                int stationIndex = index + 3;
                for (int i = 0; i < stationCount; i++)
                {
                    try
                    {
                        string[] myLACCI = new string[3];
                        //00 00000000
                        //駐網類型-預留功能 + 駐網類型-wifi屬性
                        string type = Convert.ToString(Convert.ToInt32(BitConverter.ToString(rawMessage, stationIndex, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                        int networktype = Convert.ToInt32(type.Substring(0, 2), 2);
                        if (networktype == 0)
                            package.NetworkType = "2G";
                        else if (networktype == 1)
                            package.NetworkType = "NB";
                        else if (networktype == 2)
                            package.NetworkType = "CATM1";
                        else if (networktype == 3)
                            package.NetworkType = "LTE";
                        //驐局资料长度
                        int stationitemLength = Convert.ToInt32(type.Substring(4), 2);

                        //基地台cell id
                        string cellId = BitConverter.ToString(rawMessage, stationIndex + 1, 2).Replace("-", "");
                        //基地臺編碼Tracking Area Code
                        string TACLAC = BitConverter.ToString(rawMessage, stationIndex + 3, 2).Replace("-", "");


                        myLACCI[0] = cellId.Length > 3 ? cellId.Substring(1) : cellId;//CellID
                        myLACCI[1] = TACLAC.Length > 3 ? TACLAC.Substring(1) : TACLAC;//TAC/LAC
                        // Here MCC/MNC is the six bytes at +5..+10 whatever the item length; the
                        // item length still decides where the next item starts.
                        myLACCI[2] = BitConverter.ToString(rawMessage, stationIndex + 5, 6).Replace("-", "");//Mcc/Mnc
                        package.LACCI.Add(myLACCI);
                        // Advance past the type byte and the item.
                        stationIndex += (stationitemLength + 1);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }

            //alarm package
            //<考勤包> uint16
            index = index + stationLength + 2;
            // The alarm/sensor block and its decoding match Decode_v0_00, including -1000 for
            // unreported temperature and humidity.
            int alarmLength = rawMessage[index] * 256 + rawMessage[index + 1];
            if (alarmLength > 0)
            {
                //<报警ID> uint8
                package.Alram = BitConverter.ToString(rawMessage, index + 2, 1).Replace("-", "");

                //<Device State> uint8
                // The byte is shown as an eight-character bit string with the most significant bit
                // first.
                package.TerminalInfo = Convert.ToString(rawMessage[index + 3], 2).PadLeft(8, '0');

                //<csq> uint8
                package.GSMCSQ = rawMessage[index + 4];

                //<gsm><gsmacc><telecareversion><PMU sleep><PMU reason><bmm>
                //<gsm> uint8
                //<gsmacc> uint8
                //<telecareversion> uint8
                //<PMU sleep> uint8
                //<PMU reason> uint8
                //<bmm> uint8
                package.GSMStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 5, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');

                //<GSM电量>  uint16    V
                package.VBV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 6, 2).Replace("-", ""), 16)) / 100);

                //<一线通> temperature     int16    °C
                package.Temperature = -1000;
                try
                {
                    // For 0x00 0xFA, bit 7 is 0 and the sign bit is 0, so the value is 0xFA = 250,
                    // giving 25.0.
                    string temperature = Convert.ToString(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 8, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                    //第一位是否是True
                    if (Convert.ToInt32(temperature.Substring(0, 1)) == 0)
                    {
                        //是否为负数
                        int isNegative = Convert.ToInt32(temperature.Substring(1, 1));
                        //只取温度的值
                        temperature = "00" + temperature.Substring(2);
                        temperature = Convert.ToString(Convert.ToInt32(temperature, 2), 16) + BitConverter.ToString(rawMessage, index + 9, 1);
                        package.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(temperature, 16)) / 10.0);
                        if (isNegative == 1)
                            package.Temperature = package.Temperature * -1;
                    }
                }
                catch (Exception)
                {

                }

                //<外置湿度> humidity;  uint16
                //<外置光照> light;     uint16
                //流明 = 无光检测：//0x00:无光，0x01:有光
                //30 40 00 00 00 12 03
                //30 40 CD 8D 08 12 04

                //当前温湿度数据的高字节最高bit是0时采集有效,hextobin转换成2进制
                if (Convert.ToString(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 10, 1).Replace("-", ""), 16), 2).PadLeft(8, '0').Substring(0, 1) == "0")
                {
                    package.Humidity = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(rawMessage, index + 10, 2).Replace("-", ""), 16)) / 10 / 100);
                }
                else
                {
                    //无效的数据
                    package.Humidity = -1000;
                }
                package.Light = rawMessage[index + 12] == 0 ? 0 : 1;
            }

        }
    }
}
