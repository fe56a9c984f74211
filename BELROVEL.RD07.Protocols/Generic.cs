/*
 * Decodes one binary device report into a Generic object. Analysis reads fixed byte offsets for
 * the IMEI, hardware type, firmware version and clock. It then walks three length-prefixed blocks
 * (cell, alarm/status, tag) in order, each starting right after the previous one. The tag block's
 * type byte chooses a TAG converter. GetTAG06List first flattens the block's fixed-size records
 * into comma-separated hex, and the converter then decodes each record into a clone of the TAG it
 * is called on. The value -1000 and the date 1970/01/01 mark readings that were not present, and
 * any exception while parsing makes Analysis return null.
 */
using System;
using System.Collections.Generic;

namespace BELROVEL.RD07.Protocols
{
    /// <summary>
    /// Holds the decoded fields of one report. Analysis never reads or changes the instance it is
    /// called on: it builds and returns a new one.
    /// </summary>
    public class Generic
    {
        #region 使用属性

        /// <summary>
        /// Hex text of packet bytes 6-7, set by Analysis, for example "0102".
        /// </summary>
        public string HardwareType { get; set; }

        /// <summary>
        /// Dotted text of bytes 8-11, each as a two-digit decimal.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// 接收到的报文
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 位置服务器时间
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// 主机IMEI
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// 主机RTC时间
        /// </summary>
        public DateTime RTC { get; set; }

        /// <summary>
        /// 基站LAC,CI
        /// </summary>
        public string LACCI { get; set; }

        /// <summary>
        /// 报警信息
        /// </summary>
        public string Alram { get; set; }

        /// <summary>
        /// 终端状态信息
        /// </summary>
        public string TerminalInfo { get; set; }

        /// <summary>
        /// GSM网络信号强度
        /// </summary>
        public int GSMCSQ { get; set; }

        /// <summary>
        /// GSM网络状态
        /// </summary>
        public string GSMStatus { get; set; }

        /// <summary>
        /// 主机电池电压
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// 主机充电电压
        /// </summary>
        public decimal VCV { get; set; }

        /// <summary>
        /// 标签0708上传
        /// </summary>
        public List<TAG> Tag0708List { get; set; }

        /// <summary>
        /// 标签07C上传
        /// </summary>
        public List<TAG> Tag07CList { get; set; }

        /// <summary>
        /// 标签11上传
        /// </summary>
        public List<TAG> Tag11List { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        #endregion
        
        /// <summary>
        /// Sets the defaults that stay in place when the matching block is absent: alarm "AA",
        /// voltages -1000 and RTC 1970/01/01. IMEI, Serial, HardwareType, FirmwareVersion and the
        /// three tag lists stay null unless Analysis sets them.
        /// </summary>
        public Generic()
        {
            ServerTime = DateTime.UtcNow;
            Message = "";
            Alram = "AA";
            RTC = Convert.ToDateTime("1970/01/01");
            LACCI = "";
            TerminalInfo = "";
            GSMCSQ = 0;
            GSMStatus = "";
            VBV = -1000;
            VCV = -1000;
        }

        /// <summary>
        /// Returns a new Generic, or null if any step throws, such as an index past the end of a
        /// short packet or an invalid RTC. Fixed layout: bytes 6-7 hardware, 8-11 firmware, 12-19
        /// IMEI, 20-25 RTC. Length-prefixed blocks begin at byte 26, and the serial sits 6 bytes
        /// before the end.
        /// </summary>
        public Generic Analysis(byte[] data)
        {
            try
            {
                Generic model = new Generic();
                model.ServerTime = DateTime.UtcNow;

                // The whole packet as uppercase hex without separators, two characters per byte.
                model.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                // Eight bytes give 16 hex digits, and Substring(1) drops the first, leaving 15.
                // For example, "0868..." becomes "868...".
                model.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);
                model.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");
                model.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." +
                                        Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." +
                                        Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." +
                                        Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");
                //主机RTC时间
                string year = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                string month = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                string day = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                string hour = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                string minute = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                string second = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");
                // Bytes 20-25 are binary year-within-century, month, day, hour, minute and second.
                // For example, 18 0C 1F 17 3B 00 gives "20241231235900". An impossible date makes
                // ParseExact throw, so the whole report returns null.
                model.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss",
                    null);

                // The cell block starts at byte 26 with a two-byte big-endian length. This length
                // does not count the two length bytes, which is why the next block's index adds
                // lacLength + 2.
                int lacIndex = 26;
                int lacLength = data[lacIndex] * 256 + data[(lacIndex + 1)];
                if (lacLength > 0)
                {
                    // A 10-byte block is read as 6 bytes (mcc), 2 bytes (mnc) and 2 bytes (loc),
                    // and LACCI is joined as "mnc|loc|mcc".
                    if (lacLength == 10)
                    {
                        string mcc = BitConverter.ToString(data, (lacIndex + 2), 6).Replace("-", "");
                        string mnc = BitConverter.ToString(data, (lacIndex + 8), 2).Replace("-", "");
                        string loc = BitConverter.ToString(data, (lacIndex + 10), 2).Replace("-", "");
                        // Two bytes always give 4 hex characters, so this always drops the first
                        // one: "0460" becomes "460".
                        mnc = mnc.Length > 3 ? mnc.Substring(1) : mnc;
                        // loc is also always 4 characters. A leading '8' drops one character and
                        // anything else drops two, so "8123" gives "123" and "0045" gives "45".
                        if (loc.Length > 3 && loc.Substring(0, 1) == "8")
                        {
                            loc = loc.Substring(1);
                        }
                        else
                        {
                            loc = loc.Substring(2);
                        }
                        model.LACCI = mnc + "|" + loc + "|" + mcc;
                    }
                    else
                    {
                        // Any other nonzero length reads only the first 4 bytes after the length
                        // field, as 8 hex characters, whatever the declared length.
                        model.LACCI = BitConverter.ToString(data, (lacIndex + 2), 4).Replace("-", "");
                    }
                }

                // The alarm block follows the cell block. With lacLength 10 it starts at 38, and
                // with lacLength 0 at 28.
                int alarmIndex = lacIndex + lacLength + 2;
                int alarmLength = data[alarmIndex] * 256 + data[(alarmIndex + 1)];
                // Fields sit at fixed offsets from alarmIndex: +2 alarm, +3 terminal bits, +4 CSQ,
                // +5 GSM bits, +6/+7 battery, +8/+9 charge. Any nonzero length reads all of them.
                if (alarmLength > 0)
                {
                    model.Alram = BitConverter.ToString(data, (alarmIndex + 2), 1).Replace("-", "");
                    // The byte becomes an 8-character binary string padded with zeros, most
                    // significant bit first. For example, 0x05 gives "00000101", so bit 0 is the
                    // last character.
                    model.TerminalInfo = Convert.ToString(data[alarmIndex + 3], 2).PadLeft(8, '0');
                    model.GSMCSQ = data[(alarmIndex + 4)];
                    // Same result as the terminal bits, reached through a hex round trip of byte
                    // +5.
                    model.GSMStatus =
                        Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, (alarmIndex + 5), 1).Replace("-", ""), 16),
                            2).PadLeft(8, '0');
                    // A big-endian 16-bit value in hundredths. For example, 01 9A = 410 gives
                    // 4.10.
                    model.VBV = Convert.ToDecimal((Convert.ToDouble(
                                                      Convert.ToInt32(
                                                          BitConverter.ToString(data, (alarmIndex + 6), 2).Replace("-", ""),
                                                          16))) /
                                                  100);
                    // Same encoding as VBV, taken from bytes +8/+9.
                    model.VCV = Convert.ToDecimal((Convert.ToDouble(
                                                      Convert.ToInt32(
                                                          BitConverter.ToString(data, (alarmIndex + 8), 2).Replace("-", ""),
                                                          16))) /
                                                  100);
                }

                //TAG
                int tagIndex = alarmIndex + alarmLength + 2;
                // The tag block follows the alarm block with the same length rule: the declared
                // length excludes its own two bytes.
                int tagLen = data[tagIndex] * 256 + data[(tagIndex + 1)];
                if (tagLen > 0)
                {
                    // The copy keeps the two length bytes, so bytes[2] is the type, bytes[3] the
                    // record count, bytes[4] the record size, and records begin at bytes[5], the
                    // offsets GetTAG06List expects. A packet shorter than the declared length
                    // throws here, and Analysis then returns null.
                    byte[] bytes = new byte[tagLen + 2]; //包括04,长度2
                    Array.Copy(data, tagIndex, bytes, 0, bytes.Length);

                    // Types 0x00, 0x03 and unlisted values fill no list, leaving all three tag
                    // lists null. 0x01 and 0x04 both fill Tag0708List, but the type argument
                    // selects a different record layout.
                    switch (Convert.ToInt32(BitConverter.ToString(bytes, 2, 1), 16))
                    {
                        case 0x00: //GPS tag
                            break;
                        case 0x01: //24小时在线
                            // new TAG() gives a template with constructor defaults, so each
                            // decoded record starts from those defaults.
                            model.Tag0708List = new TAG().ConvertTag0708(GetTAG06List(bytes), 0);
                            break;
                        case 0x02: //环境sensor tag
                            model.Tag07CList = new TAG().ConvertTag07C(GetTAG06List(bytes));
                            break;
                        case 0x04: //油气 sensor tag
                            model.Tag0708List = new TAG().ConvertTag0708(GetTAG06List(bytes), 1);
                            break;
                        case 0x08: //转运 tag
                            model.Tag11List = new TAG().ConvertTag11(GetTAG06List(bytes));
                            break;
                        case 0x03: //设备备用电池电量
                            break;
                        default:
                            break;
                    }
                }
                
                // Reads the two bytes that start 6 bytes before the packet end as a big-endian
                // number, written in decimal. For example, 00 2A gives "42". This does not depend
                // on the block walk.
                model.Serial = Convert.ToInt32(BitConverter.ToString(data, (data.Length - 6), 2).Replace("-", ""), 16).ToString();
                return model;
            }
            catch (Exception)
            {
            }

            // Reached only after an exception, so callers must handle null.
            return null;
        }

        /// <summary>
        /// TAGxxx列表
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public string GetTAG06List(byte[] temp)
        {
            // Reads the record count at temp[3] and the record size n at temp[4], then appends
            // count records of n bytes each, starting at offset 5, as hex. For example, count 2
            // and n 3 take bytes 5-7 and 8-10 and give "AABBCC,DDEEFF". An out-of-range read
            // returns "", which the converters turn into a null list.
            try
            {
                int count = Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);
                int n = Convert.ToInt32(BitConverter.ToString(temp, 4, 1), 16);
                string tags = "";
                for (int i = 0; i < count; i++)
                {
                    tags += BitConverter.ToString(temp, 5 + (n * i), n).Replace("-", "") + ",";
                }

                // Removes the trailing comma. A count of zero gives "".
                return tags.Trim(',');
            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    /// <summary>
    /// One decoded tag reading. The converters clone the instance they are called on for every
    /// record, so property values set on that instance carry into each result unless the record
    /// overwrites them.
    /// </summary>
    public class TAG : ICloneable
    {
        /// <summary>
        /// 标签SN
        /// </summary>
        public string SN { get; set; }

        /// <summary>
        /// 标签状态
        /// </summary>
        public string TagStatus { get; set; }

        /// <summary>
        /// 标签温度
        /// </summary>
        public decimal Temperature { get; set; }

        /// <summary>
        /// 标签湿度
        /// </summary>
        public decimal Humidity { get; set; }

        /// <summary>
        /// 标签大气压
        /// </summary>
        public decimal Pressure { get; set; }

        /// <summary>
        /// 标签电压
        /// </summary>
        public double V { get; set; }

        /// <summary>
        /// 标签电流
        /// </summary>
        public double A { get; set; }

        /// <summary>
        /// 标签开关状态 0:关 1:开
        /// </summary>
        public int Switch { get; set; }

        /// <summary>
        /// 标签RSSI
        /// </summary>
        public int RSSI { get; set; }

        /// <summary>
        /// 标签电压
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// True only when the control byte's hex is exactly "80". Any other value, even one with
        /// that bit set among others, gives false.
        /// </summary>
        public bool IsLowVoltage { get; set; }

        /// <summary>
        /// 标签RTC
        /// </summary>
        public DateTime RTC { get; set; }

        /// <summary>
        /// -1000 marks a missing measurement and 1970/01/01 a missing clock. RSSI keeps 0, and SN
        /// and TagStatus stay null.
        /// </summary>
        public TAG()
        {
            Temperature = -1000;
            Humidity = -1000;
            Pressure = -1000;
            V = -1000;
            A = -1000;
            Switch = 0;
            VBV = -1000;
            RTC = Convert.ToDateTime("1970/01/01");
        }

        /// <summary>
        /// tag列表 0071,01,438D0000,80,1090,2A9D,08,555,1A,08,0C,18,1D,0E,22
        /// </summary>
        /// <param name="tagIDList"></param>
        /// <param name="type">0:24小时在线 1:油气 标签</param>
        /// <returns></returns>
        public List<TAG> ConvertTag0708(string tagIDList, int type)
        {
            // Null or empty input returns null. Each comma-separated hex record becomes one TAG,
            // and a type other than 0 or 1 yields an empty list. Type 0 has no length check before
            // reading up to character 20, so a shorter record throws to the caller.
            if (!string.IsNullOrEmpty(tagIDList))
            {
                string[] records = tagIDList.Split(',');
                List<TAG> list = new List<TAG>();

                for (int i = 0; i < records.Length; i++)
                {
                    string temp = records[i];
                    if (type == 0)
                    {
                        TAG model = Clone();
                        model.SN = temp.Substring(0, 8);
                        model.IsLowVoltage = temp.Substring(8,2)=="80";
                        // Four hex characters in millivolts divided by 1000. For example, "0DDC" =
                        // 3548 gives 3.548.
                        model.VBV = Convert.ToDecimal(Convert.ToInt32(temp.Substring(10, 4), 16)) / 1000;
                        model.Temperature = -1000;
                        // The 16-bit field as 16 binary digits. If the top bit is 1, the
                        // temperature stays -1000. Otherwise bit 14 is the sign and the low 14
                        // bits are tenths: "40FA" has sign 1 and low bits 250, giving -25.0.
                        string t = Convert.ToString(Convert.ToInt32(temp.Substring(14, 4), 16), 2).PadLeft(16, '0');
                        if (t.Substring(0, 1) == "0")
                        {
                            model.Temperature = Convert.ToDecimal(Convert.ToInt32(
                                t.Substring(2, t.Length - 2).PadLeft(16, '0'), 2)) / 10;
                            if (t.Substring(1, 1) == "1")
                            {
                                model.Temperature = model.Temperature * -1;
                            }
                        }

                        // For type 0 humidity is one byte divided by 100, so "32" = 50 gives 0.50.
                        model.Humidity = Convert.ToDecimal(Convert.ToInt32(temp.Substring(18, 2), 16)) / 100;
                        model.RSSI = -1000;
                        // RSSI is optional and is stored negated: "4B" = 75 gives -75. It stays
                        // -1000 when the record is shorter than 22 characters.
                        if (temp.Length >= 22)
                        {
                            model.RSSI = Convert.ToInt32(temp.Substring(20, 2), 16) * -1;
                        }

                        //rtc时间
                        if (temp.Length >= 34)
                        {
                            // The RTC is read only when the record reaches 34 characters. A bad
                            // date is swallowed and keeps the template's RTC.
                            string year = Convert.ToInt32(temp.Substring(22, 2), 16).ToString("d2");
                            string month = Convert.ToInt32(temp.Substring(24, 2), 16).ToString("d2");
                            string day = Convert.ToInt32(temp.Substring(26, 2), 16).ToString("d2");
                            string hour = Convert.ToInt32(temp.Substring(28, 2), 16).ToString("d2");
                            string minute = Convert.ToInt32(temp.Substring(30, 2), 16).ToString("d2");
                            string second = Convert.ToInt32(temp.Substring(32, 2), 16).ToString("d2");
                            try
                            {
                                model.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        list.Add(model);
                    }
                    else if (type == 1)
                    {
                        // The type 1 layout matches type 0 up to character 18, but humidity takes
                        // two bytes. That moves RSSI to 22-23 and the RTC to 24-35.
                        TAG model = Clone();
                        model.SN = temp.Substring(0, 8);
                        model.IsLowVoltage = temp.Substring(8,2)=="80";
                        model.VBV = Convert.ToDecimal(Convert.ToInt32(temp.Substring(10, 4), 16)) / 1000;
                        model.Temperature = -1000;
                        string t = Convert.ToString(Convert.ToInt32(temp.Substring(14, 4), 16), 2).PadLeft(16, '0');
                        if (t.Substring(0, 1) == "0")
                        {
                            model.Temperature = Convert.ToDecimal(Convert.ToInt32(
                                t.Substring(2, t.Length - 2).PadLeft(16, '0'), 2)) / 10;
                            if (t.Substring(1, 1) == "1")
                            {
                                model.Temperature = model.Temperature * -1;
                            }
                        }

                        // Two bytes divided by 1000, so "1F40" = 8000 gives 8.000.
                        model.Humidity = Convert.ToDecimal(Convert.ToInt32(temp.Substring(18, 4), 16)) / 1000;
                        model.RSSI = -1000;
                        if (temp.Length >= 24)
                        {
                            model.RSSI = Convert.ToInt32(temp.Substring(22, 2), 16) * -1;
                        }

                        //rtc时间
                        if (temp.Length >= 36)
                        {
                            string year = Convert.ToInt32(temp.Substring(24, 2), 16).ToString("d2");
                            string month = Convert.ToInt32(temp.Substring(26, 2), 16).ToString("d2");
                            string day = Convert.ToInt32(temp.Substring(28, 2), 16).ToString("d2");
                            string hour = Convert.ToInt32(temp.Substring(30, 2), 16).ToString("d2");
                            string minute = Convert.ToInt32(temp.Substring(32, 2), 16).ToString("d2");
                            string second = Convert.ToInt32(temp.Substring(34, 2), 16).ToString("d2");
                            try
                            {
                                model.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        list.Add(model);
                    }
                }

                return list;
            }

            return null;
        }

        /// <summary>
        /// tag列表 0071(SN)80(Control)0000(VBV/mV)0000(Temp)0000(Humid/Pressure)0A(RSSI/dBm)16AF(RTC)
        /// </summary>
        /// <param name="tagIDList"></param>
        /// <returns></returns>
        public List<TAG> ConvertTag07C(string tagIDList)
        {
            // Null or empty input returns null. Records shorter than 36 characters are dropped
            // silently, so the list can be empty. Temperature and VBV are decoded as in
            // ConvertTag0708.
            if (!string.IsNullOrEmpty(tagIDList))
            {
                string[] records = tagIDList.Split(',');
                List<TAG> list = new List<TAG>();
                for (int i = 0; i < records.Length; i++)
                {
                    string temp = records[i];
                    if (temp.Length >= 36)
                    {
                        TAG model = Clone();
                        model.SN = temp.Substring(0, 8);
                        model.IsLowVoltage = temp.Substring(8,2)=="80";
                        model.VBV = Convert.ToDecimal(Convert.ToInt32(temp.Substring(10, 4), 16)) / 1000;
                        model.Temperature = -1000;
                        string t = Convert.ToString(Convert.ToInt32(temp.Substring(14, 4), 16), 2).PadLeft(16, '0');
                        if (t.Substring(0, 1) == "0")
                        {
                            model.Temperature = Convert.ToDecimal(Convert.ToInt32(
                                t.Substring(2, t.Length - 2).PadLeft(16, '0'), 2)) / 10;
                            if (t.Substring(1, 1) == "1")
                            {
                                model.Temperature = model.Temperature * -1;
                            }
                        }

                        // Humidity is never decoded for this type and always stays -1000.
                        model.Humidity = -1000;
                        model.Pressure = -1000;
                        // If the top bit is 1, the pressure stays -1000. Otherwise the low 15 bits
                        // are the integer value, so "03F2" gives 1010.
                        string m = Convert.ToString(Convert.ToInt32(temp.Substring(18, 4), 16), 2).PadLeft(16, '0');
                        if (m.Substring(0, 1) == "0")
                        {
                            model.Pressure = Convert.ToDecimal(Convert.ToInt32(
                                m.Substring(1, m.Length - 1).PadLeft(16, '0'), 2));
                        }

                        // The RSSI byte is stored negated and is required by the length check.
                        model.RSSI = Convert.ToInt32(temp.Substring(22, 2), 16) * -1;
                        string year = Convert.ToInt32(temp.Substring(24, 2), 16).ToString("d2");
                        string month = Convert.ToInt32(temp.Substring(26, 2), 16).ToString("d2");
                        string day = Convert.ToInt32(temp.Substring(28, 2), 16).ToString("d2");
                        string hour = Convert.ToInt32(temp.Substring(30, 2), 16).ToString("d2");
                        string minute = Convert.ToInt32(temp.Substring(32, 2), 16).ToString("d2");
                        string second = Convert.ToInt32(temp.Substring(34, 2), 16).ToString("d2");
                        try
                        {
                            // A bad date is swallowed and keeps the template's RTC.
                            model.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                        }
                        catch (Exception)
                        {
                        }

                        list.Add(model);
                    }
                }

                return list;
            }

            return null;
        }

        /// <summary>
        /// tag列表 
        /// 0071(SN)
        /// 05(状态:BIT2表示被非法移动：0正常 1异常,BIT0.表示256灯：0正常 1异常)
        /// 0DDC(Voltage/mV)
        /// 0000(V/mV)
        /// 0000(A/mA)
        /// 00(Switch)
        /// 0B(RSSI)
        /// 140E1A0A1E78(RTC)
        /// </summary>
        /// <param name="tagIDList"></param>
        /// <returns></returns>
        public List<TAG> ConvertTag11(string tagIDList)
        {
            // Null or empty input returns null. Each record is read at fixed character positions,
            // listed in the summary above.
            if (!string.IsNullOrEmpty(tagIDList))
            {
                string[] records = tagIDList.Split(',');
                List<TAG> list = new List<TAG>();
                for (int i = 0; i < records.Length; i++)
                {
                    string temp = records[i];
                    // Fields are read up to character 38, so shorter records are skipped.
                    if (temp.Length >= 38)
                    {
                        TAG model = Clone();
                        // Set before parsing, so a failed date parse leaves the current UTC time
                        // instead of the 1970 default.
                        model.RTC = DateTime.UtcNow;
                        model.SN = temp.Substring(0, 8);
                        // The status byte as 8 binary digits, most significant first. For example,
                        // "05" gives "00000101".
                        model.TagStatus = Convert.ToString(Convert.ToInt32(temp.Substring(8, 2), 16), 2).PadLeft(8, '0');
                        model.VBV = Convert.ToDecimal(Convert.ToInt32(temp.Substring(10, 4), 16)) / 1000;
                        // V and A are millivolt and milliamp counts divided by 1000, so "0DDC"
                        // gives 3.548.
                        model.V = Convert.ToDouble(Convert.ToInt32(temp.Substring(14, 4), 16)) / 1000;
                        model.A = Convert.ToDouble(Convert.ToInt32(temp.Substring(18, 4), 16)) / 1000;
                        // Inverts the raw byte: 0 becomes 1, and any nonzero value becomes 0.
                        model.Switch = Convert.ToInt32(temp.Substring(22, 2), 16) == 0 ? 1 : 0;

                        // The RSSI byte at characters 24-25 is stored negated.
                        model.RSSI = Convert.ToInt32(temp.Substring(24, 2), 16) * -1;
                        string year = Convert.ToInt32(temp.Substring(26, 2), 16).ToString("d2");
                        string month = Convert.ToInt32(temp.Substring(28, 2), 16).ToString("d2");
                        string day = Convert.ToInt32(temp.Substring(30, 2), 16).ToString("d2");
                        string hour = Convert.ToInt32(temp.Substring(32, 2), 16).ToString("d2");
                        string minute = Convert.ToInt32(temp.Substring(34, 2), 16).ToString("d2");
                        string second = Convert.ToInt32(temp.Substring(36, 2), 16).ToString("d2");
                        try
                        {
                            // On a bad date the exception is swallowed and RTC keeps the receive
                            // time set above.
                            model.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                        }
                        catch (Exception)
                        {
                        }

                        list.Add(model);
                    }
                }

                return list;
            }

            return null;
        }

        #region ICloneable 成员

        /// <summary>
        /// The interface method forwards to the typed Clone below.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// A shallow member-by-member copy. Every property is a string or a value type, so changing
        /// a clone never changes the template.
        /// </summary>
        public TAG Clone()
        {
            return (TAG)this.MemberwiseClone();
        }
        #endregion
    }
}
