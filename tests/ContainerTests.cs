/*
 * Drives the meteo container through its own classes: DeviceControlPanel saving and loading
 * init.dat, the scan for module types, restoring a port's handlers from XML, a radiometer storm
 * reaching its channel node and the virtual block's polling round. It depends on process-wide
 * state (the working directory, the private static EntryDirectory of the container's Custom and
 * DataElement's static coordinates), which the constructor points at a new temporary folder and
 * Dispose puts back. Private fields are reached through reflection, and the WinForms tests pump
 * messages or wait with timeouts for the container's replies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CYVENIA;
using CYVENIA.Communication;
using CYVENIA.Meteo.Container;
using CYVENIA.Meteo.D6271;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;
using Xunit;
using Custom = CYVENIA.Meteo.Container.Custom;

namespace Tests
{
    // The container: init.dat, the module scan and the virtual block's polling. Needs DISPLAY.
    // init.dat uses the working directory, hence the collection.
    [Collection("WorkingDirectory")]
    public class ContainerTests : IDisposable
    {
        // A port as the virtual block sees it: records the polls, hands replies back.
        class RecordingHub : Hub
        {
            /// <summary>
            /// Each IWrite call adds one ASCII string, so a test can wait for the next poll with
            /// TryTake and a timeout.
            /// </summary>
            public readonly BlockingCollection<string> Written = new BlockingCollection<string>();
            public override void Open() { }
            public override void Close() { }
            public override void WriteBytes(byte[] data) { }
            public override void Write(byte[] data) { }
            internal override void WriteBytes(byte[] data, int channel) { }
            internal override void Write(byte[] data, int channel) { }
            /// <summary>
            /// Only IWrite records; the polling test expects the virtual block's polls to come this
            /// way and ignores every other write.
            /// </summary>
            public override void IWrite(byte[] data) { Written.Add(Encoding.ASCII.GetString(data)); }
            protected override void DisposeManagedResources() { }
            public override string Name { get { return "Recording"; } }
            /// <summary>
            /// Raises OnPacketReceived as if the payload had arrived on the given channel, 0 unless
            /// one is named.
            /// </summary>
            public void Reply(string payload, int channel = 0) { OnPacketReceived(new Packet(Encoding.ASCII.GetBytes(payload), channel)); }
        }

        // A device that does not answer polls.
        class PlainDevice : IHandler
        {
            public string Name { get; set; }
            /// <summary>
            /// Handlers are dropped on add, so this device never raises Storm.
            /// </summary>
            public event EventHandler<StormEventArgs> Storm { add { } remove { } }
            public void Close() { }
            public XmlElement FillXmlElement(XmlElement xmlElement) { return xmlElement; }
            public void LoadFromElement(XmlElement xmlElement) { }
            public void SetDateTime(IDateTime dateTime) { }
        }

        /// <summary>
        /// Implements IRequest, so the virtual block polls the channel that holds it. The test
        /// expects "?21" for the MAX request "?01" on Nodes[1] and "?50" for the MIN request "?00"
        /// on Nodes[4]: the second character becomes the node's index plus one.
        /// </summary>
        class PolledDevice : PlainDevice, IRequest
        {
            /// <summary>
            /// The polling test passes double.MinValue for a device whose coefficient is not yet
            /// known and 1.5 for one that has it.
            /// </summary>
            public PolledDevice(double coefficient) { Coefficient = coefficient; }
            public int TimeOut { get; set; }
            public int Period { get; set; }
            public bool IsHub { get; set; }
            public Dictionary<string, byte[]> Request { get; } = new Dictionary<string, byte[]> { { "MIN", Encoding.ASCII.GetBytes("?00") }, { "MAX", Encoding.ASCII.GetBytes("?01") } };
            public double Coefficient { get; private set; }
            public byte IdDev { get; set; }
        }

        /// <summary>
        /// The scan keeps classes carrying this attribute; DescribedDevice is the one it should
        /// find in the copied test assembly.
        /// </summary>
        [Descriptor("Тест", null)]
        public class DescribedDevice
        {
        }

        /// <summary>
        /// Taken before the constructor changes them, so Dispose can restore the working directory
        /// and the program's folder.
        /// </summary>
        private readonly string _previousDirectory = Environment.CurrentDirectory;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "container" + Guid.NewGuid().ToString("N"));
        // The folder of the program, where the scan looks for modules: _root too.
        private static readonly FieldInfo EntryDirectory = typeof(Custom).GetField("EntryDirectory", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Read in the field initializer, before the constructor overwrites EntryDirectory with
        /// _root.
        /// </summary>
        private readonly object _programFolder = EntryDirectory.GetValue(null);

        public ContainerTests()
        {
            Directory.CreateDirectory(_root);
            // From here on init.dat and the module files the tests copy are written into this
            // test's own _root.
            Environment.CurrentDirectory = _root;
            EntryDirectory.SetValue(null, _root);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previousDirectory;
            EntryDirectory.SetValue(null, _programFolder);
            Directory.Delete(_root, true);
            // The coordinates are static, so they are set back after every test; 27.57 is also the
            // default the old-settings test expects when init.dat holds none.
            DataElement.Longitude = 27.57M;
            DataElement.Latitude = 53.90M;
            DataElement.Actindex = DataElement.Country = null;
        }

        static void SetHandler(TreeNode node, IHandler handler)
        {
            // iHandler is a private field of LinkTreeElement's base class, hence BaseType; it puts
            // a device on a channel node without loading any module.
            typeof(LinkTreeElement).BaseType.GetField("iHandler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(node, handler);
        }

        [Fact]
        public void SettingsSavedInInitDatComeBackAtLoad()
        {
            var panel = new DeviceControlPanel();
            panel.SetLongLat(-30.75M, 12.5M, "26850", "BY");
            panel.UpdateDateTime(GeographicalLongitude.West);
            panel.TypeOfTime = TypeOfTime.Solar;
            panel.SaveInXml();
            // Overwriting the statics after the save means the assertions below can only pass if
            // LoadGlobalSettings took the values back from init.dat.
            panel.SetLongLat(1, 1, null, null);

            var restored = new DeviceControlPanel();
            restored.LoadFromXml();
            restored.LoadGlobalSettings();
            Assert.Equal(TypeOfTime.Solar, restored.TypeOfTime);
            Assert.Equal(GeographicalLongitude.West, restored.GeographicalLongitude);
            Assert.Equal(new object[] { -30.75M, 12.5M, "26850", "BY" }, new object[] { DataElement.Longitude, DataElement.Latitude, DataElement.Actindex, DataElement.Country });
        }

        [Fact]
        public void OldSettingsWithoutCoordinatesTakeTheDefaultsAndTrueMeansSolar()
        {
            // init.dat is AES-256-encrypted XML; this one has a Global element with only
            // utctime="True" and no coordinates.
            File.WriteAllBytes("init.dat", AesCryptographyService.ToAes256(Encoding.UTF8.GetBytes("<Settings><Global utctime=\"True\"/></Settings>")));
            var panel = new DeviceControlPanel();
            panel.LoadFromXml();
            panel.LoadGlobalSettings();
            // The boolean "True" is read as Solar, not Utc, and the missing side of Greenwich
            // falls back to East.
            Assert.Equal(TypeOfTime.Solar, panel.TypeOfTime);
            Assert.Equal(GeographicalLongitude.East, panel.GeographicalLongitude);
            Assert.Equal(27.57M, DataElement.Longitude);
        }

        [Fact]
        public void SettingsWithoutTheGlobalElementTellItAndStartTheClockInUtc()
        {
            File.WriteAllBytes("init.dat", AesCryptographyService.ToAes256(Encoding.UTF8.GetBytes("<Settings/>")));
            var panel = new DeviceControlPanel();
            panel.LoadFromXml();
            bool told = false;
            // LoadGlobalSettings shows a modal box titled init.dat and blocks; this timer keeps
            // ticking inside that box's message loop, finds it by title, closes it and sets told.
            using (var close = new System.Windows.Forms.Timer { Interval = 200, Enabled = true })
            {
                close.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "init.dat");
                    if (box != null) { told = true; box.Close(); }
                };
                panel.LoadGlobalSettings();
            }
            Assert.True(told);
            var dateTime = (IDateTime)typeof(DeviceControlPanel).GetField("_dateTime", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
            Assert.Equal(TypeOfTime.Utc, dateTime.TimeType);
        }

        [Fact]
        public void SolarShiftTakesArcMinutesAndTheSideOfGreenwichOnce()
        {
            var panel = new DeviceControlPanel();
            // Returns the seconds after ";" in the archive stamp: from a stamp ending in
            // "(3;7320):" the text after ";" is "7320):", and TrimEnd leaves 7320.
            Func<decimal, GeographicalLongitude, int> shift = (longitude, side) =>
            {
                panel.SetLongLat(longitude, 50, null);
                panel.UpdateDateTime(side);
                var dateTime = (IDateTime)typeof(DeviceControlPanel).GetField("_dateTime", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                string stamp = dateTime.GetTimeForWritingToArchive();
                return int.Parse(stamp.Substring(stamp.IndexOf(';') + 1).TrimEnd(')', ':'));
            };
            // 30°30' is 30 * 240 + 30 * 4 = 7320 s of time on either side.
            Assert.Equal(2 * 7320, shift(30.5M, GeographicalLongitude.East) - shift(-30.5M, GeographicalLongitude.West));
        }

        [Fact]
        public void ScanTakesDescribedClassesOfModuleExecutablesBelowTheProgramsFolder()
        {
            // Started from another folder, e.g. by a shortcut.
            Environment.CurrentDirectory = Directory.CreateDirectory("elsewhere").FullName;
            // The test assembly itself serves as the module file, since it holds DescribedDevice.
            string tests = typeof(ContainerTests).Assembly.Location;
            File.Copy(tests, Path.Combine(_root, "CYVENIA.Meteo.DTest.dll"));
            File.Copy(tests, Path.Combine(_root, "CYVENIA.Meteo.Test.exe"));
            // With only these two copies in the program's folder, the scan gives just the
            // container's own VirtualBlock.
            Assert.Equal(new[] { typeof(VirtualBlock) }, Custom.GetTypes());

            Directory.CreateDirectory(Path.Combine(_root, "modules"));
            // The same assembly as an .exe in a subfolder is scanned: its attributed class is
            // listed, its unattributed test class is not, and VirtualBlock stays last.
            File.Copy(tests, Path.Combine(_root, "modules", "CYVENIA.Meteo.DTest.exe"));
            List<string> names = Custom.GetTypes().Select(t => t.FullName).ToList();
            Assert.Contains(typeof(DescribedDevice).FullName, names);
            Assert.DoesNotContain(typeof(ContainerTests).FullName, names);
            Assert.Equal(typeof(VirtualBlock).FullName, names.Last());
        }

        // A port with the interface block restored as at start, in the container's window; the
        // block's module is found in the program's folder.
        static LinkTreeElement RestoredPort(Form main, Hub hub, string channels)
        {
            // Copied under the module's name once per test folder, so a D6271Node handler in the
            // XML finds its module when it is restored.
            if (!File.Exists("CYVENIA.Meteo.D6271.exe"))
                File.Copy(typeof(D6271Node).Assembly.Location, "CYVENIA.Meteo.D6271.exe");
            var port = new LinkTreeElement(hub, new UtcTime());
            D6271ModuleTests.Tree(main).Nodes.Add(port);
            var doc = new XmlDocument();
            doc.LoadXml("<Connection>" + channels + "</Connection>");
            port.LoadFromElement(doc.DocumentElement);
            return port;
        }

        [Fact]
        public void BlockWithoutViewsOnAnInterfaceChannelIsSavedAndRestored()
        {
            using (var main = new Form { IsMdiContainer = true })
            {
                var port = RestoredPort(main, new RecordingHub(), "<Channel index='2'><Handler type='D6271Node'><Parameters period='3000'/></Handler></Channel>");
                XmlElement saved = port.FillXmlElement(new XmlDocument().CreateElement("Connection"));

                var again = RestoredPort(main, new RecordingHub(), saved.InnerXml);
                // index='2' restores into Nodes[1], so channel nodes are numbered from 1.
                Assert.IsType<D6271Node>(again.Nodes[1].Nodes[0]);
                // Saving the restored port gives the same XML as the first save, so the round trip
                // loses nothing.
                Assert.Equal(saved.OuterXml, again.FillXmlElement(new XmlDocument().CreateElement("Connection")).OuterXml);
            }
        }

        [Fact]
        public void StormOfARadiometerOnTheBlockReachesTheContainer()
        {
            using (var main = new Form { IsMdiContainer = true })
            {
                var hub = new RecordingHub();
                var port = RestoredPort(main, hub, "<Channel index='1'><Handler type='D6271Node'><Parameters period='3000'>" +
                    "<Subchannel index='2' type='D6251View' name='A'><Parameters coefficient='10' offset='2' measure='Вт/м²'><Criteria>" +
                    "<Day time='00:00'><Threshold>50</Threshold></Day><Night time='00:00'><Threshold>50</Threshold></Night></Criteria></Parameters></Subchannel>" +
                    "</Parameters></Handler></Channel>");
                var channel = (LinkTreeElement)port.Nodes[0];
                FieldInfo threshold = typeof(LinkTreeElement).GetField("threshold", BindingFlags.NonPublic | BindingFlags.Instance);

                // Subchannel 2 gets 12 mV: (12 - 2) / 10 = 1000 W/m², over the criterion 50.
                hub.Reply("300+00000+00000+12000+00000+00000+00000+00000+000000215", 1);
                // PumpUntil keeps the message loop running until the channel node's private
                // threshold holds 50, the criterion the reading passed; Close then stops the
                // block.
                Assert.True(D6271ModuleTests.PumpUntil(() => (double?)threshold.GetValue(channel) == 50));
                channel.Close();
            }
        }

        [Fact]
        public void VirtualBlockPollsTheChannelsThatHoldPolledDevicesInTurn()
        {
            var hub = new RecordingHub();
            using (var tree = new TreeView())
            {
                tree.CreateControl();
                var port = new LinkTreeElement(hub);
                tree.Nodes.Add(port);
                // The third item of the port's context menu, clicked here, leaves the port with 9
                // child nodes, as the next line checks.
                port.ContextMenuStrip.Items[2].PerformClick();
                Assert.Equal(9, port.Nodes.Count);
                SetHandler(port.Nodes[1], new PolledDevice(double.MinValue));
                // Nodes[3] holds a device without IRequest, so the round goes from Nodes[1]
                // straight to Nodes[4].
                SetHandler(port.Nodes[3], new PlainDevice());
                SetHandler(port.Nodes[4], new PolledDevice(1.5));

                string poll;
                // The round starts with the first polled device; its coefficient is still unknown: MAX.
                Assert.True(hub.Written.TryTake(out poll, 5000));
                Assert.Equal("?21", poll);
                // Answering the first poll lets the block send the next one.
                hub.Reply("=2");
                Assert.True(hub.Written.TryTake(out poll, 1000));
                Assert.Equal("?50", poll);
                // The reply of the last polled device ends the round.
                hub.Reply("=5");
                Assert.False(hub.Written.TryTake(out poll, 500));
                // A closed port is polled no more: the next round would start 2 s after the reply.
                port.Close();
                Assert.False(hub.Written.TryTake(out poll, 2500));
            }
        }

        [Fact]
        public void PortWithoutItsRadiometerViewGetsBackAllItsChannels()
        {
            // Copied under the D627103 module's name so the D625103View handler can be restored
            // from the XML.
            File.Copy(typeof(CYVENIA.Meteo.D627103.D625103View).Assembly.Location, "CYVENIA.Meteo.D627103.exe");
            var hub = new RecordingHub();
            using (var main = new Form { IsMdiContainer = true })
            {
                // A digital pyranometer restored on the port itself takes the hub's channel 1.
                var port = RestoredPort(main, hub, "<Handler type='D625103View' name='A'><Parameters index='1'/></Handler>");
                Assert.Equal(9, hub.Channels.Count);
                // "Удалить"
                port.ContextMenuStrip.Items[port.ContextMenuStrip.Items.Count - 1].PerformClick();
                // Deleting the view takes its handler off the port, and the hub's channel list
                // grows from 9 back to 32.
                Assert.Equal(32, hub.Channels.Count);
            }
        }
    }
}
