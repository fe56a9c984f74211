/*
 * Checks the LoRa_WiFi parser, which skips the leading two-byte block, reads the alarm block and
 * keeps a type-1 sensor block as bare record hex. It also checks Sensor.ConvertSensor, which
 * expands that hex into sensors whose RTC is a DateTime.
 */
using System;
using BELROVEL.LoRa_WiFi.Protocols;
using Xunit;

namespace BELROVEL.Protocols.Tests
{
    public class LoRaWiFiTests
    {
        [Fact]
        public void ReportWithAlarmAndSensorBlocks()
        {
            // A skipped IP/port block, the alarm block, then a sensor block of type 1.
            var report = new Generic().Analysis(Packet.Build("0002 1F90" + "0008 01 80 0000 0190 04B0" +
                "0014 01 01 11 00000071 80 0E10 40FA 32 50 18071F0A1E00"));

            Assert.Equal((Packet.IMEI, "01.02.03.04", Packet.Clock), (report.IMEI, report.FirmwareVersion, report.RTC));
            Assert.Equal(("01", "10000000", 4.00m, 12.00m), (report.Alram, report.TerminalInfo, report.VBV, report.VCV));
            // The 0x14 = 20-byte block holds type 01, count 01 and record length 0x11 = 17; only
            // the 17 record bytes remain.
            Assert.Equal("00000071800E1040FA325018071F0A1E00", report.SensorIDList);
            Assert.Equal(Packet.Serial, report.Serial);
        }

        [Fact]
        public void ConvertSensorWithItsClock()
        {
            var sensors = new Sensor().ConvertSensor("00000071800E1040FA325018071F0A1E00,00000072000E1000FA32,0000007300");

            Assert.Equal(2, sensors.Count);
            Assert.Equal(("00000071", true, 3.6m, -25.0m, 0.5m, -80, new DateTime(2024, 7, 31, 10, 30, 0)),
                (sensors[0].SN, sensors[0].IsLowVoltage, sensors[0].VBV, sensors[0].Temperature, sensors[0].Humidity, sensors[0].RSSI, sensors[0].RTC));
            // Without the trailing clock, RTC stays default(DateTime), and an empty string gives
            // null rather than an empty list.
            Assert.Equal((25.0m, -1000, default(DateTime)), (sensors[1].Temperature, sensors[1].RSSI, sensors[1].RTC));
            Assert.Null(new Sensor().ConvertSensor(""));
        }
    }
}
