/*
 * Tree node for the eight-channel block: it builds eight subchannel links over one device link,
 * adds a child node for each in the same order, and listens to the link's packets. Each packet is
 * checked and the SD card state goes to an optional callback. Child node texts are refreshed
 * through the tree's BeginInvoke, and the packet is handed to each subchannel it covers. Layout is
 * saved and restored per child by index. Storm events from child windows are raised again from
 * this node. Close detaches it from the link.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    [Descriptor("Блок электронный 8-канальный", null)]
    public class D6271Node : TreeNode, IHandler
    {
        /// <summary>
        /// The interface name maps to TreeNode.Name, not to the displayed Text.
        /// </summary>
        string IHandler.Name { get => Name; set => Name = value; }

        public D6271Node(ILink iLink, IDateTime dateTime)
        {
            Text = title;
            this.iLink = iLink;
            _dateTime = dateTime;

            SubchannelList = new D6271SubchannelList(iLink);
            foreach (D6251Subchannel item in SubchannelList)
            {
                // Nodes[i] wraps subchannel i. The index-based load and the packet loop both
                // depend on this.
                Nodes.Add(new D6251NodeSubchannel(item, dateTime));
            }

            // Subscribed last, after all eight children exist, because the handler indexes Nodes
            // up to 7.
            iLink.PacketReceived += PacketReceived;
        }

        public D6271Node(ILink iLink, Action<string> SetSdState, IDateTime dateTime) : this(iLink, dateTime)
        {
            this.SetSdState = SetSdState;
        }

        private static readonly string title = "6271.05.00.000";
        private Action<string> SetSdState;
        private ILink iLink;
        private D6271SubchannelList SubchannelList;

        private string _sdState = string.Empty;
        private IDateTime _dateTime;

        /// <summary>
        /// Reads the node text; assigned values are ignored.
        /// </summary>
        public string Title { get => Text; set { } }

        public void LoadFromElement(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // Searches all descendants, not only direct children.
                XmlNodeList xmlNodeList = xmlElement.GetElementsByTagName("Subchannel");
                foreach (XmlElement item in xmlNodeList)
                {
                    // Entries whose index does not parse are skipped. A parsed index outside 0 to
                    // 7 makes Nodes throw.
                    if (int.TryParse(item.GetAttribute("index"), out int index))
                    {
                        ((D6251NodeSubchannel)Nodes[index]).LoadFromElement(item);
                    }
                }
            }
        }
        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            foreach (D6251NodeSubchannel item in Nodes)
            {
                XmlElement element = item.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Subchannel"));
                if (element != null)
                {
                    xmlElement.AppendChild(element);
                }
            }

            // Returns null when no child wrote anything and the element was empty to begin with.
            return xmlElement.ChildNodes.Count > 0 ? xmlElement : null;
        }

        private void InvokeText(string text)
        {
            // The check avoids queueing a change when the text already matches. With no tree the
            // text is left unchanged.
            if (Text != text)
            {
                this.TreeView?.BeginInvoke((MethodInvoker)delegate { Text = text; });
            }
        }

        /// <summary>
        /// Matches the eight entries of D6271SubchannelList.
        /// </summary>
        private const int SubchannelCount = 8;
        private void PacketReceived(object sender, ReceiveEventArgs e)
        {
            try
            {
                byte[] packet = new byte[e.Packet.Data.Length];
                Array.Copy(e.Packet.Data, packet, packet.Length);

                // The data holds 7 fixed bytes plus 6 per subchannel. A 55-byte packet gives (55 -
                // 7) / 6 = 8, a 19-byte one gives 2, and anything under 13 bytes gives 0 or less.
                int numberOfSubchannels = (packet.Length - 7) / 6;
                // Only three first-byte values are accepted; any other sets an error text on this
                // node. An empty packet throws here and ends in the catch below.
                if (packet[0] == 0x33 || packet[0] == 0x30 || packet[0] == 0x73)
                {
                    // A packet shorter than 3 bytes makes this call throw, and the catch turns
                    // that into node text.
                    string temperature = System.Text.Encoding.Default.GetString(packet, packet.Length - 3, 3);

                    // Byte 1 selects the state; a value the switch does not list gives an empty
                    // string.
                    _sdState = GetSdState(packet);
                    // SetSdState is set only by the three-argument constructor; with the other
                    // constructor there is no one to show the state to.
                    SetSdState?.Invoke(_sdState);

                    for (int i = 0; i < SubchannelCount; i++)
                    {
                        // Each iteration gets its own copy, so each queued delegate writes its own
                        // node, not the one for the loop variable's final value.
                        int index = i;
                        string text = "";
                        // Children beyond the count in the packet get empty text and no packet. A
                        // count above 8 is capped by the loop.
                        if (i < numberOfSubchannels)
                        {
                            Descriptor descriptor = ((D6251NodeSubchannel)Nodes[i]).GetDescriptor();
                            // The list is one-based, hence i + 1 for child i. Every packet
                            // rewrites the text with the descriptor label, for example "Subchannel
                            // 0 - T (L)".
                            text = SubchannelList[i + 1].Name;
                            if (descriptor.Title.Length > 0)
                            {
                                text += string.Format(" - {0} ({1})", descriptor.Title, descriptor.Label);
                            }
                            ((D6251Subchannel)SubchannelList[i + 1]).OnSubchannelPacketReceived(e.Packet);
                        }

                        // The node must be in a tree here; otherwise the exception lands in the
                        // catch below.
                        this.TreeView.BeginInvoke((MethodInvoker)delegate { Nodes[index].Text = text; });
                    }
                }
                else
                {
                    InvokeText(string.Format("{0}: {1}", title, "Не верный источник данных."));
                }
            }
            catch (Exception ex)
            {
                // Any exception while handling a packet, including one from a short packet, is
                // shown as this node's text instead of going back to the link.
                InvokeText(string.Format("{0}: {1}", title, ex.Message));
            }
        }

        private string GetSdState(byte[] data)
        {
            switch (data[1])
            {
                case 0x30: return "Исправен";
                case 0x31: return "Включена индикация";
                case 0x32: return "Ошибка SD_card: Карта отсутствует или стоит защита от записи";
                case 0x34: return "Карта заполнена: для сохранения данных осталось меньше суток";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Guards changes to storm_event made by add and remove.
        /// </summary>
        private readonly object event_lock = new object();
        private EventHandler<StormEventArgs> storm_event;
        public event EventHandler<StormEventArgs> Storm
        {
            add { lock (event_lock) storm_event += value; }
            remove { lock (event_lock) storm_event -= value; }
        }

        /// <summary>
        /// Child subchannel nodes call this when their window reports a storm.
        /// </summary>
        protected internal virtual void OnStorm(double? criterion)
        {
            // Copying to a local means a handler removed on another thread between the check and
            // the call cannot leave a null delegate to invoke.
            EventHandler<StormEventArgs> e = storm_event;
            e?.Invoke(this, new StormEventArgs(criterion));
        }

        public void Close()
        {
            // Unsubscribing first stops packets from reaching children that are about to be
            // cleared.
            iLink.PacketReceived -= PacketReceived;
            foreach (D6251NodeSubchannel item in Nodes)
            {
                item.Close();
            }
            Nodes.Clear();
            this.Remove();
        }

        public void SetDateTime(IDateTime dateTime)
        {
            foreach (D6251NodeSubchannel node in Nodes)
            {
                node.UpdateDateTime(dateTime);
            }
            _dateTime = dateTime;
        }
    }
}
