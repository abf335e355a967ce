/*
 * Drives the D627103 module's views and block node through a recording link that keeps every poll
 * the presenter writes and feeds replies back as received packets. Most tests show a view, pump
 * window messages until the awaited text appears, then check labels, events or the XML written
 * back. Views are closed or disposed in finally blocks so a failed assertion does not leave a
 * window open.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.D627103;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;
using Xunit;

namespace Tests
{
    public class D627103ModuleTests
    {
        // A port's channel as the presenter sees it: records the polls, hands replies back.
        class RecordingLink : Link, ILink
        {
            /// <summary>
            /// Thread-safe queue of polls as ASCII text, so polls added by IWrite on another thread
            /// are taken by NextPoll in the order they were written.
            /// </summary>
            public readonly BlockingCollection<string> Polls = new BlockingCollection<string>();
            public override string Name { get { return "Recording"; } }
            public override string ToString() { return "Recording"; }
            public void Write(byte[] data) { }
            public void WriteBytes(byte[] data) { }
            /// <summary>
            /// Only this write path is recorded; Write and WriteBytes drop their data, so a poll
            /// sent through them would never reach NextPoll.
            /// </summary>
            public void IWrite(byte[] data) { Polls.Add(Encoding.ASCII.GetString(data)); }
            public void Reply(string payload) { OnPacketReceived(new Packet(Encoding.ASCII.GetBytes(payload), 1)); }
        }

        /// <summary>
        /// One reply shared by two tests; the assertions show the view reads 85.3 radiation and a
        /// 12.34 coefficient from it.
        /// </summary>
        const string LongReply = "=10+00853+215010-05001234abcd";

        /// <summary>
        /// Wraps raw attribute text in a Parameters element; an empty string gives a bare element,
        /// which the tests pass to FillXmlElement as a blank target.
        /// </summary>
        static XmlElement Parameters(string attributes)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Parameters " + attributes + "/>");
            return doc.DocumentElement;
        }

        static string Shown(Form view, string label) { return view.Controls.Find(label, true)[0].Text; }

        // Pumps the window's messages: the view hands the link thread's values over with BeginInvoke.
        static void WaitFor(Func<bool> condition)
        {
            // Five-second deadline; the condition is checked once more in the assertion, so a
            // condition met just at the deadline still passes.
            DateTime stop = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < stop)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        static string NextPoll(RecordingLink link)
        {
            string poll = null;
            // The poll != null check keeps the assertion's second evaluation of the condition from
            // taking, and losing, a further poll once one has been taken.
            WaitFor(() => poll != null || link.Polls.TryTake(out poll));
            return poll;
        }

        [Fact]
        public void AlonePyranometerPollsMaxThenMinAndShowsTheReply()
        {
            var link = new RecordingLink();
            var view = new D625103View("test", link, Parameters("period=\"1000\" index=\"1\""), 1, NumberOfDeviceOnSerialPort.FirstDevice, new LocalTime());
            view.Show();
            try
            {
                // The first poll, before any reply, is '?11'; once the reply's coefficient is
                // known the next one is '?10'.
                Assert.Equal("?11", NextPoll(link));
                // The values are read before the next poll: a reply that comes before the poll has
                // set its short timeout is cleared by that timeout.
                link.Reply(LongReply);
                WaitFor(() => Shown(view, "coefficientLabel") == "12.34");
                Assert.Equal("85.3", Shown(view, "radiationLabel"));
                Assert.Equal("Исправен", Shown(view, "statusLabel"));
                // The container's block reads the same coefficient to pick MIN.
                Assert.Equal(12.34, ((IRequest)view).Coefficient);
                Assert.Equal("?10", NextPoll(link));
            }
            finally
            {
                view.Close();
            }
        }

        [Fact]
        public void UnansweredPollClearsTheValuesAndShowsTheTimeout()
        {
            var link = new RecordingLink();
            var view = new D626503View("test", link, Parameters("period=\"2000\" timeout=\"300\" index=\"1\""), 1, NumberOfDeviceOnSerialPort.FirstDevice, new LocalTime());
            view.Show();
            try
            {
                // A reply gives the link a long timeout; the next poll sets the short one again.
                NextPoll(link);
                link.Reply(":10+00853+215010-05001234abcd");
                WaitFor(() => Shown(view, "radiationLabel") == "85.3");
                NextPoll(link);
                // The expected status is read from a new exception's Message, so the test follows
                // whatever text that exception carries.
                string timeout = new ReceiveTimeoutException().Message;
                WaitFor(() => Shown(view, "statusLabel") == timeout);
                Assert.Equal("----", Shown(view, "radiationLabel"));
                Assert.Equal("----", Shown(view, "coefficientLabel"));
            }
            finally
            {
                view.Close();
            }
        }

        [Fact]
        public void ValueReachingASavedStormCriterionRaisesTheStormAlarm()
        {
            var doc = new XmlDocument();
            // Day and night criteria both start at 00:00 with threshold 50, so either way the
            // threshold is 50, which the 85.3 from LongReply reaches.
            doc.LoadXml("<Parameters period=\"60000\" index=\"1\"><Criteria><Day time=\"00:00\"><Threshold>50</Threshold></Day>" +
                "<Night time=\"00:00\"><Threshold>50</Threshold></Night></Criteria></Parameters>");
            var link = new RecordingLink();
            var view = new D625103View("test", link, doc.DocumentElement, 1, NumberOfDeviceOnSerialPort.FirstDevice, new LocalTime());
            StormEventArgs storm = null;
            ((IHandler)view).Storm += (s, e) => storm = e;
            view.Show();
            try
            {
                link.Reply(LongReply);
                WaitFor(() => storm != null);
                Assert.Equal(50, storm.Criterion);
                // The criterion must also come back out when the view writes its parameters, not
                // only be used in memory.
                Assert.Contains("<Threshold>50</Threshold>", view.FillXmlElement(Parameters("")).OuterXml);
            }
            finally
            {
                view.Close();
            }
        }

        [Fact]
        public void BlockNodeOpensTheSavedSubchannelView()
        {
            using (var main = new Form { IsMdiContainer = true })
            {
                var node = new D627103Node(new RecordingLink());
                // Tree shows the MDI window and returns its tree; the node joins it before loading
                // its saved views.
                D6271ModuleTests.Tree(main).Nodes.Add(node);
                var saved = new XmlDocument();
                saved.LoadXml("<Unit><Subchannel index='2' type='D625103View' name='A'><Parameters period='3000'/></Subchannel></Unit>");
                node.LoadFromElement(saved.DocumentElement);
                Assert.IsType<D625103View>(Assert.Single(main.MdiChildren));
                Assert.Equal("3000", node.FillXmlElement(Parameters("")).SelectSingleNode("Subchannel[@index='2']/Parameters/@period").Value);
                node.Close();
            }
        }

        [Fact]
        public void ViewParametersSurviveTheXmlRoundTrip()
        {
            var link = new RecordingLink();
            var first = new D625603View("test", link, Parameters("timeout=\"700\" period=\"3000\" index=\"3\""), 1, NumberOfDeviceOnSerialPort.One, new LocalTime());
            XmlElement saved = first.FillXmlElement(Parameters(""));
            // Built from the first view's output, so any attribute FillXmlElement does not write
            // would be missing here.
            var second = new D625603View("test", link, saved, 1, NumberOfDeviceOnSerialPort.One, new LocalTime());
            XmlElement again = second.FillXmlElement(Parameters(""));
            try
            {
                // IdDev is taken from the index attribute, 3 here.
                Assert.Equal(3, ((IRequest)second).IdDev);
                Assert.Equal("700", again.GetAttribute("timeout"));
                Assert.Equal("3000", again.GetAttribute("period"));
                Assert.Equal("3", again.GetAttribute("index"));
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
        }
    }
}
