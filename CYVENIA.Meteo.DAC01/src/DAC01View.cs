using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.DAC01
{
    /// <summary>
    /// Main window: for each enabled channel its sensor's name and latest value. The channel's
    /// SFA8 sensor (id = channel number) is polled on the chosen serial port, one channel a tick.
    /// </summary>
    public class DAC01View : Form
    {
        private ComboBox ports;
        private Button settings;
        private TableLayoutPanel table;
        private Timer timer;
        private Hub hub;
        /// <summary>
        /// The channels' setting as OctoPiranometerSettingDialog edits it: "n", "n_N", "n_T".
        /// </summary>
        private Dictionary<string, string> setting;
        private Dictionary<string, SFA8> sensors = new Dictionary<string, SFA8>();
        private Dictionary<string, AntiAliasingLabel> values = new Dictionary<string, AntiAliasingLabel>();
        private int next = 0;

        public DAC01View()
        {
            InitializeComponent();
            ports.Items.AddRange(SerialPort.GetPortNames().ToArray());
            ShowSensors(LoadSetting());
        }

        /// <summary>
        /// The setting kept in Properties.Settings as "key=value" lines; channels 1-9 off when
        /// none is kept yet.
        /// </summary>
        internal static Dictionary<string, string> LoadSetting()
        {
            string kept = Properties.Settings.Default.Sensors;
            if (string.IsNullOrEmpty(kept))
            {
                var setting = new Dictionary<string, string>();
                for (int i = 1; i <= 9; i++)
                {
                    setting[i.ToString()] = "0";
                    setting[i + "_N"] = "";
                    setting[i + "_T"] = "60";
                }
                return setting;
            }
            return kept.Split('\n').Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
        }

        internal static void SaveSetting(Dictionary<string, string> setting)
        {
            Properties.Settings.Default.Sensors = string.Join("\n", setting.Select(p => p.Key + "=" + p.Value));
            Properties.Settings.Default.Save();
        }

        private void ShowSensors(Dictionary<string, string> setting)
        {
            this.setting = setting;
            sensors.Clear();
            values.Clear();
            table.Controls.Clear();
            foreach (string key in setting.Keys.Where(k => !k.Contains("_") && setting[k] == "1"))
            {
                var value = new AntiAliasingLabel { Name = "Value" + key, AutoSize = true };
                table.Controls.Add(new Label { Text = setting[key + "_N"], AutoSize = true });
                table.Controls.Add(value);
                sensors[key] = new SFA8(Custom.ByteTryParse(setting[key + "_T"], 62), byte.Parse(key));
                values[key] = value;
            }
        }

        /// <summary>
        /// Takes the link the sensors are polled on, in place of the one before.
        /// </summary>
        internal void Connect(Hub link)
        {
            Disconnect();
            hub = link;
            hub.PacketReceived += PacketReceived;
            hub.Open();
            timer.Start();
        }

        private void Disconnect()
        {
            timer.Stop();
            if (hub != null)
            {
                hub.PacketReceived -= PacketReceived;
                hub.Dispose();
            }
        }

        /// <summary>
        /// Polls the next enabled channel: the long request (MAX) until its sensor's coefficient
        /// is known, then the short one (MIN).
        /// </summary>
        private void Poll(object sender, EventArgs e)
        {
            if (sensors.Count == 0) return;
            next = (next + 1) % sensors.Count;
            SFA8 sensor = sensors.Values.ElementAt(next);
            hub.IWrite(new byte[] { (byte)'?', (byte)('0' + sensor.ID), (byte)(sensor.Coefficient == double.MinValue ? '1' : '0') });
        }

        private void PacketReceived(object sender, ReceiveEventArgs e)
        {
            // Packets come on the link's thread; they are decoded and shown on the window's.
            BeginInvoke((Action)(() => ShowPacket(e)));
        }

        private void ShowPacket(ReceiveEventArgs e)
        {
            Packet packet;
            try
            {
                packet = e.Packet;
            }
            catch (Exception)
            {
                // A reply timeout or a link error: no channel has a current value.
                foreach (AntiAliasingLabel value in values.Values)
                    value.SetValue((double?)null);
                return;
            }
            // A bad checksum gives channel -1; the second byte is the sensor's id.
            string key = packet.Data.Length > 1 ? ((char)packet.Data[1]).ToString() : "";
            if (packet.Channel < 0 || !sensors.ContainsKey(key)) return;
            try
            {
                sensors[key].Readin(packet.Data);
                values[key].SetValue(sensors[key].Measuring.Radiation);
            }
            catch (ArgumentOtherDeviceException)
            {
                // The sensor is of another type than the one set for its channel.
                values[key].SetValue((double?)null);
            }
        }

        /// <summary>
        /// Opens the dialog on a copy of the setting; on OK keeps the new one and lists it.
        /// </summary>
        private void ShowSettingsDialog(object sender, EventArgs e)
        {
            var dialog = new OctoPiranometerSettingDialog(new Dictionary<string, string>(setting));
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                SaveSetting(dialog.Setting);
                ShowSensors(dialog.Setting);
            }
        }

        private void PortSelected(object sender, EventArgs e)
        {
            Connect(new SerialPort((string)ports.SelectedItem, 1200));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Disconnect();
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.ports = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            this.settings = new Button { Text = "Настройки датчиков", AutoSize = true, Dock = DockStyle.Right };
            var top = new Panel { Dock = DockStyle.Top, Height = 30 };
            this.table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            this.timer = new Timer { Interval = 1000 };
            this.ports.SelectedIndexChanged += PortSelected;
            this.settings.Click += ShowSettingsDialog;
            this.timer.Tick += Poll;
            top.Controls.Add(this.ports);
            top.Controls.Add(this.settings);
            this.Controls.Add(this.table);
            this.Controls.Add(top);
            this.ClientSize = new Size(400, 300);
            this.Text = "DAC01";
        }
    }
}
