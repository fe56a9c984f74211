/*
 * Turns the comma-separated node hex string from Generic.GetTAG06List into TAG objects, one for
 * each entry of at least 20 hex characters. For each entry, ConvertTag06 clones the instance it is
 * called on and then sets every property from fixed character offsets.
 */
using System;
using System.Collections.Generic;

namespace BELROVEL.RD06_WiFi.Protocols
{
    public class TAG : ICloneable
    {
        /// <summary>
        /// 標籤SN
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
        /// 訊號
        /// </summary>
        public int RSSI { get; set; }

        /// <summary>
        /// 電池容量
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// 是否為低壓
        /// </summary>
        public bool IsLowVoltage { get; set; }

        /// <summary>
        /// 建構
        /// </summary>
        public TAG()
        {
            // -1000 marks a value that was not read; ConvertTag06 also leaves Temperature and RSSI
            // at -1000 when it cannot fill them.
            Temperature = -1000;
            Humidity = -1000;
            VBV = -1000;
        }

        /// <summary>
        /// Convert0x06
        /// </summary>
        /// <param name="tagIDList"></param>
        /// <returns></returns>
        public List<TAG> ConvertTag06(string tagIDList)
        {
            // Null or empty input gives null, while input with no usable entry gives an empty
            // list.
            if (!string.IsNullOrEmpty(tagIDList))
            {
                List<TAG> tags = new List<TAG>();

                var taglist = tagIDList.Split(',');
                for (int i = 0; i < taglist.Length; i++)
                {
                    var tempstr = taglist[i];
                    // Shorter entries are skipped without notice, but a field that is not valid
                    // hex throws out of the method, since nothing here catches the exception.
                    if (tempstr.Length >= 20)
                    {
                        TAG t = this.Clone();
                        t.SN = tempstr.Substring(0, 8);

                        // Only the exact text "80" in characters 8-9 sets the flag.
                        t.IsLowVoltage = tempstr.Substring(8, 2) == "80";

                        // Characters 10-13 are thousandths, so "0E74" = 3700 gives 3.7.
                        t.VBV = Convert.ToDecimal(Convert.ToInt32(tempstr.Substring(10, 4), 16)) / 1000;

                        t.Temperature = -1000;
                        // In the 16 bits, the top bit must be 0 or Temperature stays -1000, the
                        // next bit is the sign, and the low 14 bits are tenths. For example,
                        // "40FA" has the sign bit set and a value of 250, which gives -25.0.
                        var binTemp = Convert.ToString(Convert.ToInt32(tempstr.Substring(14, 4), 16), 2).PadLeft(16, '0');
                        if (binTemp.Substring(0, 1) == "0")//正負溫度
                        {
                            t.Temperature = Convert.ToDecimal(Convert.ToInt32(binTemp.Substring(2, binTemp.Length - 2).PadLeft(16, '0'), 2)) / 10;
                            if (binTemp.Substring(1, 1) == "1")
                            {
                                t.Temperature = t.Temperature * -1;
                            }
                        }

                        // Characters 18-19 are divided by 100, so "32" = 50 gives 0.5.
                        t.Humidity = Convert.ToDecimal(Convert.ToInt32(tempstr.Substring(18, 2), 16)) / 100;

                        t.RSSI = -1000;
                        // RSSI is read only from entries of exactly 22 characters and is stored
                        // negated, so "46" gives -70; entries of any other length keep -1000.
                        if (tempstr.Length == 22)
                        {
                            t.RSSI = Convert.ToInt32(tempstr.Substring(20, 2), 16) * -1;
                        }

                        tags.Add(t);
                    }
                }
                return tags;
            }
            return null;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public TAG Clone()
        {
            // MemberwiseClone makes a shallow copy, and every property here is a string or a value
            // type.
            return (TAG)this.MemberwiseClone();
        }
    }
}
