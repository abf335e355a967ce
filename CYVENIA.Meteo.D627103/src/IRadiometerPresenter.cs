/*
 * Drives one radiometer on a link. It reads timing settings from XML, polls the device from a
 * timer when it is the first device on a serial port, and on each received packet decodes the data
 * into the instrument, records it in the background and updates the view. LoadFromElement must run
 * before polling starts, because in descriptor mode "R" it sets up the timer or the link timeout.
 * The timer callback and PacketReceived share the link, the instrument and the date-time source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using static CYVENIA.Meteo.D627103.Custom;
using Timer = System.Threading.Timer;
namespace CYVENIA.Meteo.D627103
{
    class IRadiometerPresenter : DevicePresenter
    {
        RadiometerInterface iView;
        SFA8 instrument;
        protected override H24StormsCriteria Criteria 
        {
            get => criteria;
            set => criteria = value; 
        }
        /// <summary>
        /// The field is static, so setting Criteria on any presenter changes it for every presenter
        /// of this class.
        /// </summary>
        static H24StormsCriteria criteria = new H24StormsCriteria(new TimeOfDayCriteria("06:00", ""), new TimeOfDayCriteria("18:00", ""));
        Timer timer;
        NumberOfDeviceOnSerialPort numberOfDeviceOnSerialPort;
        /// <summary>
        /// Only the parameterless ResetTimer uses interval; polling uses period, and the link wait
        /// uses timeOut.
        /// </summary>
        const int defaultInterval = 20000;
        const int minInterval = 1000;
        int interval = defaultInterval;
        int timeOut = minInterval;
        int period = minInterval * 2;
        CYVENIA.Meteo.Service.DateAndTime.IDateTime _dateTime;
        /// <summary>
        /// The value types here matter: TryParseElement picks its parser from them, and
        /// LoadFromElement casts timeout and period back to int.
        /// </summary>
        Dictionary<string, object> PARAMS = new Dictionary<string, object>()
        {
            { "timeout", minInterval },
            { "period", minInterval * 2 },
            { "index", (byte) 0}
        };
        
        public IRadiometerPresenter(string name, RadiometerInterface iView, SFA8 instrument, ILink iLink)
            : base(name, iLink, new Descriptor(iView.GetType()))
        {
            this.instrument = instrument;
            this.iView = iView;
            iView.SetData(instrument.Coefficient, instrument.Offset);
        }

        public IRadiometerPresenter(string name, RadiometerInterface iView, 
            SFA8 instrument, ILink iLink, NumberOfDeviceOnSerialPort  numberOfDeviceOnSerialPort,
            CYVENIA.Meteo.Service.DateAndTime.IDateTime dateTime)
            : this(name, iView, instrument, iLink)
        {
            this.numberOfDeviceOnSerialPort = numberOfDeviceOnSerialPort;
            _dateTime = dateTime;
        }

        public override void LoadFromElement(XmlElement xmlElement)
        {
            if(xmlElement != null)
            {
                // Attributes that are missing or unparsable keep their previous values.
                PARAMS = TryParseElement(xmlElement, PARAMS);
                timeOut = (int)PARAMS["timeout"];
                period = (int)PARAMS["period"];
            }
            base.LoadFromElement(xmlElement);
            // Only mode "R" polls. The first device on the port owns the timer and waits timeOut
            // for replies, the last device only sets a link timeout of period, and other positions
            // change nothing.
            switch (descriptor.R)
            {
                case "R":
                    if (numberOfDeviceOnSerialPort == NumberOfDeviceOnSerialPort.FirstDevice)
                    {
                        SetTimer(period);
                        iLink.SetTimeoutInterval(timeOut);
                    }
                    else if (numberOfDeviceOnSerialPort == NumberOfDeviceOnSerialPort.LastDevice)
                    {
                        iLink.SetTimeoutInterval(period);
                    }
                    break;
                default:
                    break;
            }
        }

        public void Close()
        {
            StopTimer();
            base.Close();
        }

        public double Coefficient { get => instrument.Coefficient; }

        public void SetDateTime(CYVENIA.Meteo.Service.DateAndTime.IDateTime dateTime)
        {
            _dateTime = dateTime;
        }

        protected override void PacketReceived(object sender, ReceiveEventArgs e)
        {
            try
            {
                instrument.Readin(e.Packet.Data);
                // Recording runs as a separate task that is not awaited, so its exceptions do not
                // reach the catch blocks below.
                Task.Run(async () => await recorder.RecordAsync(instrument, _dateTime));
                iView.SetData(instrument.Measuring.Radiation, instrument.Coefficient, _dateTime.DateTime, "Исправен");
                iView.SetTime(_dateTime.GetTime());

            }
            catch (ReceiveTimeoutException exc)
            {
                // On a receive timeout the view gets null values, the local time and the exception
                // text.
                iView.SetData(null, null, DateTime.Now, exc.Message);
            }
            catch (Exception exc)
            {
                iView.Status = exc.Message;
            }
            finally
            {
                // This runs after success and after failure alike. For a non-hub view with a
                // positive id, the link timeout becomes 60000 ms.
                if (descriptor.R == "R" && !iView.IsHub && iView.IdDev > 0)
                {
                    iLink.SetTimeoutInterval(minInterval * 60);
                }
            }

        }

        private SFA8 filtrQueue(SFA8 curInstr)
        {
            SFA8 result = curInstr;
            // Pads the queue to five samples with the current reading, then takes a trimmed mean.
            // For the samples 1, 2, 3, 4, 10, the result is (20 - 10 - 1) / 3 = 3. The dequeue
            // leaves four samples, so each call adds exactly one.
            while (queue.Count < 5)
            {
                queue.Enqueue(curInstr.Millivolt);
            }
            double r = (queue.Sum() - queue.Max() - queue.Min()) / 3;
            // result is the same object as curInstr, so the passed instrument itself is
            // overwritten.
            result.Readin(r);
            queue.Dequeue();
            return result;
        }

        protected Queue<double> queue = new Queue<double>();


        public void ShowPropertiesDialog()
        {
            // The new values are held only in memory; the timer picks up the new period at its
            // next callback.
            IRadiometerSettingDialog iRadiometerSetting = new IRadiometerSettingDialog(period, timeOut)
            {
                Text = Text,
            };
            if (iRadiometerSetting.ShowDialog() == DialogResult.OK)
            {
                period = iRadiometerSetting.Period;
                timeOut = iRadiometerSetting.TimeOut;
            }
        }

        public override XmlElement FillXmlElement(XmlElement xmlElement)
        {
            xmlElement.SetAttribute("coefficient", instrument.Coefficient.ToString());
            xmlElement.SetAttribute("offset", instrument.Offset.ToString());
            xmlElement.SetAttribute("timeout", timeOut.ToString());
            xmlElement.SetAttribute("period", period.ToString());
            xmlElement.SetAttribute("index", iView.IdDev.ToString());
            return base.FillXmlElement(xmlElement);
        }

        #region timer  TEST

        protected void SetTimer(int _period)
        {
            // The timer is created without a schedule; ResetTimer then starts it, using period as
            // both the due time and the interval.
            timer = new Timer(TimerCallback);

            // A separate one-shot timer calls TimerCallback once after 200 ms.
            new Timer(TimerCallback, null, 200, -1);
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss:fff"));
            ResetTimer(_period);

        }

        protected void ResetTimer(int _interval)
        {
            // Before SetTimer runs, timer is null and these calls do nothing.
            if (timer != null)
                timer.Change(_interval, _interval);
        }

        protected void ResetTimer()
        {
            if (timer != null)
                timer.Change(interval, interval);
        }

        public void StopTimer()
        {
            if (timer != null)
                timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void TimerCallback(Object state)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss:fff"));
            switch (descriptor.R)
            {
                case "R":
                    if (numberOfDeviceOnSerialPort == NumberOfDeviceOnSerialPort.FirstDevice)
                    {
                        byte index = iView.IdDev;
                        if (index > 0)
                        {
                            byte[] cmd = iView.Request["MIN"];
                            // A coefficient equal to Double.MinValue selects the "MAX" request
                            // instead of "MIN".
                            if (instrument.Coefficient == Double.MinValue)
                                cmd = iView.Request["MAX"];
                            // Writes the device index as an ASCII character code, so index 3
                            // becomes 51, the character '3'.
                            cmd[1] = (byte)(index + 48);
                            iLink.IWrite(cmd);

                            // After each request the reply timeout is set again and the next
                            // request is scheduled one period later.
                            iLink.SetTimeoutInterval(timeOut);
                            ResetTimer(period);
                            Console.Write($" {DateTime.Now}.{DateTime.Now.Millisecond} ");
                            Console.WriteLine($"TimerCallback port {iLink} chanell {index}");
                        }
                    }
                    break;
                default:
                    break;
            }

        }
        #endregion
        public override void RunChartViewer(string parameter)
        {
            parameter = parameter + _dateTime.GetParametersForCommandLine();
            base.RunChartViewer(parameter);
        }

        public override void RunReportViewer()
        {
            // Passes the quoted recorder path, the quoted archive name and the date-time
            // parameters to the report program.
            string arg = string.Format(@"""{0}"" ""ActinometryArchive"" {1} ", recorder.Path, _dateTime.GetParametersForCommandLine());
            System.Diagnostics.Process.Start("UniReport.exe", arg);
        }
    }
}
