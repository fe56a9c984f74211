/*
 * Decodes temperature-tag records, each a 16-hex-digit string in a comma list, into TAG objects.
 * The converting instance acts as a template: each record becomes a memberwise clone of it with
 * SN, temperature, humidity and the low-voltage flag overwritten, so other values, such as VBV,
 * come from the template.
 */
using System;
using System.Collections.Generic;


namespace BELROVEL.AVL11.Protocols
{
    public class TAG : ICloneable
    {
        /// <summary>
        /// 设备SN
        /// </summary>
        public string SN { get; set; }

        /// <summary>
        /// 当前温度
        /// </summary>
        public decimal Temperature { get; set; }

        /// <summary>
        /// 湿度
        /// </summary>
        public decimal Humidity { get; set; }

        /// <summary>
        /// 电池电压
        /// </summary>
        public decimal VBV { get; set; }

        /// <summary>
        /// 是否电压过低
        /// </summary>
        public bool IsLowVoltage { get; set; }

        /// <summary>
        /// -1000 marks a reading that was not decoded; a tag whose temperature word has its top bit
        /// set keeps this value.
        /// </summary>
        public TAG()
        {
            Temperature = -1000;
            Humidity = -1000;
            VBV = -1000;
        }


        /// <summary>
        /// 标签切换模式A
        /// </summary>
        /// <param name="tagIDList"></param>
        /// <returns></returns>
        public List<TAG> ConvertTag04(string tagIDList)
        {
            // Returns null for null or empty input, otherwise a list that may be empty, since
            // records of any length but 16 are skipped. Layout in hex digits: 0-1 status ("80"
            // means low voltage), 2-9 serial, 10-13 temperature word, 14-15 humidity.
            if (!string.IsNullOrEmpty(tagIDList))
            {
                string[] records = tagIDList.Split(',');
                List<TAG> list = new List<TAG>();
                for (int i = 0; i < records.Length; i++)
                {
                    string item = records[i];
                    if (item.Length == 16)
                    {
                        // The clone carries over this template's field values; IsLowVoltage is
                        // set from the record's status byte.
                        TAG tag = Clone();
                        tag.IsLowVoltage = item.Substring(0, 2) == "80";
                        tag.SN = item.Substring(2, 8);
                        tag.Temperature = -1000;
                        // Example: word "40C8" is 0100000011001000; the top bit is 0, so the low
                        // 14 bits, 200, give 2.00, and bit 14 set makes it -2.00.
                        string tmpString = Convert.ToString(Convert.ToInt32(item.Substring(10, 4), 16), 2).PadLeft(16, '0');
                        //正负号
                        if (tmpString.Substring(0, 1) == "0")
                        {
                            tag.Temperature = Convert.ToDecimal(Convert.ToInt32(tmpString.Substring(2, tmpString.Length - 2).PadLeft(16, '0'), 2)) / 100;
                            if (tmpString.Substring(1, 1) == "1")
                            {
                                tag.Temperature = tag.Temperature * -1;
                            }
                        }
                        // Humidity is one byte divided by 100, so "32" (50) gives 0.50. A
                        // 16-character record that is not hex makes Convert throw, and nothing in
                        // this method catches it.
                        tag.Humidity = Convert.ToDecimal(Convert.ToInt32(item.Substring(14, 2), 16)) / 100;
                        list.Add(tag);
                    }
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// 标签切换模式A
        /// </summary>
        /// <param name="tagIDList"></param>
        /// <returns></returns>
        public List<TAG> ConvertTag06(string tagIDList)
        {
            // Same layout and steps as ConvertTag04, so both give identical results for the same
            // input.
            if (!string.IsNullOrEmpty(tagIDList))
            {
                string[] records = tagIDList.Split(',');
                List<TAG> list = new List<TAG>();
                for (int i = 0; i < records.Length; i++)
                {
                    string item = records[i];
                    if (item.Length == 16)
                    {
                        TAG tag = Clone();
                        tag.IsLowVoltage = item.Substring(0, 2) == "80";
                        tag.SN = item.Substring(2, 8);
                        tag.Temperature = -1000;

                        string tmpString = Convert.ToString(Convert.ToInt32(item.Substring(10, 4), 16), 2).PadLeft(16, '0');
                        //正负号
                        if (tmpString.Substring(0, 1) == "0")
                        {
                            tag.Temperature = Convert.ToDecimal(Convert.ToInt32(tmpString.Substring(2, tmpString.Length - 2).PadLeft(16, '0'), 2)) / 100;
                            if (tmpString.Substring(1, 1) == "1")
                            {
                                tag.Temperature = tag.Temperature * -1;
                            }
                        }
                        tag.Humidity = Convert.ToDecimal(Convert.ToInt32(item.Substring(14, 2), 16)) / 100;
                        list.Add(tag);
                    }
                }
                return list;
            }
            return null;
        }


        /// <summary>
        /// The interface method returns the same clone as the typed Clone, boxed as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public TAG Clone()
        {
            // MemberwiseClone copies every field; all are strings, decimals or a bool, so the
            // clone shares no mutable state with the template.
            return (TAG)this.MemberwiseClone();
        }
    }
}
