/*
 * Turns the comma-separated hex tag list produced by Generic into TAG objects holding serial,
 * battery, temperature, humidity, signal strength and an optional clock string. ConvertTag06
 * clones the instance it is called on as a template for each record. Fields a short record does
 * not carry, such as RTC, therefore take the template's values. Constructor defaults of -1000 mark
 * readings that are absent or out of range.
 */
using System;
using System.Collections.Generic;

namespace BELROVEL.LoRa.Protocols
{
    /// <summary>
    /// TAG資訊
    /// </summary>
    public class TAG : ICloneable
    {
        /// <summary>
        /// 構造函數
        /// </summary>
        public TAG()
        {
            Temperature = -1000;
            Humidity = -1000;
            VBV = -1000;
        }

        /// <summary>
        /// SN
        /// </summary>
        public string SN { get; set; }

        /// <summary>
        /// 溫度
        /// </summary>
        public decimal Temperature { get; set; }

        /// <summary>
        /// 濕度
        /// </summary>
        public decimal Humidity { get; set; }

        /// <summary>
        /// RSSI
        /// </summary>
        public int RSSI { get; set; }

        /// <summary>
        /// 電壓
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// 低電壓
        /// </summary>
        public bool IsLowVoltage { get; set; }

        /// <summary>
        /// RTC
        /// </summary>
        public string RTC { get; set; }

        /// <summary>
        /// 16進位字串轉換為TAG清單
        /// </summary>
        /// <param name="tagIDList">16進位字串tag清單</param>
        /// <returns></returns>
        public List<TAG> ConvertTag06(string tagIDList)
        {
            // Null or empty input returns null. A non-empty list with no record of at least 20 hex
            // characters returns an empty list.
            if (!string.IsNullOrEmpty(tagIDList))
            {
                string[] records = tagIDList.Split(',');
                List<TAG> list = new List<TAG>();
                // A non-hex character in a record makes Convert.ToInt32 throw, and that exception
                // is not caught in this method.
                for (int i = 0; i < records.Length; i++)
                {
                    string record = records[i];
                    // 20 hex characters (10 bytes) is the minimum that holds SN through humidity.
                    // Records of 22 characters add RSSI, and records of 34 add the clock.
                    if (record.Length >= 20)
                    {
                        TAG Tag = this.Clone();
                        Tag.SN = record.Substring(0, 8);

                        // Only a status byte of exactly 0x80 sets the low-voltage flag; every
                        // other value clears it.
                        Tag.IsLowVoltage = record.Substring(8, 2) == "80";

                        // Battery is in millivolts: "0BB8" is 3000, stored as 3.000.
                        Tag.VBV = Convert.ToDecimal(Convert.ToInt32(record.Substring(10, 4), 16)) / 1000;
                        
                        Tag.Temperature = -1000;

                        // In the 16-bit temperature word, a set top bit means no reading
                        // (Temperature stays -1000). Bit 14 is the sign, and the low 14 bits are
                        // tenths of a degree. For example, 0x40FA has sign 1 and magnitude 250,
                        // giving -25.0.
                        var bit = Convert.ToString(Convert.ToInt32(record.Substring(14, 4), 16), 2).PadLeft(16, '0');
                        if (bit.Substring(0, 1) == "0")
                        {
                            Tag.Temperature = (decimal)Convert.ToInt32(bit.Substring(2, bit.Length - 2).PadLeft(16, '0'), 2) / 10;
                            if (bit.Substring(1, 1) == "1")
                                Tag.Temperature = Tag.Temperature * -1;
                        }

                        // Humidity is stored as a fraction: 0x32 is 50, so 0.50. Bytes above 100
                        // give more than 1 and become -1000.
                        Tag.Humidity = Convert.ToDecimal(Convert.ToInt32(record.Substring(18, 2), 16)) / 100;
                        if (Tag.Humidity < 0 || Tag.Humidity > 1)
                            Tag.Humidity = -1000;

                        Tag.RSSI = -1000;
                        if (record.Length >= 22)
                        {
                            // The RSSI byte is a magnitude made negative, so 0x50 gives -80.
                            Tag.RSSI = Convert.ToInt32(record.Substring(20, 2), 16) * -1;
                        }

                        if (record.Length >= 34)
                        {
                            // The clock is kept as text built from the six bytes. Unlike Generic,
                            // no date parsing happens here, so any byte values are accepted.
                            var year = Convert.ToInt32(record.Substring(22, 2), 16).ToString("d2");
                            var month = Convert.ToInt32(record.Substring(24, 2), 16).ToString("d2");
                            var day = Convert.ToInt32(record.Substring(26, 2), 16).ToString("d2");
                            var hour = Convert.ToInt32(record.Substring(28, 2), 16).ToString("d2");
                            var min = Convert.ToInt32(record.Substring(30, 2), 16).ToString("d2");
                            var second = Convert.ToInt32(record.Substring(32, 2), 16).ToString("d2");
                            try
                            {
                                Tag.RTC = "20" + year + "/" + month + "/" + day + " " + hour + ":" + min + ":" + second;
                            }
                            catch (Exception) { }
                        }

                        list.Add(Tag);
                    }
                }

                return list;
            }

            return null;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// 複製當前物件
        /// </summary>
        /// <returns></returns>
        public TAG Clone()
        {
            // A shallow copy suffices because every property is a string or a value type, so a
            // clone shares no mutable state with its template.
            return (TAG)this.MemberwiseClone();
        }
    }
}
