/*
 * Decodes one binary tracker frame into a flat record of position, alarm, voltage, temperature and
 * tag fields. Analysis reads a fixed header holding firmware version, IMEI and device clock at
 * bytes 8 to 25. From byte 26 it walks a chain of sections, each led by a two-byte big-endian
 * length, and moves one running index past every section whether or not it reads that section's
 * body. Card and TAG06 sections are copied out together with their headers and passed to the list
 * helpers, which return comma-joined hex strings. Results go on a new instance that is returned,
 * and an exception reaching the outer handler yields null.
 */
using System;


namespace BELROVEL.AVL19.Protocols
{
    /// <summary>
    /// One decoded frame; the properties are plain storage filled by Analysis, and the list helpers
    /// can also be called directly on a section buffer.
    /// </summary>
    public class Generic
    {
        /// <summary>
        /// 心跳信息固件版本
        /// </summary>
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// 终端IMEI号 
        /// </summary>
        public string IMEI { get; set; }
        /// <summary>
        /// 终端RTC时钟时间
        /// </summary>
        public DateTime RTC { get; set; }


        /// <summary>
        /// 搜星颗数
        /// </summary>
        public int SatelliteNumber { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public decimal Lat { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        public decimal Lng { get; set; }
        /// <summary>
        /// 北纬或南纬 (N,S) 
        /// </summary>
        public string NS { get; set; }
        /// <summary>
        /// 东经或西经(E,W)
        /// </summary>
        public string WE { get; set; }
        /// <summary>
        /// GPS时间
        /// </summary>
        public DateTime TrackerTime { get; set; }
        /// <summary>
        /// GPRMC报告的状态(A为有效，V为无效)
        /// </summary>
        public string GPRMCState { get; set; }
        /// <summary>
        /// 速度
        /// </summary>
        public decimal Speed { get; set; }
        /// <summary>
        /// 总里程
        /// </summary>
        public decimal Mileage { get; set; }
        /// <summary>
        /// 方向角(车辆行进的方向==》以正北方向为0度，顺时针方向，单位：度，最大值360)
        /// </summary>
        public decimal Direction { get; set; }
        /// <summary>
        /// 温度
        /// </summary>
        public decimal Temperature { get; set; }


        /// <summary>
        /// 基站定位信息
        /// </summary>
        public string LACCI { get; set; }


        /// <summary>
        /// 报警说明ID
        /// </summary>
        public string Alram { get; set; }


        /// <summary>
        /// 终端信息字
        /// </summary>
        public string TerminalInfo { get; set; }
        /// <summary>
        /// 电话状态
        /// </summary>
        public string VCS { get; set; }
        /// <summary>
        /// 车辆状态(锁车==》断油电)
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 手机信号强弱
        /// </summary>
        public int GSMCSQ { get; set; }
        /// <summary>
        /// GSM状态反馈
        /// </summary>
        public string GSMStatus { get; set; }


        /// <summary>
        /// 服务器供电电压
        /// </summary>
        public decimal VBV { get; set; }
        /// <summary>
        /// 充电电压
        /// </summary>
        public decimal VCV { get; set; }
        /// <summary>
        /// AD口电压
        /// </summary>
        public decimal ADA { get; set; }
        /// <summary>
        /// AD备用电压(专用于人解救)
        /// </summary>
        public decimal ADB { get; set; }


        /// <summary>
        /// RFID
        /// </summary>
        public string RFID { get; set; }
        /// <summary>
        /// UHF
        /// </summary>
        public string UHF { get; set; }
        /// <summary>
        /// M1
        /// </summary>
        public string M1 { get; set; }


        /// <summary>
        /// TAG08
        /// </summary>
        public string TagIDList { get; set; }
        /// <summary>
        /// TAG08上架
        /// </summary>
        public string TagIDList_On { get; set; }
        public int TagIDList_On_TotalCount { get; set; }
        /// <summary>
        /// TAG08下架
        /// </summary>
        public string TagIDList_Out { get; set; }
        public int TagIDList_Out_TotalCount { get; set; }



        /// <summary>
        /// 温度传感器信息
        /// </summary>
        public string TemperatureList { get; set; }


        /// <summary>
        /// 锁信息
        /// </summary>
        public string LockList { get; set; }
        /// <summary>
        /// IBUTTON信息
        /// </summary>
        public string IbuttonList { get; set; }
        /// <summary>
        /// TAG06
        /// </summary>
        public string Tag06List { get; set; }


        /// <summary>
        /// 流水号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 当前包是否为文件最后一个包
        /// </summary>
        public int isEndPack { get; set; }


        /// <summary>
        /// Only the constructor assigns this, so a record from Analysis carries the UTC moment its
        /// instance was created.
        /// </summary>
        public DateTime ServerTime { get; set; }


        /// <summary>
        /// Length and Message are filled last in Analysis: the frame's byte count and the whole
        /// frame as uppercase hex with no separators.
        /// </summary>
        public int Length { get; set; }
        public string Message { get; set; }


        public Generic()
        {
            //先给一默认时间
            this.ServerTime = DateTime.UtcNow;

            // Stays 1 unless an alarm section is present and its terminal info byte says
            // otherwise.
            this.isEndPack = 1;
            
        }

        /// <summary>
        /// Results go on a fresh instance, so the object this is called on is left unchanged; the
        /// caller must check for null.
        /// </summary>
        public Generic Analysis(Byte[] data)
        {
            try
            {
                Generic value = new Generic();

                #region 一.终端心跳信息包
                value.FirmwareVersion = System.Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." + System.Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." + System.Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." + System.Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");
                // Eight bytes make 16 hex digits; dropping the first leaves 15.
                value.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);
                // Date parts are plain binary bytes, not BCD: 0x18 is 24 and becomes "24", read as
                // the year 2024.
                String year = System.Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");
                String month = System.Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");
                String day = System.Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");
                String hour = System.Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");
                String minute = System.Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");
                String second = System.Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");
                // If the parts do not form a valid date, RTC keeps DateTime's default value.
                try { value.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null); }
                catch (Exception) { }
                #endregion


                #region 二.GPS定位数据
                // Index always points at a section's two-byte length header; the body starts at
                // Index + 2.
                Int32 Index = 26;
                // Big-endian length: bytes 00 1A give 26.
                Int32 GPSLength = data[Index] * 256 + data[Index + 1];
                if (GPSLength > 0)
                {
                    value.SatelliteNumber = data[Index + 2];
                    // Coordinates are minutes times 10000; 13200000 / 10000 = 1320 minutes, / 60 =
                    // 22 degrees. The hemisphere sign is applied further down.
                    value.Lat = Convert.ToDecimal(System.Convert.ToDouble(System.Convert.ToInt32(BitConverter.ToString(data, Index + 2 + 1, 4).Replace("-", ""), 16)) / 10000 / 60);
                    value.Lng = Convert.ToDecimal(System.Convert.ToDouble(System.Convert.ToInt32(BitConverter.ToString(data, Index + 2 + 5, 4).Replace("-", ""), 16)) / 10000 / 60);

                    //GPS时间（UTC时间：年，月，日，时，分，秒，各占一个字节）
                    try
                    {
                        // The first part uses Index + 2 + 9 and the rest Index + 11 + n; both
                        // point into the same six bytes, 37 to 42 of the frame.
                        year = System.Convert.ToInt32(BitConverter.ToString(data, Index + 2 + 9, 1), 16).ToString("d2");
                        month = System.Convert.ToInt32(BitConverter.ToString(data, Index + 11 + 1, 1), 16).ToString("d2");
                        day = System.Convert.ToInt32(BitConverter.ToString(data, Index + 11 + 2, 1), 16).ToString("d2");
                        hour = System.Convert.ToInt32(BitConverter.ToString(data, Index + 11 + 3, 1), 16).ToString("d2");
                        minute = System.Convert.ToInt32(BitConverter.ToString(data, Index + 11 + 4, 1), 16).ToString("d2");
                        second = System.Convert.ToInt32(BitConverter.ToString(data, Index + 11 + 5, 1), 16).ToString("d2");
                        value.TrackerTime = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                    }
                    catch (Exception)
                    {
                        // A bad GPS date falls back to the device clock read in the header.
                        value.TrackerTime = value.RTC;
                        
                    }

                    //速度
                    value.Speed = Convert.ToDecimal(System.Convert.ToDouble(System.Convert.ToInt32(BitConverter.ToString(data, Index + 11 + 6, 2).Replace("-", ""), 16)) / 100 * 1.852);
                    // Speed above is hundredths of a knot converted to km/h: 0x03E8 = 1000 gives
                    // 10 knots, 18.52 km/h. The mileage that follows is three bytes divided by
                    // 1000.
                    value.Speed = Math.Round(value.Speed, 2);
                    //总里程
                    value.Mileage = Convert.ToDecimal(System.Convert.ToDouble(System.Convert.ToInt32(BitConverter.ToString(data, Index + 11 + 8, 3).Replace("-", ""), 16)) / 1000);

                    // Two bytes at frame offset 48: the first holds flags plus the direction's
                    // high bit, the second holds the direction's low eight bits.
                    Byte[] courseFlagsBytes = new Byte[2];
                    Array.Copy(data, Index + 11 + 11, courseFlagsBytes, 0, 2);
                    // The padded binary string is most-significant bit first, so character 4 is
                    // bit 3, character 7 is bit 0.
                    String courseFlagsString = Convert.ToString(courseFlagsBytes[0], 2).PadLeft(8, '0');//航向标识

                    // Bit 3 set gives "A", clear gives "V".
                    value.GPRMCState = !Convert.ToBoolean(int.Parse(courseFlagsString.Substring(4, 1))) ? "V" : "A";//指示值
                    // Bit 2 set gives "N", clear gives "S".
                    value.NS = !Convert.ToBoolean(int.Parse(courseFlagsString.Substring(5, 1))) ? "S" : "N";//指示值

                    // Bit 1 set gives "W", clear gives "E".
                    value.WE = !Convert.ToBoolean(int.Parse(courseFlagsString.Substring(6, 1))) ? "E" : "W";
                    // Bit 0 is the ninth direction bit. With flags 0x0D and second byte 0x2C this
                    // gives 256 + 44 = 300 degrees.
                    Int32 NinthBit = Convert.ToInt32(courseFlagsString.Substring(7, 1)) * 256;
                    value.Direction = System.Convert.ToInt32(BitConverter.ToString(courseFlagsBytes, 1, 1), 16) + NinthBit;

                    // Southern and western positions become negative degrees, so Lat and Lng carry
                    // the sign themselves.
                    if (value.NS.ToUpper() == "S") value.Lat = value.Lat * -1;
                    if (value.WE.ToUpper() == "W") value.Lng = value.Lng * -1;
                }
                #endregion


                #region 三.LBS定位数据（定位方式）
                // Skipping the body plus the two header bytes lands on the next section's header;
                // every later section advances the same way.
                Index = Index + GPSLength + 2;
                Int32 LBSLength = data[Index] * 256 + data[Index + 1];
                if (LBSLength > 0)
                {
                    // Only the first four body bytes are kept, as eight hex digits.
                    value.LACCI = BitConverter.ToString(data, Index + 2, 4).Replace("-", "");//包含MCC、MNC、LAC、CL等
                }
                #endregion


                #region 四.报警数据
                Index = Index + LBSLength +2;
                Int32 AlarmLength = data[Index] * 256 + data[Index + 1];
                if (AlarmLength > 0)
                {
                    // BitConverter gives uppercase hex, so the ID is two characters such as "A2";
                    // the card section compares against that exact form.
                    value.Alram = BitConverter.ToString(data, Index + 2, 1).Replace("-", "");//报警说明ID


                   //终端信息
                    // Bit 7 becomes VCS and bit 6 becomes isEndPack. Without an alarm section,
                    // isEndPack keeps its constructor default of 1.
                    String terminalInfoString= Convert.ToString(data[Index + 3], 2).PadLeft(8, '0');

                    value.VCS = terminalInfoString.Substring(0, 1);
                    value.isEndPack =System.Convert.ToInt32(terminalInfoString.Substring(1, 1));
                    value.TerminalInfo = terminalInfoString;

                    // The two status bytes become a binary string without leading zeros, so the
                    // loop below pads it to 16 characters.
                    string Status = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, Index + 4, 2).Replace("-", ""), 16), 2);
                    int StatusDigits = Status.Length;
                    string Zeros = "";
                    for (var i = 0; i < 16 - StatusDigits; i++) { Zeros = Zeros + "0"; }
                    Status = Zeros + Status;
                    // Dropping the first four characters keeps the low 12 bits as a 12-character
                    // string.
                    value.Status = Status.Substring(4);


                    // Raw byte value, 0 to 255.
                    value.GSMCSQ = data[Index + 6];//手机信号强弱：数字越大信号越好
                    value.GSMStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, Index + 7, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');//GSM状态反馈

                    // Each voltage is a two-byte big-endian value in hundredths: 0x04B0 = 1200
                    // gives 12.00.
                    value.VBV = Convert.ToDecimal(System.Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, Index + 8, 2).Replace("-", ""), 16)) / 100);//服务器供电电压：主电源电压
                    value.VCV = Convert.ToDecimal(System.Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, Index + 10, 2).Replace("-", ""), 16)) / 100);
                    value.ADA = Convert.ToDecimal(System.Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, Index + 12, 2).Replace("-", ""), 16)) / 100);
                    value.ADB = Convert.ToDecimal(System.Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, Index + 14, 2).Replace("-", ""), 16)) / 100);//预留

                    try
                    {
                        // Only the low 6 bits of the first byte are used as the high part of the
                        // value. The top two bits are cleared first; bit 6 is the sign.
                        String tempString = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, Index + 16, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');//温度正负数处理
                        // Example: first byte 0x41 is 01000001, so the sign bit is 1 and the low
                        // six bits are 1.
                        int tempSign = System.Convert.ToInt32(tempString.Substring(1, 1));
                        tempString = "00" + tempString.Substring(2);
                        // The high part's hex plus the low byte's fixed two hex digits make one
                        // number: "1" + "2C" is 0x12C = 300, so 3.00, then -3.00 from the sign.
                        // Any failure here sets 0 without ending the parse.
                        value.Temperature = Convert.ToDecimal(System.Convert.ToDouble(Convert.ToInt32(System.Convert.ToString(Convert.ToInt32(tempString, 2), 16) + BitConverter.ToString(data, Index + 17, 1), 16)) / 100);
                        if (tempSign == 1) value.Temperature = value.Temperature * -1;
                    }
                    catch (Exception) { value.Temperature = 0; }


                }
                #endregion


                #region 五.拍照数据

                // The advance runs whatever the length, so each section header must be present in
                // the frame even when its length is zero.
                Index = Index + AlarmLength + 2;
                Int32 PhotoLength = data[Index] * 256 + data[Index + 1];
                if (PhotoLength > 0)
                {

                }
                #endregion


                #region 六.电子封条数据
                // Same step: length plus two moves Index to the next header.
                Index = Index + PhotoLength + 2;
                Int32 SealLength = data[Index] * 256 + data[Index + 1];
                if (SealLength > 0)
                {

                }
                #endregion


                #region 七.电子锁数据
                // Length plus two moves Index to the next header.
                Index = Index + SealLength + 2;
                Int32 LockLength = data[Index] * 256 + data[Index + 1];
                if (LockLength > 0)
                {


                }
                #endregion


                #region 八.温度数据
                // Length plus two moves Index to the next header.
                Index = Index + LockLength + 2;
                Int32 TemperatureLength = data[Index] * 256 + data[Index + 1];
                if (TemperatureLength > 0)
                {
                }
                #endregion


                #region 九.卡号数据   FE 38 00 0F A1 87 00 47 0D 00020001DA0159350B01001A05DE420101007D000100040024 FC E7
                // The card section follows the temperature section.
                Index = Index + TemperatureLength + 2;
                Int32 CardLength = data[Index] * 256 + data[Index + 1];
                if (CardLength > 0)
                {
                    // The copy keeps the two length bytes, so inside cardBytes the body starts at
                    // offset 2; the helpers rely on this.
                    Byte[] cardBytes = new Byte[CardLength + 2];
                    Array.Copy(data, Index, cardBytes, 0, cardBytes.Length);


                    // With alarm ID A2 the body holds an on count, an out count and a digit length
                    // before the tags; any other alarm, or none, uses the count-and-digit-length
                    // layout of GetCardList.
                    if ("A2".Equals(value.Alram))
                    {
                        try
                        {
                            // Both counts are single bytes; tags follow at offset 5 in one run, on
                            // tags first.
                            Int32 upCount = System.Convert.ToInt32(BitConverter.ToString(cardBytes, 2, 1), 16);
                            Int32 outCount = System.Convert.ToInt32(BitConverter.ToString(cardBytes, 3, 1), 16);
                            Int32 totalCount = upCount + outCount;
                            Int32 perByteLength = System.Convert.ToInt32(BitConverter.ToString(cardBytes, 4, 1), 16);
                            // Tags are stored in whole bytes; an odd digit count needs one more
                            // byte, so 11 digits take 6 bytes.
                            Int32 byteLength = perByteLength % 2 > 0 ? perByteLength / 2 + 1 : perByteLength / 2;
                            String allTag = "";
                            String onTag = "";
                            String outTag = "";
                            for (int k = 0; k < totalCount; k++)
                            {
                                // 6 bytes give 12 hex digits; skipping 12 - 11 = 1 leading digit
                                // leaves the 11-digit tag.
                                var tempTag = BitConverter.ToString(cardBytes, 5 + byteLength * k, byteLength).Replace("-", "").Substring(byteLength * 2 - perByteLength);
                                allTag = allTag + tempTag + ",";
                                // The first upCount tags are the on list, every later one the out
                                // list; each tag also goes into the combined list.
                                if (k < upCount)
                                {
                                    onTag = onTag + tempTag + ",";
                                }
                                else if (k >= upCount)
                                {
                                    outTag = outTag + tempTag + ",";
                                }
                            }
                            // The three lists are assigned only after the loop, so a failure
                            // inside it leaves all of them unset.
                            value.TagIDList = allTag.Trim(',');
                            value.TagIDList_On = onTag.Trim(',');
                            value.TagIDList_Out = outTag.Trim(',');
                        }
                        catch (Exception) { }
                    }
                    else
                                    value.TagIDList = GetCardList(cardBytes);//09 3A 00 0E A1 86 00 55 00 0102 00 0E01554400000F01AE063135590701008C000B0032:卡号长度11位

                }
                #endregion


                #region 十.智慧物流行为数据

                // The behavior section follows the card section.
                Index = Index + CardLength + 2;
                Int32 BehaviorLength = data[Index] * 256 + data[Index + 1];
                if (BehaviorLength > 0)
                {
                }
                #endregion


                #region 十一.预留数据
                Index = Index + BehaviorLength + 2;
                Int32 ReservedLength1 = data[Index] * 256 + data[Index + 1];
                if (ReservedLength1 > 0)
                {
                }
                #endregion


                #region 十二.预留数据
                Index = Index + ReservedLength1 + 2;
                Int32 ReservedLength2 = data[Index] * 256 + data[Index + 1];
                if (ReservedLength2 > 0)
                {
                }
                #endregion


                #region 十三.预留数据
                Index = Index + ReservedLength2 + 2;
                Int32 ReservedLength3 = data[Index] * 256 + data[Index + 1];
                if (ReservedLength3 > 0)
                {
                }
                #endregion


                #region 十四.TAG06
                // Three reserved sections sit before TAG06, so their headers must be walked even
                // when empty.
                Index = Index + ReservedLength3 + 2;
                Int32 Tag06Length = data[Index] * 256 + data[Index + 1];
                if (Tag06Length > 0)
                {
                    // As with cards, the copy includes the two length bytes that GetTAG06List
                    // skips over.
                    Byte[] tag06Bytes = new Byte[Tag06Length + 2];
                    Array.Copy(data, Index, tag06Bytes, 0, tag06Bytes.Length);
                    value.Tag06List = GetTAG06List(tag06Bytes);
                }
                #endregion

                // The serial is the two bytes six from the end of the frame, big-endian, as a
                // decimal string; bytes after it are not read here.
                value.Serial = System.Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", ""), 16).ToString();


                value.Length = data.Length;
                // Whole frame as hex, for example bytes FE 38 become "FE38".
                value.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");



                return value;


            }
            catch (Exception)
            {
                // Short frames throw on an out-of-range index and land here, as does any other
                // exception not caught inside a section.
                return null;
            }
        }





        /// <summary>
        /// Parses a temperature sensor section whose buffer starts with its two length bytes: count
        /// at offset 2, bytes per item at offset 3, items from offset 4. Each item becomes
        /// "id_temperature_f|f|v_f|f|v_f|f|v" and items are joined by commas.
        /// </summary>
        public String GetTemperatureList(byte[] temp)
        {
            try
            {
                Int32 Count = System.Convert.ToInt32(BitConverter.ToString(temp, 2, 1), 16);
                Int32 pByte = System.Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);
                String result = "";
                for (int k = 0; k < Count; k++)
                {
                    var Item = BitConverter.ToString(temp, 4 + pByte * k, pByte).Replace("-", "");
                    var itemResult = "";
                    // Items shorter than 12 bytes add an empty entry; Trim removes commas only at
                    // the ends, so empty entries in the middle remain as ",,".
                    if (Item.Length >= 24)
                    {
                        // The first four bytes are the card ID as eight hex digits.
                        itemResult = itemResult + Item.Substring(0, 8) + "_";//卡1_温度值
                        // The next two bytes are hundredths of a degree: "0AF0" = 2800 gives 28.
                        // Numbers are written with double's ToString.
                        itemResult += (System.Convert.ToDouble(System.Convert.ToInt32(Item.Substring(8, 4), 16)) / 100) + "_";

                        // Each of the three following 16-bit words holds two flag bits and a
                        // 14-bit value.
                        var Card1 = System.Convert.ToString(System.Convert.ToInt32(Item.Substring(12, 4), 16), 2).PadLeft(16, '0');
                        itemResult = itemResult + Card1.Substring(0, 1) + "|";//卡1是否掉线
                        itemResult = itemResult + Card1.Substring(1, 1) + "|";//卡1是否离线
                        // Dropping the two flag characters keeps bits 13 to 0; 0x8064 gives flags
                        // "1" and "0", value 100, so 1.
                        itemResult += (System.Convert.ToDouble(System.Convert.ToInt32(Card1.Substring(2, Card1.Length - 2).PadLeft(16, '0'), 2)) / 100) + "_"; //游离值


                        var Card2 = System.Convert.ToString(System.Convert.ToInt32(Item.Substring(16, 4), 16), 2).PadLeft(16, '0');
                        itemResult = itemResult + Card2.Substring(0, 1) + "|";
                        itemResult = itemResult + Card2.Substring(1, 1) + "|";
                        itemResult += (System.Convert.ToDouble(System.Convert.ToInt32(Card2.Substring(2, Card2.Length - 2).PadLeft(16, '0'), 2)) / 100) + "_";

                        var Card3 = System.Convert.ToString(System.Convert.ToInt32(Item.Substring(20, 4), 16), 2).PadLeft(16, '0');
                        itemResult = itemResult + Card3.Substring(0, 1) + "|";
                        itemResult = itemResult + Card3.Substring(1, 1) + "|";
                        itemResult += (System.Convert.ToDouble(System.Convert.ToInt32(Card3.Substring(2, Card3.Length - 2).PadLeft(16, '0'), 2)) / 100);
                    }
                    result = result + itemResult + ",";
                }
                // Any read past the end or bad hex yields an empty string, not a partial list.
                return result.Trim(',');
            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// Reads a TAG06 buffer that starts with its two length bytes: count at offset 2, bytes per
        /// tag at offset 3, tags from offset 4, each as full uppercase hex.
        /// </summary>
        public String GetTAG06List(byte[] temp)
        {
            try
            {
                Int32 Count = System.Convert.ToInt32(BitConverter.ToString(temp, 2, 1), 16);
                Int32 pByte = System.Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);
                String result = "";
                for (int k = 0; k < Count; k++)
                {
                    // Here the size byte counts bytes, not digits, so no leading digit is removed.
                    result = result + BitConverter.ToString(temp, 4 + pByte * k, pByte).Replace("-", "") + ",";
                }
                return result.Trim(',');
            }
            catch (Exception)
            {
                // Empty string on any failure, including a count that runs past the buffer.
                return "";
            }
        }

        /// <summary>
        /// RFID 06：01 2147483647 0000017675390701DE0635311218A450130E01 FF FF FFFF
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public String GetCardList(byte[] temp)
        {
            // Unlike the A2 layout, this has a single count and tags start at offset 4; the size
            // byte is the number of hex digits per card.
            try
            {
                Int32 Count = System.Convert.ToInt32(BitConverter.ToString(temp, 2, 1), 16);
                Int32 pByte = System.Convert.ToInt32(BitConverter.ToString(temp, 3, 1), 16);
                // Digits are packed two per byte, rounded up: 11 digits take 6 bytes.
                Int32 byteLength = pByte % 2 > 0 ? pByte / 2 + 1 : pByte / 2;
                String result = "";
                for (int k = 0; k < Count; k++)
                {
                    // The surplus leading digit of the padded bytes is cut, so each card keeps
                    // exactly pByte digits.
                    result = result + BitConverter.ToString(temp, 4 + byteLength * k, byteLength).Replace("-", "").Substring(byteLength * 2 - pByte) + ",";
                }

                return result.Trim(',');
            }
            catch (Exception)
            {
                return "";
            }
        }

    }


}
