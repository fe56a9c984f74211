/*
 * Decodes one binary tracker packet into a flat record of clock, position, cell, status, sensor
 * and reader fields. Analysis reads a fixed header at bytes 8 to 25, then walks a chain of blocks,
 * each led by a two-byte big-endian length that counts the bytes after it, so each block's offset
 * is the previous offset plus its length plus two. The optional reader and tag blocks are copied,
 * header included, into small arrays and handed to GetCardList or GetTemperatureList, which turn
 * them into comma-separated strings. Any exception not caught by an inner guard or by those two
 * helpers makes Analysis return null instead of a partial record.
 */
using System;

namespace BELROVEL.AVL11.Protocols
{
    public class Generic
    {
        /// <summary>
        /// 固件版本
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// 设备发送数据包的时间
        /// </summary>
        public DateTime RTC { get; set; }

        /// <summary>
        /// 可视卫星数
        /// </summary>
        public int SatelliteNumber { get; set; }

        /// <summary>
        /// 纬度，单位：°
        /// </summary>
        public decimal Lat { get; set; }

        /// <summary>
        /// 经度，单位：°
        /// </summary>
        public decimal Lng { get; set; }

        /// <summary>
        /// 南北纬
        /// </summary>
        public string NS { get; set; }

        /// <summary>
        /// 东西经
        /// </summary>
        public string WE { get; set; }

        /// <summary>
        /// GPS数据时间
        /// </summary>
        public DateTime TrackerTime { get; set; }

        /// <summary>
        /// A=有效定位，V=无效定位
        /// </summary>
        public string GPRMCState { get; set; }

        /// <summary>
        /// 速度
        /// </summary>
        public decimal Speed { get; set; }

        /// <summary>
        /// 里程数
        /// </summary>
        public decimal Mileage { get; set; }

        /// <summary>
        /// 航向
        /// </summary>
        public decimal Direction { get; set; }

        /// <summary>
        /// 温度
        /// </summary>
        public decimal Temperature { get; set; }

        /// <summary>
        /// LAC和CI
        /// </summary>
        public string LACCI { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string Alram { get; set; }

        /// <summary>
        /// 终端信息
        /// </summary>
        public string TerminalInfo { get; set; }

        /// <summary>
        /// 1=ACC高，0=ACC低
        /// </summary>
        public string VCS { get; set; }

        /// <summary>
        /// D0可燃油 / D1断油电 
        /// D2布防 / D3设防 
        /// D4开锁/D5闭锁 
        /// D6震动 / D7脉动状态输出
        /// D8外部电源 / D9挂车 
        /// D10左转/D11右转  
        /// D12断油电/D13空闲状态
        /// </summary>
        public string Status { get; set; }


        /// <summary>
        /// GSM信号强度
        /// </summary>
        public int GSMCSQ { get; set; }

        /// <summary>
        /// GSM状态字节
        /// D0：伪基站报警； D1:GSM信号弱 D2:和基站失去联系； ，D3:注册被网络拒绝
        /// </summary>
        public string GSMStatus { get; set; }


        /// <summary>
        /// 电池电压
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// 外部电池电压
        /// </summary>
        public decimal VCV { get; set; }

        /// <summary>
        /// 油量ADA
        /// </summary>
        public decimal ADA { get; set; }

        /// <summary>
        /// 油量ADB
        /// </summary>
        public decimal ADB { get; set; }

        /// <summary>
        /// 读取RFID-ISO14443A信息
        /// </summary>
        public string RFID { get; set; }


        /// <summary>
        /// 读取UHF EPC信息
        /// </summary>
        public string UHF { get; set; }

        /// <summary>
        /// 读取M1 UID信息
        /// </summary>
        public string M1 { get; set; }

        /// <summary>
        /// 温感标签
        /// </summary>
        public string TagIDList { get; set; }

        /// <summary>
        /// 温度
        /// </summary>
        public string TemperatureList { get; set; }

        /// <summary>
        /// 包序号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 最后一个包
        /// </summary>
        public int isEndPack { get; set; }

        /// <summary>
        /// 服务器时间
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// 数据包长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 数据包信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// ServerTime stamps the moment the record is created, in UTC; isEndPack starts at 1 and
        /// stays 1 when the packet has no status block.
        /// </summary>
        public Generic()
        {
            ServerTime = DateTime.UtcNow;
            isEndPack = 1;
        }

        /// <summary>
        /// Fills a new Generic rather than this instance, so the caller's object is left unchanged
        /// and only the returned one carries decoded values. Multi-byte numbers are read by turning
        /// the bytes into a hex string and parsing it, which amounts to big-endian order.
        /// </summary>
        public Generic Analysis(byte[] data)
        {
            Generic CData;

            try
            {
                CData = new Generic();
                //FirmwareVersion
                CData.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." + Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");

                //IMEI
                CData.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);

                //RTC
                string Year, Month, Day, Hour, Minute, Second;
                // Each clock byte is taken as a plain binary value, not BCD, so 0x18 becomes "24".
                // A byte over 99 gives three digits, the exact parse then fails and the outer
                // catch returns null.
                Year = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                Month = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                Day = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                Hour = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                Minute = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                Second = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");
                // The "20" prefix limits the year to 2000 through 2099; an impossible date such as
                // month 13 also fails the parse and so the whole packet.
                CData.RTC = DateTime.ParseExact("20" + Year + Month + Day + Hour + Minute + Second, "yyyyMMddHHmmss", null);

                //GPRS Length
                int index = 26;
                // A zero GPRS length skips every position field, leaving Lat, Lng, Speed and the
                // rest at their defaults, NS and WE null and TrackerTime at DateTime.MinValue.
                int GPRSLength = data[index] * 256 + data[(index + 1)];
                if (GPRSLength > 0)
                {
                    //GPRS
                    CData.SatelliteNumber = data[index + 2];
                    // Coordinates are stored as minutes times 10000, so dividing by 10000 and then
                    // 60 gives degrees: 0x00CDFE60 = 13,500,000 gives 22.5. The sign is applied
                    // later from the course flags.
                    CData.Lat = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 3, 4).Replace("-", ""), 16)) / 10000 / 60);
                    CData.Lng = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 7, 4).Replace("-", ""), 16)) / 10000 / 60);
                    // GPS time uses the same six-byte layout as the RTC at block offsets 11 to 16;
                    // if it does not parse, the record takes the RTC value instead of failing.
                    try
                    {
                        //TrackerTime
                        Year = Convert.ToInt32(BitConverter.ToString(data, index + 11, 1), 16).ToString("d2");
                        Month = Convert.ToInt32(BitConverter.ToString(data, index + 12, 1), 16).ToString("d2");
                        Day = Convert.ToInt32(BitConverter.ToString(data, index + 13, 1), 16).ToString("d2");
                        Hour = Convert.ToInt32(BitConverter.ToString(data, index + 14, 1), 16).ToString("d2");
                        Minute = Convert.ToInt32(BitConverter.ToString(data, index + 15, 1), 16).ToString("d2");
                        Second = Convert.ToInt32(BitConverter.ToString(data, index + 16, 1), 16).ToString("d2");
                        CData.TrackerTime = DateTime.ParseExact("20" + Year + Month + Day + Hour + Minute + Second, "yyyyMMddHHmmss", null);
                    }
                    catch (Exception)
                    {
                        //没有获取，则写入RTC
                        CData.TrackerTime = CData.RTC;
                    }

                    //Speed，单位： 公里/小时
                    CData.Speed = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 17, 2).Replace("-", ""), 16)) / 100 * 1.852);
                    // Speed arrives in hundredths of a knot and is multiplied by 1.852 for km/h,
                    // so 0x03E8 = 1000 gives 18.52; rounding keeps two decimals. Mileage, next, is
                    // three bytes divided by 1000.
                    CData.Speed = Math.Round(CData.Speed, 2);
                    //Mileage
                    CData.Mileage = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 19, 3).Replace("-", ""), 16)) / 1000);

                    //-----------------------
                    byte[] courseFlagsBytes = new byte[2];
                    // The two course bytes hold four flags in the low nibble of the first byte and
                    // the low eight bits of the heading in the second.
                    Array.Copy(data, index + 22, courseFlagsBytes, 0, 2);
                    // Padding to eight characters puts bit 7 at index 0, so index 4 is bit 3 (1 =
                    // fix valid), 5 is bit 2 (1 = north), 6 is bit 1 (1 = west) and 7 is bit 0,
                    // the heading's ninth bit.
                    string courseFlagsString = Convert.ToString(courseFlagsBytes[0], 2).PadLeft(8, '0');
                    CData.GPRMCState = Convert.ToBoolean(int.Parse(courseFlagsString.Substring(4, 1))) ? "A" : "V";
                    CData.NS = Convert.ToBoolean(int.Parse(courseFlagsString.Substring(5, 1))) ? "N" : "S";
                    CData.WE = Convert.ToBoolean(int.Parse(courseFlagsString.Substring(6, 1))) ? "W" : "E";
                    int ninthBit = Convert.ToInt32(courseFlagsString.Substring(7, 1)) * 256;
                    // Example: bit 0 set and a second byte of 0x2C (44) give 256 + 44 = 300
                    // degrees.
                    CData.Direction = Convert.ToInt32(BitConverter.ToString(courseFlagsBytes, 1, 1), 16) + ninthBit;

                    // Signs go on only after both flags are read: south makes latitude negative
                    // and anything but east makes longitude negative.
                    if (CData.NS.ToUpper() == "S") { CData.Lat = CData.Lat * -1; }
                    if (CData.WE.ToUpper() != "E") { CData.Lng = CData.Lng * -1; }
                    //-----------------------
                }

                // The cell block follows the GPRS block even when that one is empty, because the
                // offset always adds the two length bytes.
                int LACCIIndex = index + GPRSLength + 2;
                int LACCILength = data[LACCIIndex] * 256 + data[(LACCIIndex + 1)];
                // Only the first four bytes after the length, LAC and CI, are kept as eight hex
                // digits; any further bytes are passed over by the length.
                if (LACCILength > 0)
                {
                    ////LACCI[Length(2 Bytes) | LAC(2 Bytes) | CI(2 Bytes) | NULL(0~256Bytes)]
                    ////LAC和CI
                    CData.LACCI = BitConverter.ToString(data, LACCIIndex + 2, 4).Replace("-", "");
                }

                //Status
                int StatusIndex = LACCIIndex + LACCILength + 2;
                // Fields inside the status block are read at fixed offsets 2 to 17 past its length
                // field; the length itself is used only to find the next block.
                int StatusLength = data[StatusIndex] * 256 + data[(StatusIndex + 1)];
                if (StatusLength > 0)
                {
                    //Alram
                    CData.Alram = BitConverter.ToString(data, StatusIndex + 2, 1).Replace("-", "");
                    //VCS & Terminal & isEndPack
                    // Character 0 is bit 7 (ACC) and character 1 is bit 6 (last packet).
                    // TerminalInfo keeps all 8 bits.
                    string VCSFlag = Convert.ToString(data[StatusIndex + 3], 2).PadLeft(8, '0');
                    CData.VCS = VCSFlag.Substring(0, 1);
                    CData.isEndPack = Convert.ToInt32(VCSFlag.Substring(1, 1));
                    CData.TerminalInfo = VCSFlag;

                    //Status
                    CData.Status = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, StatusIndex + 4, 2).Replace("-", ""), 16), 2);
                    // Status is rebuilt to 16 binary digits and the top four are dropped, leaving
                    // 12 characters for bits 11 down to 0, so the last character is D0. Example:
                    // 0x0005 gives "000000000101".
                    int StatusDigits = CData.Status.Length;
                    string Zeros = "";
                    for (int i = 0; i < 16 - StatusDigits; i++)
                    {
                        Zeros += "0";
                    }
                    // After this, GSMStatus is one byte as eight binary digits with D0 last, and
                    // the two voltages and two fuel inputs are two-byte values in hundredths, so
                    // 0x04B0 = 1200 reads 12.00.
                    CData.Status = (Zeros + CData.Status).Substring(4);
                    //GSMSCQ
                    CData.GSMCSQ = data[StatusIndex + 6];
                    //GSMStatus
                    CData.GSMStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, StatusIndex + 7, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                    //VBV
                    CData.VBV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, StatusIndex + 8, 2).Replace("-", ""), 16)) / 100);
                    //VCV
                    CData.VCV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, StatusIndex + 10, 2).Replace("-", ""), 16)) / 100);
                    //ADA
                    CData.ADA = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, StatusIndex + 12, 2).Replace("-", ""), 16)) / 100);
                    //ADB
                    CData.ADB = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, StatusIndex + 14, 2).Replace("-", ""), 16)) / 100);

                    // Example: bytes 0x41 0x2C give sign bit 1 and low six bits 1, written as hex
                    // "1" and joined with "2C" into 0x12C = 300, so -3.00. The join works because
                    // the high part is written without padding and the low byte always gives two
                    // digits. Any exception here sets Temperature to 0 instead of failing the
                    // packet.
                    try
                    {
                        //Temperature
                        string tmpPack = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, StatusIndex + 16, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                        // The top two bits of the first byte are flags, bit 6 being the sign. Only
                        // the low 6 bits are joined with the next byte as hex digits.
                        int tmpSign = Convert.ToInt32(tmpPack.Substring(1, 1));
                        //补位
                        tmpPack = "00" + tmpPack.Substring(2, 6);
                        //拼接
                        CData.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(Convert.ToString(Convert.ToInt32(tmpPack, 2), 16) + BitConverter.ToString(data, StatusIndex + 17, 1), 16)) / 100);
                        if (tmpSign == 1) { CData.Temperature = CData.Temperature * -1; }
                    }
                    catch (Exception)
                    {
                        CData.Temperature = 0;
                    }
                }

                //可选部分
                int RFIDIndex = StatusIndex + StatusLength + 2;
                // Optional blocks follow in a fixed order: RFID, UHF, M1, tag IDs, temperature
                // records. Each needs at least its two length bytes, even when zero, for the next
                // offset to be found; reading past the array end drops the whole packet.
                int RFIDLength = data[RFIDIndex] * 256 + data[(RFIDIndex + 1)];
                if (RFIDLength > 0)
                {
                    // The copy keeps the two length bytes, so the helpers find the record count at
                    // index 2 and the record size at index 3.
                    byte[] RFID = new byte[RFIDLength + 2];
                    Array.Copy(data, RFIDIndex, RFID, 0, RFID.Length);
                    CData.RFID = GetCardList(RFID);
                }
                int UHFIndex = RFIDIndex + RFIDLength + 2;
                int UHFLength = data[UHFIndex] * 256 + data[(UHFIndex + 1)];
                if (UHFLength > 0)
                {
                    byte[] UHF = new byte[UHFLength + 2];
                    Array.Copy(data, UHFIndex, UHF, 0, UHF.Length);
                    CData.UHF = GetCardList(UHF);
                }
                int M1Index = UHFIndex + UHFLength + 2;
                int M1Length = data[M1Index] * 256 + data[(M1Index + 1)];
                if (M1Length > 0)
                {
                    byte[] M1 = new byte[M1Length + 2];
                    Array.Copy(data, M1Index, M1, 0, M1.Length);
                    CData.M1 = GetCardList(M1);
                }
                int TagIDIndex = M1Index + M1Length + 2;
                int TagIDLength = data[TagIDIndex] * 256 + data[(TagIDIndex + 1)];
                if (TagIDLength > 0)
                {
                    byte[] TempTagID = new byte[TagIDLength + 2];
                    Array.Copy(data, TagIDIndex, TempTagID, 0, TempTagID.Length);
                    CData.TagIDList = GetCardList(TempTagID);
                }
                int TemperatureIndex = TagIDIndex + TagIDLength + 2;
                int TemperatureLength = data[TemperatureIndex] * 256 + data[(TemperatureIndex + 1)];
                if (TemperatureLength > 0)
                {
                    byte[] Temperature = new byte[TemperatureLength + 2];
                    Array.Copy(data, TemperatureIndex, Temperature, 0, Temperature.Length);
                    CData.TemperatureList = GetTemperatureList(Temperature);
                }
                //Serial
                CData.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();
                //Length
                CData.Length = data.Length;
                // Message is the whole packet as uppercase hex without separators. The serial
                // above is read at a fixed distance from the end, the two bytes starting six from
                // the last, and not through the block chain.
                CData.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
            }
            catch (Exception)
            {
                // Any uncaught exception in the steps above, from a short array to an unparseable
                // RTC, drops the whole record.
                return null;
            }

            return CData;
        }

        /// <summary>
        /// 获取温度信息
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public string GetTemperatureList(byte[] temp)
        {
            string Returns;
            try
            {
                // Byte 2 holds the record count and byte 3 each record's size in bytes; records
                // start at byte 4 and lie end to end.
                int Count = Convert.ToInt32(BitConverter.ToString(temp, 2, 1), 16);
                int Size = Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);


                string Records = "";

                for (int i = 0; i < Count; i++)
                {
                    string temperature = BitConverter.ToString(temp, 4 + Size * i, Size).Replace("-", "");
                    string result = "";
                    // Records under 12 bytes add an empty entry; Trim removes only commas at the
                    // ends, so an empty entry in the middle leaves ",," in the output.
                    if (temperature.Length >= 24)
                    {
                        // Output per record is "ID_v_f|f|v_f|f|v_f|f|v": 8 hex digits of ID, a
                        // two-byte value in hundredths, then three words, each split into two flag
                        // bits and a 14-bit value in hundredths.
                        result += temperature.Substring(0, 8) + "_";
                        result += Convert.ToDouble(Convert.ToInt32(temperature.Substring(8, 4), 16)) / 100 + "_";

                        string _tmpString;

                        // Example: word 0xC0C8 is 1100000011001000, giving flags "1|1|" and low 14
                        // bits of 200, so 2.
                        _tmpString = Convert.ToString(Convert.ToInt32(temperature.Substring(12, 4), 16), 2).PadLeft(16, '0');
                        result += _tmpString.Substring(0, 1) + "|";
                        result += _tmpString.Substring(1, 1) + "|";
                        result += Convert.ToDouble(Convert.ToInt32(_tmpString.Substring(2, _tmpString.Length - 2).PadLeft(16, '0'), 2)) / 100 + "_";



                        _tmpString = Convert.ToString(Convert.ToInt32(temperature.Substring(16, 4), 16), 2).PadLeft(16, '0');
                        result += _tmpString.Substring(0, 1) + "|";
                        result += _tmpString.Substring(1, 1) + "|";
                        result += Convert.ToDouble(Convert.ToInt32(_tmpString.Substring(2, _tmpString.Length - 2).PadLeft(16, '0'), 2)) / 100 + "_";


                        _tmpString = Convert.ToString(Convert.ToInt32(temperature.Substring(20, 4), 16), 2).PadLeft(16, '0');
                        result += _tmpString.Substring(0, 1) + "|";
                        result += _tmpString.Substring(1, 1) + "|";
                        result += Convert.ToDouble(Convert.ToInt32(_tmpString.Substring(2, _tmpString.Length - 2).PadLeft(16, '0'), 2)) / 100 + "";

                    }
                    Records += result + ",";
                }
                Returns = Records.Trim(',');
            }
            catch (Exception)
            {
                // Any failure, such as a count or size that runs past the array, returns an empty
                // string and drops records already decoded.
                Returns = "";
            }
            return Returns;
        }

        /// <summary>
        /// Turns a length-prefixed block of fixed-size records into comma-separated hex strings,
        /// each cut to the digit count given at byte 3; byte 2 gives the record count.
        /// </summary>
        public string GetCardList(byte[] temp)
        {
            string Returns;
            try
            {
                int Count = Convert.ToInt32(BitConverter.ToString(temp, 2, 1), 16);
                int Digits = Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);
                //获取每段的数据
                int eLen = Digits % 2 > 0 ? Digits / 2 + 1 : Digits / 2;


                string Records = "";
                for (int i = 0; i < Count; i++)
                {
                    // Leading nibbles are removed to give exactly Digits digits. For example, 3
                    // bytes give 6 digits, and dropping 1 leaves 5.
                    Records += BitConverter.ToString(temp, 4 + eLen * i, eLen).Replace("-", "").Substring(eLen * 2 - Digits) + ",";
                }
                Returns = Records.Trim(',');
            }
            catch (Exception)
            {
                // Any failure returns an empty string, dropping records already read.
                Returns = "";
            }
            return Returns;
        }
    }
}
