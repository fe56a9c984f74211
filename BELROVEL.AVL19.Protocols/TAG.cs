/*
 * Holds one sensor tag reading and turns a comma-separated list of fixed-width hex records into
 * tag objects. ConvertTag06 clones the instance it is called on for each record, so that
 * instance's values act as a template that each record then overwrites. A reading that could not
 * be taken keeps the sentinel -1000.
 */
using System;
using System.Collections.Generic;

namespace BELROVEL.AVL19.Protocols
{
    public class TAG : ICloneable
    {
        private string _SN;
        public string SN
        {
            get { return _SN; }
            set { _SN = value; }
        }
        /// <summary>
        /// 溫度
        /// </summary>
        private decimal _Temperature;
        public decimal Temperature
        {
            get { return _Temperature; }
            set { _Temperature = value; }
        }
        /// <summary>
        /// 濕度
        /// </summary>
        private decimal _Humidity;
        public decimal Humidity
        {
            get { return _Humidity; }
            set { _Humidity = value; }
        }
        /// <summary>
        /// 訊號強弱值
        /// </summary>
        private int _RSSI;
        public int RSSI
        {
            get { return _RSSI; }
            set { _RSSI = value; }
        }
        /// <summary>
        /// 電池電壓值
        /// </summary>
        private decimal _VBV;
        public decimal VBV
        {
            get { return _VBV; }
            set { _VBV = value; }
        }
        /// <summary>
        /// 低電壓Flag
        /// </summary>
        private bool _IsLowVoltage;
        public bool IsLowVoltage
        {
            get { return _IsLowVoltage; }
            set { _IsLowVoltage = value; }
        }

        /// <summary>
        /// Temperature, humidity and voltage start at -1000 to mark "no reading"; RSSI is not set
        /// here and starts at 0.
        /// </summary>
        public TAG()
		{
            this.Temperature = -1000;           //設為極大或極小值
            this.Humidity = -1000;              //設為極大或極小值
            this.VBV = -1000;                   //設為極大或極小值
		}
        /// <summary>
        /// 解析tag新格式
        /// </summary>
        /// <param name="tagIDList"></param>
        /// <returns></returns>
        public List<TAG> ConvertTag06(string tagIDList)
        {
            // Null or empty input returns null, not an empty list. Records shorter than 20
            // characters are skipped. Characters that are not hex make Convert.ToInt32 throw a
            // FormatException.
            if (!string.IsNullOrEmpty(tagIDList))
            {
                var tagArr = tagIDList.Split(',');
                List<TAG> tags = new List<TAG>();
                TAG t;
                for (var i = 0; i < tagArr.Length; i++)
                {
                    var record = tagArr[i];
                    if (record.Length >= 20)
                    {
                        t = this.Clone();
                        t.SN = record.Substring(0, 8);
                        t.IsLowVoltage = record.Substring(8, 2) == "80"; //低電壓

                        // Characters 10 to 13 are hex millivolts. For example, "0CE4" is 3300,
                        // which gives 3.3.
                        t.VBV = Convert.ToDecimal(Convert.ToInt32(record.Substring(10, 4), 16)) / 1000;

                        t.Temperature = -1000;
                        // If the top bit is 1, Temperature stays -1000. Otherwise bit 1 is the
                        // sign and the low 14 bits are tenths of a degree. For example, "40FA" has
                        // sign bit 1 and the value 250, which gives -25.0.
                        string temperatureBits = Convert.ToString(Convert.ToInt32(record.Substring(14, 4), 16), 2).PadLeft(16, '0');

                        if (temperatureBits.Substring(0, 1) == "0")
                        {
                            t.Temperature = Convert.ToDecimal(Convert.ToInt32(temperatureBits.Substring(2, temperatureBits.Length - 2).PadLeft(16, '0'), 2)) / 10;
                            if (temperatureBits.Substring(1, 1) == "1") t.Temperature = t.Temperature * -1;
                        }

                        // Characters 18 and 19 are hex, divided by 100. For example, "32" is 50,
                        // which gives 0.5.
                        t.Humidity = Convert.ToDecimal(Convert.ToInt32(record.Substring(18, 2), 16)) / 100;

                        t.RSSI = -1000;
                        // RSSI is read only when the record is exactly 22 characters long, and it
                        // is negated. For example, "50" gives -80. Longer records keep -1000.
                        if (record.Length == 22)
                        {
                            t.RSSI = Convert.ToInt32(record.Substring(20, 2), 16) * -1;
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
        /// All fields are value types or immutable strings, so the copy shares no mutable state
        /// with the original.
        /// </summary>
        public TAG Clone()
        {
            // Force a shallow copy.
            return (TAG)this.MemberwiseClone();
        }
    }
}
