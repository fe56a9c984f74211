/*
 * Decodes one raw packet from a temperature and humidity collector into a new Generic result.
 * Analysis hex-encodes the whole buffer and branches on its first byte. Each branch reads the
 * IMEI, SN and its readings from fixed byte offsets that differ by packet type. Any reading a
 * packet does not carry keeps the constructor's -1000 marker. An exception anywhere in parsing
 * makes the call return null.
 */
using System;
namespace BELROVEL.RD05.Protocols
{
	/// <summary>
	/// 温湿度采集器数据包解析
	/// 
	/// 包类型由首字节区分：7F、46、47、40、45、7E
	/// </summary>
	public class Generic
	{
		/// <summary>
		/// IMEI
		/// </summary>
		public string IMEI { get; set; }
		/// <summary>
		/// 当前时间
		/// </summary>
		public DateTime RTC { get; set; }
		/// <summary>
		/// SN
		/// </summary>
		public string SN { get; set; }
		/// <summary>
		/// 温度
		/// </summary>
		public decimal Temperature { get; set; }
		/// <summary>
		/// 湿度
		/// </summary>
		public decimal Humidity { get; set; }
		/// <summary>
		/// 电压
		/// </summary>
		public decimal VBV { get; set; }
		/// <summary>
		/// 信号强度
		/// </summary>
		public decimal RSSI { get; set; }
		/// <summary>
		/// 状态位（8位二进制字符串）
		/// </summary>
		public string Status { get; set; }
		/// <summary>
		/// 流水号
		/// </summary>
		public string Serial { get; set; }
		/// <summary>
		/// 是否结束包
		/// </summary>
		public int isEndPack { get; set; }
		/// <summary>
		/// 服务器时间
		/// </summary>
		public DateTime ServerTime { get; set; }
		public int Length { get; set; }
		/// <summary>
		/// 上报字符串信息
		/// </summary>
		public string Message { get; set; }
		/// <summary>
		/// 初始化终端对象
		/// </summary>
		public Generic()
		{
			// Analysis sets ServerTime again on its result, so this value only matters for objects
			// built directly.
			ServerTime = DateTime.UtcNow;
			IMEI = "";
			RTC = Convert.ToDateTime("1970/01/01");
			SN = "";
			// -1000 is the "not reported" marker. A branch overwrites a reading only when its
			// packet carries that reading and the reading decodes.
			Temperature = -1000;
			Humidity = -1000;
			VBV = -1000;
			RSSI = -1000;
			// Analysis never changes isEndPack, so every parsed result keeps 1.
			isEndPack = 1;
		}
		/// <summary>
		/// Analysis builds and returns a fresh object and leaves this instance untouched. Short
		/// input that makes an offset read fail returns null, and so does empty input, because
		/// Substring(0, 2) throws on it.
		/// </summary>
		public Generic Analysis(byte[] data)
		{
			try
			{
				Generic ret = new Generic();
				ret.ServerTime = DateTime.UtcNow;
				// BitConverter hex is uppercase, so the first two characters can be matched
				// against the literal prefixes. An unknown first byte returns an object with only
				// Message, Serial and Length filled.
				ret.Message = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
				if (ret.Message.Substring(0, 2) == "7F")
				{
					ret.IMEI = BitConverter.ToString(data, 2, 3).Replace("-", "");//IMEI
					ret.RTC = DateTime.UtcNow;
					ret.SN = BitConverter.ToString(data, 5, 4).Replace("-", "");
					// Bytes 10 and 11 are read big-endian and divided by 1000, so 0C E4 gives 3300
					// and then 3.3.
					ret.VBV = Convert.ToDecimal(Convert.ToInt32(BitConverter.ToString(data, 10, 2).Replace("-", ""), 16) / 1000.0);
					ret.Temperature = -1000;
					try
					{
						// In the temperature byte, bit 7 must be 0 or the value stays -1000. Bit 6
						// is the sign, and the low 6 bits form the high part in front of byte 13.
						// For example, 0x41 and 0x05 give hex "1" plus "05", which is 0x105 = 261,
						// then 26.1, then -26.1.
						string tmpval = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, 12, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
						if (Convert.ToInt32(tmpval.Substring(0, 1)) == 0)
						{
							int sign = Convert.ToInt32(tmpval.Substring(1, 1));
							tmpval = "00" + tmpval.Substring(2);
							ret.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(Convert.ToString((Convert.ToInt32(tmpval, 2)), 16) + BitConverter.ToString(data, 13, 1), 16)) / 10.0);
							if (sign == 1)
								ret.Temperature = ret.Temperature * -1;
						}
					}
					catch (Exception) { }
					ret.Humidity = -1000;
					// Byte 14 is negated, so 0x55 becomes -85.
					if (data.Length > 16)
						ret.RSSI = Convert.ToInt32(BitConverter.ToString(data, 14, 1).Replace("-", ""), 16) * -1;
				}
				else if (ret.Message.Substring(0, 2) == "46")
				{
					// IMEI starts at byte 1 here, and byte 4 is skipped before the SN.
					ret.IMEI = BitConverter.ToString(data, 1, 3).Replace("-", "");//IMEI
					ret.RTC = DateTime.UtcNow;
					ret.SN = BitConverter.ToString(data, 5, 4).Replace("-", "");
					ret.Temperature = -1000;
					try
					{
						string tmpval = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, 9, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
						if (Convert.ToInt32(tmpval.Substring(0, 1)) == 0)
						{
							int sign = Convert.ToInt32(tmpval.Substring(1, 1));
							tmpval = "00" + tmpval.Substring(2);
							// The same bit layout as the 7F branch, but this branch uses bytes 9
							// and 10 and divides by 100.
							ret.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(Convert.ToString((Convert.ToInt32(tmpval, 2)), 16) + BitConverter.ToString(data, 10, 1), 16)) / 100.0);
							if (sign == 1)
								ret.Temperature = ret.Temperature * -1;
						}
					}
					catch (Exception) { }
					// Humidity is stored as a fraction, so byte 65 becomes 0.65. Raw values above
					// 100 exceed 1 and fall back to -1000.
					ret.Humidity = Convert.ToDecimal(data[11] / 100.0);
					if (ret.Humidity < 0 || ret.Humidity > 1)
						ret.Humidity = -1000;
				}
				else if (ret.Message.Substring(0, 2) == "47")
				{
					ret.IMEI = BitConverter.ToString(data, 1, 3).Replace("-", "");//IMEI
					ret.RTC = DateTime.UtcNow;
					ret.SN = BitConverter.ToString(data, 5, 4).Replace("-", "");
					ret.Temperature = -1000;
					try
					{
						string tmpval = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, 9, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
						if (Convert.ToInt32(tmpval.Substring(0, 1)) == 0)
						{
							int sign = Convert.ToInt32(tmpval.Substring(1, 1));
							tmpval = "00" + tmpval.Substring(2);
							ret.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(Convert.ToString((Convert.ToInt32(tmpval, 2)), 16) + BitConverter.ToString(data, 10, 1), 16)) / 10.0);
							if (sign == 1)
								ret.Temperature = ret.Temperature * -1;
						}
					}
					catch (Exception) { }
					ret.Humidity = -1000;
					// Voltage is offset by 150 hundredths, so byte 180 becomes 3.3.
					ret.VBV = Convert.ToDecimal((Convert.ToInt32(BitConverter.ToString(data, 11, 1).Replace("-", ""), 16) + 150) / 100.0);
				}
				else if (ret.Message.Substring(0, 2) == "40")
				{
					ret.IMEI = BitConverter.ToString(data, 2, 3).Replace("-", "");//IMEI
					ret.RTC = DateTime.UtcNow;
					ret.SN = BitConverter.ToString(data, 6, 4).Replace("-", "");
					// Status is byte 5 as an 8-character binary string, most significant bit
					// first, so 0x05 becomes "00000101".
					ret.Status = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, 5, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
				}
				else if (ret.Message.Substring(0, 2) == "45")
				{
					// Only the 10-byte form carries an IMEI. In other lengths the status is at
					// byte 1 and the SN spans bytes 2 to 5.
					if (data.Length == 10)
					{
						ret.IMEI = BitConverter.ToString(data, 1, 3).Replace("-", "");//IMEI
						ret.RTC = DateTime.UtcNow;
						ret.SN = BitConverter.ToString(data, 5, 4).Replace("-", "");
						ret.Status = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, 4, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
					}
					else
					{
						ret.IMEI = "";
						ret.RTC = DateTime.UtcNow;
						ret.SN = BitConverter.ToString(data, 2, 4).Replace("-", "");
						ret.Status = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, 1, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
					}
				}
				else if (ret.Message.Substring(0, 2) == "7E")
				{
					ret.IMEI = BitConverter.ToString(data, 2, 3).Replace("-", "");//IMEI
					ret.RTC = DateTime.UtcNow;
					ret.SN = BitConverter.ToString(data, 5, 4).Replace("-", "");
					ret.VBV = Convert.ToDecimal(Convert.ToInt32(BitConverter.ToString(data, 10, 2).Replace("-", ""), 16) / 1000.0);
					ret.Temperature = -1000;
					try
					{
						string tmpval = Convert.ToString(Convert.ToInt32(BitConverter.ToString(data, 12, 1).Replace("-", ""), 16), 2).PadLeft(8, '0');
						if (Convert.ToInt32(tmpval.Substring(0, 1)) == 0)
						{
							int sign = Convert.ToInt32(tmpval.Substring(1, 1));
							tmpval = "00" + tmpval.Substring(2);
							ret.Temperature = Convert.ToDecimal(Convert.ToDouble(Convert.ToInt32(Convert.ToString((Convert.ToInt32(tmpval, 2)), 16) + BitConverter.ToString(data, 13, 1), 16)) / 10.0);
							if (sign == 1)
								ret.Temperature = ret.Temperature * -1;
						}
					}
					catch (Exception) { }
					// A raw byte of 0xFF means no humidity reading, and the next check turns it
					// into -1000.
					ret.Humidity = Convert.ToDecimal(data[14] / 100.0);
					if (ret.Humidity < 0 || Convert.ToDouble(ret.Humidity * 100) == 255)
						ret.Humidity = -1000;
					// RSSI comes from byte 15 and is read only when the packet is longer than 17
					// bytes.
					if (data.Length > 17)
						ret.RSSI = Convert.ToInt32(BitConverter.ToString(data, 15, 1).Replace("-", ""), 16) * -1;
				}
				// Serial is a fixed "0", and Length records the input byte count.
				ret.Serial = "0";
				ret.Length = data.Length;
				return ret;
			}
			catch (Exception) { }
			return null;
		}
	}
}
