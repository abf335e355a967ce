/*
 * Feeds the device decoders ASCII frames and checks the values they convert, and that they refuse
 * frames of the wrong kind or length. Other tests cover the hour window of radiation readings,
 * true solar time and the humidity, dewpoint and wind-mean formulas. Others cover appending YAML
 * lines to a day file, storm criteria round-tripped through XML, and the connection manager built
 * from an XML file. Each test builds its own objects and temporary files, so the tests share no
 * state.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Any character outside ASCII would become '?'; every frame here is plain ASCII.
        /// </summary>
        static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }

        // The 8-channel block's frame: kind, SD state, one byte, 8 x 6-char millivolts, one byte, temperature.
        static byte[] BlockFrame(params string[] millivolts)
        {
            // Eight 6-character groups give a 55-byte frame: 3 bytes in front, 48 bytes of values,
            // then " 215".
            return Ascii("30 " + string.Concat(millivolts) + " 215");
        }

        [Fact]
        public void AnalogueRadiometersConvertTheirSubchannelsMillivolts()
        {
            // "+12000" reads as 12.000 mV and "-05000" as -5.000 mV; the zero groups give the SF12
            // its 0 radiation.
            var frame = BlockFrame("+00000", "+12000", "-05000", "+00000", "+00000", "+00000", "+00000", "+00000");
            var sf06 = new SF06(10, 2, 1);
            sf06.Readin(frame);
            Assert.Equal(12.0, sf06.Millivolt, 3);
            Assert.Equal(1.0, sf06.Measuring.Radiation, 6);
            Assert.Equal(215, sf06.Temperature.Celsius);

            var sf08 = new SF08(10, 0, 2);
            sf08.Readin(frame);
            Assert.Equal(-0.5, sf08.Measuring.Radiation, 6);

            var sf12 = new SF12(10, 1, 2);
            sf12.Readin(frame);
            Assert.Equal(0, sf12.Measuring.Radiation);
        }

        [Fact]
        public void AnalogueRadiometerRefusesShortAndForeignPackets()
        {
            // The 9-byte frame is too short for the block layout and "b0" is another device's
            // kind; both are reported as ArgumentOtherDeviceException.
            Assert.Throws<ArgumentOtherDeviceException>(() => new SF06(1, 0, 1).Readin(Ascii("30 +0100 ")));
            Assert.Throws<ArgumentOtherDeviceException>(() => new SF06(1, 0, 1).Readin(Ascii("b0 +00000+00000")));
        }

        [Fact]
        public void DigitalSensorReadsValueThenLongReply()
        {
            var sfa8 = new SFA8(0x3D, 1);
            // "+00853" gives 85.3. Coefficient keeps double.MinValue until a long reply supplies
            // one.
            sfa8.Readin(Ascii("=10+00853"));
            Assert.Equal(85.3, sfa8.Measuring.Radiation, 6);
            Assert.Equal(double.MinValue, sfa8.Coefficient);

            // The long reply also carries the coefficient, "1234" read as 12.34. Millivolt is then
            // radiation over coefficient, rounded to three places: 85.3 / 12.34 = 6.91248, so
            // 6.912.
            sfa8.Readin(Ascii("=10+00853+215010-05001234abcd"));
            Assert.Equal(12.34, sfa8.Coefficient, 6);
            Assert.Equal(21.5, sfa8.Temperature.Celsius, 6);
            Assert.Equal(Math.Round(85.3 / 12.34, 3), sfa8.Millivolt);

            // The frame must start with '=', the character 0x3D passed to the constructor; ';' is
            // refused, and so is the 5-byte "=10+0".
            Assert.Throws<ArgumentOtherDeviceException>(() => sfa8.Readin(Ascii(";10+00853")));
            Assert.Throws<ArgumentOtherDeviceException>(() => sfa8.Readin(Ascii("=10+0")));
        }

        [Fact]
        public void RainGaugeSunshineAndPrecipitationDecoders()
        {
            var sf11 = new SF11();
            sf11.Readin(Ascii("b0+215+200004000"));
            Assert.Equal(2.0, sf11.Measuring.Millimetres, 6);
            Assert.Equal(21.5, sf11.T1, 6);
            // A frame that is too short throws ArgumentOutOfRangeException, while a wrong kind
            // letter throws ArgumentOtherDeviceException.
            Assert.Throws<ArgumentOutOfRangeException>(() => sf11.Readin(Ascii("b0+215")));
            Assert.Throws<ArgumentOtherDeviceException>(() => sf11.Readin(Ascii("c0+215+200004000")));

            // The same body as the SF11 frame, with 1 as its second character, parses with state
            // OutOfTemperatureRange.
            var argument = (D6448.Argument)D6448.Parse(Ascii("b1+215+200004000"));
            Assert.Equal(40.0, argument.Mass, 6);
            Assert.Equal(D6448.State.OutOfTemperatureRange, argument.State);
            Assert.Throws<ArgumentOtherDeviceException>(() => D6448.Parse(Ascii("c0+215+200004000")));

            var vk05 = new VK05();
            vk05.Readin(Ascii("<8x1"));
            Assert.True(vk05.Shining.Shines);
            Assert.Equal(VK05.State.Heating, vk05.DeviceState);
            vk05.Readin(Ascii("<2x1"));
            var info = new InstrimentInfo();
            vk05.GetInstrumentData(info);
            Assert.Equal("Sun: 'yes', State: 'Break'", info.Yaml);
        }

        [Fact]
        public void TransmissometersPickTheirBaseRange()
        {
            var sf01 = new SF01(SF01.Base.N25L100);
            // The frame is the concatenation of "101", MVR 01270, 00800, +215, 10000 and 09000.
            // The MVR rounds from 1270 down to 1200, and the coefficient comes out as 0.9.
            sf01.Readin(Ascii("101" + "01270" + "00800" + "+215" + "10000" + "09000"));
            Assert.Equal(1270, sf01.Measuring.MVR);
            Assert.Equal(1200, sf01.Measuring.RoundingIAW824);
            Assert.Equal(0.9, sf01.NBCoefficient.Value, 6);
            Assert.Throws<ArgumentOutOfRangeException>(() => sf01.Readin(Ascii("1010127")));

            var sl03 = new SL03();
            sl03.Readin(Ascii("d0 03000215"));
            Assert.Equal(3000, sl03.Measuring.MVR);
            Assert.Equal(21.5, sl03.Temperature.Value, 6);
            // The "100" layout puts its MVR after a 5-character field, so "_____" there is skipped
            // and 00700 is read.
            sl03.Readin(Ascii("100" + "_____" + "00700"));
            Assert.Equal(700, sl03.Measuring.MVR);
            Assert.Throws<ArgumentOtherDeviceException>(() => sl03.Readin(Ascii("x0")));

            // A transmissometer taken over before its first reading.
            var taken = new SL03(new SF01(SF01.Base.L100));
            taken.Readin(Ascii("d0 03000215"));
            Assert.Equal(3000, taken.Measuring.MVR);
        }

        [Fact]
        public void ReadingsKeepTheTimeTheyAreGiven()
        {
            // The hour's window drops a reading two hours old.
            var radiometer = new Radiometer();
            // The 100 reading lies outside the hour window, so only 200 counts: 3.6 × 200 = 720.
            radiometer.Readin(new Sunlight(100, DateTime.Now.AddHours(-2)));
            radiometer.Readin(new Sunlight(200, DateTime.Now));
            Assert.Equal(3.6 * 200, radiometer.Total.Radiation, 6);

            // True solar time of a given moment: the same shift on the same day of two common years.
            var a = new DateTime(2023, 12, 20, 12, 0, 0, DateTimeKind.Utc);
            // 2023 and 2025 are both common years, so 20 December is day 354 of each and the solar
            // correction should match.
            var b = new DateTime(2025, 12, 20, 12, 0, 0, DateTimeKind.Utc);
            TimeSpan shift = DataElement.TrueTimeCalculation(true, a) - a;
            Assert.Equal(DataElement.TrueTimeCalculation(true, b) - b, shift);
            // Longitude contributes 4 minutes per degree, and the equation of time stays within
            // about 16.5 minutes, hence ±17.
            Assert.InRange(shift.TotalMinutes, 4 * (double)DataElement.Longitude - 17, 4 * (double)DataElement.Longitude + 17);
        }

        [Fact]
        public void HumidityAndDewpointFromKnownValues()
        {
            // Psychrometric tables: dry 20 °C, wet 15 °C at 1000 hPa gives about 59 %.
            Assert.InRange(Calculations.Humidity(20, 15, 1000), 58, 60);
            // Equal dry and wet temperatures mean saturated air, 100 %.
            Assert.Equal(100, Calculations.Humidity(10, 10, 1000), 6);
            // 20 °C at 50 % condenses at about 9.3 °C.
            Assert.InRange(Calculations.Dewpoint(20, 50), 9.2, 9.4);
            // The mean of 350° and 10° wraps through north to 0, not 180.
            Assert.Equal(0, Wind.Average(350, 10), 6);
        }

        [Fact]
        public void RecorderAppendsTheReadingsYamlLineToTheDaysFile()
        {
            // A fresh Guid keeps each run's folder apart in the temp directory.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "DATA", "device");
            var recorder = new DataRecorder(folder);
            var sf06 = new SF06(10, 2, 1);
            sf06.Readin(BlockFrame("+00000", "+12000", "+00000", "+00000", "+00000", "+00000", "+00000", "+00000"));
            var time = new UtcTime();
            recorder.RecordAsync(sf06, time).Wait();
            recorder.RecordAsync(sf06, time).Wait();

            string file = Path.Combine(folder, time.GetDateForFileName() + ".YML");
            var lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.Equal("- " + time.GetTimeForWritingToArchive() + " {Radiation: 1, Millivolt: 12}", lines[0]);

            string renamed = folder + "2";
            // After Rename the day's file is looked for under the new folder.
            recorder.Rename(renamed);
            Assert.True(File.Exists(Path.Combine(renamed, time.GetDateForFileName() + ".YML")));
        }

        [Fact]
        public void StormCriteriaSurviveXmlAndApplyByTimeOfDay()
        {
            var criteria = new H24StormsCriteria(
                new TimeOfDayCriteria("00:00", "-300; 200; 300"),
                new TimeOfDayCriteria("00:00", "100"));
            var doc = new XmlDocument();
            // FillXmlElement writes the criteria into the element and the constructor reads them
            // back from it.
            var restored = new H24StormsCriteria(criteria.FillXmlElement(doc.CreateElement("Criteria")));
            Assert.Equal(new double[] { -300, 200, 300 }, restored.Day.Thresholds);
            // 250 lies between the thresholds 200 and 300 and yields 200; -400, below -300, yields
            // null.
            Assert.Equal(200, restored.Apply(250, true));
            Assert.Null(restored.Apply(-400, true));
        }

        [Fact]
        public void ConnectionManagerBuildsTitledLinksFromXml()
        {
            string file = Path.GetTempFileName();
            // Three connections are listed. The one of type Unknown gets no index, so only indexes
            // 0 and 1 exist and manager[2] throws.
            File.WriteAllText(file,
                "<connections>" +
                "<connection type='TCP Client' ip='127.0.0.1' port='5000' title='tcp'/>" +
                "<connection type='Serial Port' name='COM7' rate='1200'>" +
                "<channel index='2'><device title='SF-06' instrument='SF06'/></channel></connection>" +
                "<connection type='Unknown'/>" +
                "</connections>");
            var manager = new ConnectionManager();
            manager.Init(file);

            Assert.IsType<TCPClient>(manager["tcp"]);
            Assert.IsType<CYVENIA.Communication.SerialPort>(manager[1]);
            // A device title looks up the channel that holds it, so both lookups return the same
            // object.
            Assert.Same(manager[1].Channels[2], manager["SF-06"]);
            Assert.Throws<ArgumentOutOfRangeException>(() => manager[2]);
        }
    }
}
