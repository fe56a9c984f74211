/*
 * Turns the comma-separated hex list built by GetSensorList into Sensor objects. ConvertSensor
 * clones the instance it is called on for each entry, so values already set on that instance
 * become the starting point of every result. Fields are then decoded from fixed hex-character
 * offsets. Entries shorter than 20 characters are skipped. RSSI and timestamp are read only when
 * the entry is long enough, and an absent RSSI or temperature is set to -1000.
 */
using System;
using System.Collections.Generic;

namespace BELROVEL.LoRa_WiFi.Protocols
{
    public class Sensor : ICloneable
    {
        public string SN { get; set; }
        public decimal Temperature { get; set; }
        public decimal Humidity { get; set; }
        public int RSSI { get; set; }
        public decimal VBV { get; set; }
        public bool IsLowVoltage { get; set; }
        public DateTime RTC { get; set; }

        /// <summary>
        /// -1000 marks a reading that has not been decoded.
        /// </summary>
        public Sensor()
        {
            Temperature = -1000;
            Humidity = -1000;
            VBV = -1000;
        }

        public List<Sensor> ConvertSensor(string sensorIDList)
        {
            // Null or empty input returns null rather than an empty list.
            if (!string.IsNullOrEmpty(sensorIDList))
            {
                string[] sensorArray = sensorIDList.Split(',');
                List<Sensor> list = new List<Sensor>();
                for (int i = 0; i < sensorArray.Length; i++)
                {
                    string sensorID = sensorArray[i];
                    if (sensorID.Length >= 20)
                    {
                        Sensor item = this.Clone();
                        // Hex characters 0–7 form the serial, and 8–9 hold the status byte.
                        item.SN = sensorID.Substring(0, 8);
                        // A status byte of exactly 0x80 flags low voltage; any other value clears
                        // the flag.
                        item.IsLowVoltage = sensorID.Substring(8, 2) == "80";
                        // Thousandths: "0E10" is 3600, giving 3.6.
                        item.VBV = Convert.ToDecimal(Convert.ToInt32(sensorID.Substring(10, 4), 16)) / 1000;
                        // Reset here because the clone may carry a temperature from the source
                        // instance. It stays -1000 when the top bit of the 16-bit field is set.
                        item.Temperature = -1000;
                        string Binary = Convert.ToString(Convert.ToInt32(sensorID.Substring(14, 4), 16), 2).PadLeft(16, '0');
                        if (Binary.Substring(0, 1) == "0")
                        {
                            // Bit 14 is the sign and the low 14 bits are tenths. For example,
                            // "40FA" has bit 14 set and low bits 250, giving -25.0.
                            item.Temperature = Convert.ToDecimal(Convert.ToInt32(Binary.Substring(2, Binary.Length - 2).PadLeft(16, '0'), 2)) / 10;
                            if (Binary.Substring(1, 1) == "1")
                            {
                                item.Temperature = item.Temperature * -1;
                            }
                        }
                        // One byte divided by 100: 0x32 gives 0.5.
                        item.Humidity = Convert.ToDecimal(Convert.ToInt32(sensorID.Substring(18, 2), 16)) / 100;
                        item.RSSI = -1000;
                        if (sensorID.Length >= 22)
                        {
                            // The byte is negated, so 0x50 gives -80.
                            item.RSSI = Convert.ToInt32(sensorID.Substring(20, 2), 16) * -1;
                        }
                        if (sensorID.Length >= 34)
                        {
                            string year = Convert.ToInt32(sensorID.Substring(22, 2), 16).ToString("d2");
                            string month = Convert.ToInt32(sensorID.Substring(24, 2), 16).ToString("d2");
                            string day = Convert.ToInt32(sensorID.Substring(26, 2), 16).ToString("d2");
                            string hour = Convert.ToInt32(sensorID.Substring(28, 2), 16).ToString("d2");
                            string minute = Convert.ToInt32(sensorID.Substring(30, 2), 16).ToString("d2");
                            string second = Convert.ToInt32(sensorID.Substring(32, 2), 16).ToString("d2");
                            try
                            {
                                // An invalid date leaves RTC as it was copied from the source
                                // instance.
                                item.RTC = DateTime.ParseExact("20" + year + month + day + hour + minute + second, "yyyyMMddHHmmss", null);
                            }
                            catch (Exception)
                            {

                            }
                        }
                        list.Add(item);
                    }
                }
                return list;
            }
            return null;
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        /// <summary>
        /// Shallow copy. Every property is a value type or an immutable string, so copies share no
        /// mutable state.
        /// </summary>
        public Sensor Clone()
        {
            return (Sensor)this.MemberwiseClone();
        }
    }
}
