/*
 * Joins the 8-channel block to a shown MDI window as the container does: a user control holding
 * the port tree, the block's node in it, and an Emulator link built from Frame. Tests load saved
 * subchannel views into the node, open the emulator and pump messages until the views' texts, the
 * node's own text or its saved XML match.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.D6271;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;
using Xunit;

namespace Tests
{
    // The 8-channel block as the container joins it: an MDI window holding a user control with the
    // port tree, the block's node in that tree. Needs DISPLAY.
    public class D6271ModuleTests
    {
        // Subchannels 2 and 3 carry 12.000 mV; kind '3', SD state '0', temperature 21.5.
        static readonly byte[] Frame = Encoding.ASCII.GetBytes(
            "300" + "+00000+00000+12000+12000+00000+00000+00000+00000" + "0215");

        /// <summary>
        /// Two of the eight subchannels get saved views, with the same coefficient 10 and offset 2
        /// but different measures, so one reading appears in two units.
        /// </summary>
        const string Views =
            "<Unit>" +
            "<Subchannel index='2' type='D6251View' name='A'><Parameters coefficient='10' offset='2' measure='Вт/м²'/></Subchannel>" +
            "<Subchannel index='3' type='D6256View' name='B'><Parameters coefficient='10' offset='2' measure='МДж/м²'/></Subchannel>" +
            "</Unit>";

        // The port tree on its user control, shown in the main window.
        internal static TreeView Tree(Form main)
        {
            // Each call adds a fresh user control and tree to the window, so a second Block on the
            // same window gets a second tree.
            var control = new UserControl { Dock = DockStyle.Fill };
            var tree = new TreeView { Dock = DockStyle.Fill };
            control.Controls.Add(tree);
            main.Controls.Add(control);
            main.Show();
            return tree;
        }

        // Without an SD state callback: the two-argument constructor.
        static D6271Node Block(Form main, ILink link, bool sdState = true)
        {
            // sdState true passes a callback that ignores the SD state; false uses the constructor
            // without one, so the theory covers both.
            var node = sdState ? new D6271Node(link, s => { }, new UtcTime()) : new D6271Node(link, new UtcTime());
            Tree(main).Nodes.Add(node);
            return node;
        }

        internal static bool PumpUntil(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            // Returns the final check rather than asserting, so callers can attach a failure
            // message such as the texts of every open view.
            return done();
        }

        static string Texts(Control control)
        {
            // Recurses through every nested control, one text per line, so a value shown in any
            // child label is found by a plain Contains.
            return control.Text + "\n" + string.Join("\n", control.Controls.Cast<Control>().Select(Texts));
        }

        static XmlElement Unit(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BlockFrameReachesSubchannelViewsInTheirUnits(bool sdState)
        {
            using (var main = new Form { IsMdiContainer = true })
            using (var emulator = new Emulator(Frame, 100))
            {
                var node = Block(main, emulator, sdState);
                node.LoadFromElement(Unit(Views));
                // The node has a child for each of the eight subchannels, not only for the two
                // that have saved views.
                Assert.Equal(8, node.Nodes.Count);
                emulator.Open();

                // (12 mV - 2) / 10 = 1 kW/m² shown as 1000 W/m² and as 3.6 MJ/m².
                string watt = string.Format("{0:0.###} Вт/м²", 1000.0), mj = string.Format("{0:0.###} МДж/м²", 3.6);
                Func<string, bool> shown = s => main.MdiChildren.Any(v => Texts(v).Contains(s));
                // The message lists every window's texts, so a failed run shows what was displayed
                // instead.
                Assert.True(PumpUntil(() => shown(watt) && shown(mj)), string.Join("|", main.MdiChildren.Select(Texts)));
                emulator.Close();
                node.Close();
            }
        }

        [Fact]
        public void ViewOpenedAfterTheClockChangedShowsTheNewClock()
        {
            using (var main = new Form { IsMdiContainer = true })
            using (var emulator = new Emulator(Frame, 100))
            {
                var node = Block(main, emulator);
                // The clock is changed before the views are loaded, so the views are created under
                // solar time.
                node.SetDateTime(new SolarTime(0, 0, GeographicalLongitude.East));
                node.LoadFromElement(Unit(Views));
                emulator.Open();

                // Solar time writes its date with colons, UTC with dashes.
                Assert.True(PumpUntil(() => main.MdiChildren.Any(v => System.Text.RegularExpressions.Regex.IsMatch(Texts(v), @"\d{4}:\d\d:\d\d"))),
                    string.Join("|", main.MdiChildren.Select(Texts)));
                emulator.Close();
                node.Close();
            }
        }

        [Fact]
        public void NodeWithViewsSurvivesXmlRoundTrip()
        {
            using (var main = new Form { IsMdiContainer = true })
            using (var emulator = new Emulator(Frame, 100))
            {
                var first = Block(main, emulator);
                first.LoadFromElement(Unit(Views));
                XmlElement saved = first.FillXmlElement(Unit("<Unit/>"));
                first.Close();

                var second = Block(main, emulator);
                second.LoadFromElement(saved);
                XmlElement again = second.FillXmlElement(Unit("<Unit/>"));

                // Saving, loading and saving again must give identical XML, attribute for
                // attribute.
                Assert.Equal(saved.OuterXml, again.OuterXml);
                var parameters = (XmlElement)again.SelectSingleNode("Subchannel[@index='3']/Parameters");
                Assert.Equal("МДж/м²", parameters.GetAttribute("measure"));
                Assert.Equal("10", parameters.GetAttribute("coefficient"));
                Assert.Equal("D6256View", ((XmlElement)parameters.ParentNode).GetAttribute("type"));
                second.Close();
            }
        }

        [Fact]
        public void SilentPortShowsTimeoutOnTheBlockNode()
        {
            using (var main = new Form { IsMdiContainer = true })
            using (var emulator = new Emulator(Frame, 100))
            {
                // Unlike the other tests the emulator is never opened, so the node gets no frame
                // and reports the receive timeout set just below in its text.
                var node = Block(main, emulator);
                emulator.SetTimeoutInterval(50);
                string expected = "6271.05.00.000: " + new ReceiveTimeoutException().Message;
                Assert.True(PumpUntil(() => node.Text == expected), node.Text);
                emulator.SetTimeoutInterval(System.Threading.Timeout.Infinite);
                node.Close();
            }
        }
    }
}
