/*
 * Turns one binary device report into a Generic record. The constructor fills placeholder
 * defaults: -1000 for the sensor values, "AA" for the alarm, 1970-01-01 for RTC, and 460/1 for
 * MCC/MNC. Analysis builds a fresh instance and reads fixed offsets for hardware type, firmware,
 * IMEI and RTC. It then reads two sections, each with a big-endian 16-bit length, and that length
 * moves every later offset. Analysis never reads or changes the instance it is called on, and any
 * exception makes it return null.
 */
using System;

namespace BELROVEL.TT11.Protocols
{
    public class Generic
    {
        /// <summary>
        /// 硬體版本號
        /// </summary>
        public string HardwareType { get; set; }
        /// <summary>
        /// 韌體版本號
        /// </summary>
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// 協定原始資料
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// UTC時間
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// 設備IMEI號碼，示例：12345678
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// 終端上送是RTC時間 :2015-01-14 10:55:18
        /// </summary>
        public DateTime RTC { get; set; }

        /// <summary>
        /// 基站資訊 示例：00F64D7F161F
        /// </summary>
        public string LACCI { get; set; }

        /// <summary>
        /// 基站所在國家MCC
        /// </summary>
        public int MCC { get; set; }
        /// <summary>
        /// 基站所在運營商MNC
        /// </summary>
        public int MNC { get; set; }

        /// <summary>
        /// 設備報警Alaram,報警代碼,可包含簡訊消息等。
        /// </summary>
        public string Alram { get; set; }

        /// <summary>
        /// Raw signal byte taken from the alarm section; stays 0 when that section is empty.
        /// </summary>
        public int GSMCSQ { get; set; }
        /// <summary>
        /// Status byte as an 8-character binary string, e.g. 0x05 gives "00000101".
        /// </summary>
        public string GSMStatus { get; set; }
        /// <summary>
        /// Supply reading: the big-endian word divided by 100; -1000 means it was not read.
        /// </summary>
        public decimal VBV { get; set; }
        public decimal Temperature { get; set; }
        public decimal Humidity { get; set; }

        /// <summary>
        /// 上傳信息流水號
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public Generic()
        {
            // Analysis sets this again on its own new instance, so parsed records carry the parse
            // time.
            this.ServerTime = DateTime.UtcNow;

            this.Message = string.Empty;
            this.Alram = "AA";
            this.RTC = Convert.ToDateTime("1970/01/01");
            this.LACCI = string.Empty;
            this.MCC = 460;
            this.MNC = 1;
            this.GSMCSQ = 0;
            this.GSMStatus = string.Empty;
            this.VBV = -1000M;
            this.Temperature = -1000M;
            this.Humidity = -1000M;
        }

        /// <summary>
        /// Reads data at fixed and length-shifted positions without checking bounds. A short array
        /// or an invalid date throws, the outer catch takes it, and the caller gets null.
        /// </summary>
        public Generic Analysis(byte[] data)
        {
            try
            {
                var result = new Generic();
                result.ServerTime = DateTime.UtcNow;

                // 轉化存資料庫中的記錄
                result.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", string.Empty);

                // 設備IMEI號碼
                result.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", string.Empty).Substring(1);

                // 解析硬件類型
                result.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", string.Empty);

                // V1.36.37
                result.FirmwareVersion = (Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16)).ToString("d2") + "."
                                       + (Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16)).ToString("d2") + "."
                                       + (Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16)).ToString("d2") + "."
                                       + (Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16)).ToString("d2");

                // 解析日期
                var year = (Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16)).ToString("d2");
                // Each byte is shown as a two-digit decimal number, so 0x0F 0x01 0x0E 0x0A 0x37
                // 0x12 become 2015-01-14 10:55:18.
                var month = (Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16)).ToString("d2");
                var day = (Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16)).ToString("d2");
                var hour = (Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16)).ToString("d2");
                var min = (Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16)).ToString("d2");
                var sec = (Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16)).ToString("d2");

                // A year byte above 99 gives three digits, and ParseExact then fails, so the whole
                // result is null.
                result.RTC = DateTime.ParseExact("20" + year + month + day + hour + min + sec, "yyyyMMddHHmmss", null);

                var startIndex = 26;
                // Big-endian length of the location section held in bytes 26-27.
                var locationLen = data[startIndex] * 256 + data[startIndex + 1];

                if (locationLen > 0)
                {
                    result.LACCI = BitConverter.ToString(data, startIndex + 2, 4).Replace("-", string.Empty);

                    if (locationLen > 4)
                    {
                        // The hex text is parsed as decimal, so 0x04 0x60 gives "0460" and then
                        // 460. A byte with a hex letter throws and null is returned.
                        result.MCC = Convert.ToInt32(BitConverter.ToString(data, startIndex + 6, 2).Replace("-", string.Empty));
                        result.MNC = Convert.ToInt32(BitConverter.ToString(data, startIndex + 8, 2).Replace("-", string.Empty));
                    }
                }

                // The alarm section starts after the location content and its 2-byte length, so
                // with locationLen 0 it starts at 28.
                var alarmIndex = startIndex + locationLen + 2;
                var alarmLen = data[alarmIndex] * 256 + data[alarmIndex + 1];

                if (alarmLen > 0)
                {
                    // Only the first content byte is kept; the byte at alarmIndex+3 is not read.
                    result.Alram = BitConverter.ToString(data, alarmIndex + 2, 1).Replace("-", string.Empty);
                    // GSM環境參數
                    result.GSMCSQ = data[alarmIndex + 4];

                    result.GSMStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, alarmIndex + 5, 1).Replace("-", string.Empty), 16), 2).PadLeft(8, '0');

                    //電壓
                    result.VBV = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, alarmIndex + 6, 2).Replace("-", string.Empty), 16)) / 100);

                    result.Temperature = -1000M;

                    // Any exception here only leaves Temperature at -1000, and parsing goes on.
                    try
                    {
                        // The top bit must be 0 or Temperature stays -1000. The next bit is the
                        // sign, and the low 6 bits become the high byte. For example, 0x48 0x9C
                        // gives "8"+"9C" = 0x89C = 2204, so the value is -22.04.
                        var tmpTemp = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, alarmIndex + 8, 1).Replace("-", string.Empty), 16), 2).PadLeft(8, '0');

                        if (Convert.ToInt32(tmpTemp.Substring(0, 1)) == 0)
                        {
                            var isNegative = Convert.ToInt32(tmpTemp.Substring(1, 1));

                            tmpTemp = "00" + tmpTemp.Substring(2);

                            // 溫度
                            result.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(Convert.ToString(Convert.ToInt32(tmpTemp, 2), 16) + BitConverter.ToString(data, alarmIndex + 9, 1), 16)) / 100);

                            //是否為負
                            if (isNegative == 1)
                            {
                                result.Temperature = result.Temperature * -1;
                            }
                        }
                    }
                    catch (Exception)
                    {}
                    result.Humidity = -1000M;
                    if (result.HardwareType == "0402")
                    {
                        // Raw byte divided by 100, e.g. 55 gives 0.55. Any raw value above 100 is
                        // out of range and becomes -1000.
                        result.Humidity = Convert.ToDecimal(data[alarmIndex + 10] / 100.00);
                        //是否在範圍
                        if (result.Humidity < 0 || result.Humidity > 1)
                        {
                            // 濕度
                            result.Humidity = -1000M;
                        }
                    }
                }

                // 解析上傳信息流水號
                result.Serial = Convert.ToInt32(BitConverter.ToString(data, data.Length - 6, 2).Replace("-", string.Empty), 16).ToString();

                // Serial has just been read as a big-endian word from the two bytes starting six
                // from the end.
                return result;
            }
            catch (Exception)
            { }

            return null;
        }
    }
}
