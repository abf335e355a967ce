/*
 * Tests the DAC01 view, its label and its settings dialog. The first test plays the device on a
 * loopback TCP listener: a background task accepts one connection, keeps the view's poll and
 * answers with one framed reply, while the test pumps window messages until the channel's label
 * shows the value. The other tests check the label's colour after a missing value or a storm, and
 * that the dialog refuses an incomplete channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CYVENIA.Communication;
using CYVENIA.Meteo.DAC01;
using CYVENIA.Meteo.DAC01.Properties;
using Xunit;

namespace Tests
{
    public class DAC01Tests
    {
        // TCPClient's frame: 0xAA 0x55, length, channel, data, 5 reserved bytes, CRC-16/MODBUS.
        private static byte[] Frame(byte[] data)
        {
            // The length byte is the data plus 8, the whole frame less the two header and two CRC
            // bytes; a 29-byte reply gives 37, and data over 247 bytes would wrap the byte.
            int length = data.Length + 8;
            var frame = new byte[] { 170, 85, (byte)length, 0, 0 }.Concat(data).Concat(new byte[5]).ToArray();
            int crc = 0xFFFF;
            // The CRC runs from the length byte to the end of the reserved bytes, skipping the
            // 0xAA 0x55 header, and is appended high byte first.
            for (int i = 2; i < frame.Length; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return frame.Concat(new byte[] { (byte)(crc >> 8), (byte)crc }).ToArray();
        }

        private static void PumpUntil(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void PolledSensorsReplyIsShownForItsChannel()
        {
            // Channel 2 is configured before the view is created; the test expects its poll and
            // its Value2 label.
            Settings.Default.Sensors = "2=1\n2_N=Pyranometer\n2_T=61";
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closing = new ManualResetEventSlim();
            string poll = null;
            var device = Task.Run(() =>
            {
                using (var socket = listener.AcceptSocket())
                {
                    var frame = new byte[64];
                    socket.Receive(frame);
                    // The three bytes after the five-byte header, read as the poll text.
                    poll = Encoding.ASCII.GetString(frame, 5, 3);
                    // SF-06 (0x3D), id 2, status ok, 123.4, then temperature, angles, coefficient 12.34.
                    socket.Send(Frame(Encoding.ASCII.GetBytes("=20+01234+215001002001234abcd")));
                    // Keeps the connection open until the test has checked the view, or ten
                    // seconds pass.
                    closing.Wait(10000);
                }
            });
            var view = new DAC01View();
            try
            {
                view.Show();
                view.Connect(new TCPClient(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port));
                var shown = view.Controls.Find("Value2", true)[0];
                PumpUntil(() => shown.Text == "123.4");
                Assert.Equal("?21", poll);
                Assert.Equal("123.4", shown.Text);
            }
            finally
            {
                // Closing stops the polling, as when the program's window closes.
                view.Close();
            }
            // Released only after the view is closed, so the device side does not drop the
            // connection while the view still polls.
            closing.Set();
            device.Wait();
            listener.Stop();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LabelKeepsItsNormalColourAfterAMissingValueOrAStormBeforeTheFirstPaint(bool storm)
        {
            using (var form = new Form())
            {
                var label = new AntiAliasingLabel();
                // Compared below against form.ForeColor, the colour a child control shows when it
                // has none of its own.
                form.Controls.Add(label);
                // A reply timeout before any value came, then a value; or a storm, then its end.
                if (storm) label.Storm = true; else label.SetValue((double?)null);
                form.Show();
                Application.DoEvents();
                if (storm) label.Storm = false; else label.SetValue(123.4);
                Assert.Equal(form.ForeColor, label.ForeColor);
            }
        }

        [Fact]
        public void DialogRefusesAnEnabledChannelWithoutAType()
        {
            using (var dialog = new OctoPiranometerSettingDialog(new Dictionary<string, string> { { "1", "1" }, { "1_N", "Q" }, { "1_T", "60" } }))
            {
                bool alerted = false, openAfterAlert = false;
                // The click blocks in the message box; the second timer closes the box, then looks at the dialog.
                var click = new System.Windows.Forms.Timer { Interval = 200 };
                var look = new System.Windows.Forms.Timer { Interval = 200 };
                // Stops itself first, so the blocking click is made once.
                click.Tick += (s, e) => { click.Stop(); ((Button)dialog.Controls["button1"]).PerformClick(); };
                // This timer may tick before the click; with no box and no alert seen it does
                // nothing. After closing the box, the next tick finds none and records whether the
                // dialog is still open.
                look.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Внимание");
                    if (box != null) { alerted = true; box.Close(); }
                    else if (alerted) { look.Stop(); openAfterAlert = dialog.Visible; dialog.Close(); }
                };
                click.Start();
                look.Start();
                dialog.ShowDialog();
                Assert.True(alerted);
                Assert.True(openAfterAlert);
            }
        }
    }
}
