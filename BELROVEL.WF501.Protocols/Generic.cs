namespace BELROVEL.WF501.Protocols
{
    using System;

    /// <summary>
    /// 0 : 沒事件
    /// 73 : 終端重啟資料
    /// 74 : 原衛星座標
    /// 75 : 衛星座標未更新
    /// 90 : 光報
    /// 92 : 溫溼度光感應器通報
    /// 95 : 基地台位置
    /// 96 : WiFi 熱點資訊
    /// AA : 一般定位回報
    /// DD : 低耗電回報
    /// EA : 異常設定命令回報
    /// FE : 暫存資料
    /// </summary>
    public class Generic
    {
        /// <summary>
        /// IMEI
        /// </summary>
        public string IMEI
        {
            get;
            set;
        }

        /// <summary>
        /// 裝置機種: 38:WT01
        /// </summary>
        public string HardwareType
        {
            get;
            set;
        }

        /// <summary>
        /// 韌體版本
        /// </summary>
        public string FirmwareVersion
        {
            get;
            set;
        }

        /// <summary>
        /// 定位時間
        /// </summary>
        public DateTime RTC
        {
            get;
            set;
        }

        /// <summary>
        /// 定位事件類型 
        ///[GENERIC] 0 : 沒事件 現在定位
        ///[低耗電] DD : 低耗電回報 現在定位
        ///[異常回報] EA : 異常設定命令回報 現在定位
        ///AA : 一般定位回報 現在定位
        ///92 : 溫溼度光感應器通報
        ///[重啟回應資料] 73 : 終端重啟資料
        ///FE : 暫存資料
        ///[基地台定位] 95: 基地台位置
        ///96: WiFi 熱點資訊
        ///[衛星底圖】 74: 原衛星座標
        ///75 : 衛星座標未更新 終端機向平台索取最後一筆實際 GPS 座標
        /// </summary>
        public string Alram
        {
            get;
            set;
        }
        /// <summary>
        /// 事件位元資訊
        /// 第0 位元：0 市電正常/1 市電斷電
        /// 第1 位元：0 震動恢復/1 震動
        /// 第2 位元：0 پK碼結果/1 正確
        /// 第3 位元：0 未偵測到干擾/1 偵測到干擾
        /// 第4 位元：0 未插天線/1 有插天線
        /// 第5 位元：0 未穿越地錨/1 穿越地錨
        /// 第6 位元：00 保留
        /// </summary>
        public string TerminalInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 附著基地台的訊號強度
        /// </summary>
        public int RSSI
        {
            get;
            set;
        }

        /// <summary>
        /// WiFi 訊號顯示 8.3 代表 8 格中的 3 格
        /// 備註： 0 前 4 個bits 表示有幾個熱點 : 0x00(unknow wifi AP value) & 0x01~ 0x08 (wifi AP value 1 ~ 8)
        /// 後 4個bits: 0x00(unknow wifi AP value) & 0x01~ 0x08 (wifi RSSI level)
        /// </summary>
        public string WiFiStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 時時電池電壓 : ex. 3.9v
        /// </summary>
        public double VBV
        {
            get;
            set;
        }
        /// <summary>
        /// 溫度 : ex. 10.5
        /// </summary>
        public double Temperature
        {
            get;
            set;
        }
        /// <summary>
        /// 溼度 : ex. 5.5
        /// </summary>
        public double Humidity
        {
            get;
            set;
        }

        /// <summary>
        /// 伺服器時間
        /// </summary>
        public DateTime ServerTime
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// 指令回應序號
        /// </summary>
        public string Serial
        {
            get;
            set;
        }

        public Generic()
        {
            this.ServerTime = System.DateTime.UtcNow;
            this.Message = "";
            this.Alram = "AA";
            // Parsed with the current culture; RTC keeps this value whenever the device clock
            // bytes fail to parse.
            this.RTC = Convert.ToDateTime("1970/01/01");
            this.VBV = -1000;
            this.Temperature = -1000;
            this.Humidity = -1000;
        }

        /// <summary>
        /// Returns a new instance; a frame too short for any offset read makes the whole call
        /// return null.
        /// </summary>
        public Generic Analysis(byte[] data)
        {
            try
            {
                Generic result = new Generic();

                result.ServerTime = System.DateTime.UtcNow;

                result.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");

                // Eight bytes give 16 hex digits and the first is dropped, leaving 15.
                result.IMEI = BitConverter.ToString(data, 12, 8).Replace("-", "").Substring(1);

                result.HardwareType = BitConverter.ToString(data, 6, 2).Replace("-", "");

                result.FirmwareVersion = Convert.ToInt32(BitConverter.ToString(data, 8, 1), 16).ToString("d2") + "." +
                                       Convert.ToInt32(BitConverter.ToString(data, 9, 1), 16).ToString("d2") + "." +
                                       Convert.ToInt32(BitConverter.ToString(data, 10, 1), 16).ToString("d2") + "." +
                                       Convert.ToInt32(BitConverter.ToString(data, 11, 1), 16).ToString("d2");

                // Clock bytes are binary values printed as two-digit decimals after a "20" prefix,
                // so 0x18 0x05 gives 2024, May.
                string yearStr = Convert.ToInt32(BitConverter.ToString(data, 20, 1), 16).ToString("d2");

                string monthStr = Convert.ToInt32(BitConverter.ToString(data, 21, 1), 16).ToString("d2");

                string dayStr = Convert.ToInt32(BitConverter.ToString(data, 22, 1), 16).ToString("d2");

                string hourStr = Convert.ToInt32(BitConverter.ToString(data, 23, 1), 16).ToString("d2");

                string minStr = Convert.ToInt32(BitConverter.ToString(data, 24, 1), 16).ToString("d2");

                string secStr = Convert.ToInt32(BitConverter.ToString(data, 25, 1), 16).ToString("d2");

                try
                {
                    result.RTC = DateTime.ParseExact("20" + yearStr + monthStr + dayStr + hourStr + minStr + secStr, "yyyyMMddHHmmss", null);
                }
                catch (System.Exception)
                {

                }

                int index = 26;

                // Bytes 26..27 form a big-endian length; when it is zero the status block is
                // skipped and only Serial is filled, leaving the constructor defaults.
                if (data[index] * 256 + data[index + 1] > 0)
                {
                    result.Alram = BitConverter.ToString(data, index + 2, 1).Replace("-", "");

                    //8bit  TerminalInfo  0 
                    // Stored as an eight-character bit string with the most significant bit first,
                    // so bit 0 of the summary is the last character.
                    result.TerminalInfo = Convert.ToString(data[index + 3], 2).PadLeft(8, '0');

                    //8bit  RSSI  1
                    result.RSSI = data[index + 4];

                    //8bit  WiFiStatus 2
                    result.WiFiStatus = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, index + 5, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');

                    //8bit  BatteryStatus  3
                    result.VBV = Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 6, 2).Replace("-", ""), 16)) / 100;

                    //8 bit Temperature Sign Bit 1bit + integer 3bit) 4
                    result.Temperature = -1000;
                    
                    // Top bit 1 means no reading and leaves -1000; bit 6 is the sign; the
                    // remaining six bits plus byte 35 form tenths of a degree, e.g. 0x40 0x69
                    // gives -10.5.
                    try
                    {
                        string temperatureBits = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, index + 8, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
                        if (Convert.ToInt32(temperatureBits.Substring(0, 1)) == 0)
                        {
                            int sign = Convert.ToInt32(temperatureBits.Substring(1, 1));

                            // Clearing the two flag bits leaves the high part of the value, which
                            // is converted to hex and joined with the next byte's hex digits.
                            temperatureBits = "00" + temperatureBits.Substring(2);
                            result.Temperature = Convert.ToDouble(Convert.ToInt32(Convert.ToString(Convert.ToInt32(temperatureBits, 2), 16) + BitConverter.ToString(data, index + 9, 1), 16)) / 10;
                            if (sign == 1)
                            {
                                result.Temperature = result.Temperature * -1;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    result.Humidity = -1000;
                    // Top bit of byte 36 set means no humidity reading and keeps -1000.
                    if (Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, index + 10, 1).Replace("-", ""), 16), 2).PadLeft(8, '0').Substring(0, 1) == "0")
                    {
                        // The 16-bit big-endian value is divided by 1000 in total, e.g. 0x157C =
                        // 5500 gives 5.5.
                        result.Humidity = Convert.ToDouble(Convert.ToInt32(BitConverter.ToString(data, index + 10, 2).Replace("-", ""), 16)) / 10 / 100;
                    }
                }

                // Big-endian 16-bit sequence number taken six bytes from the end of the frame,
                // whatever the status block length.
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
