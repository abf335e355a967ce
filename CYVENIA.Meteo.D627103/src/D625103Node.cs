/*
 * Shows one device in a tree, with one child node per subchannel built from a list that shares the
 * given link. Packets from the link go to every subchannel only if their first byte is '3', '0' or
 * 's'. The node's text shows either the bare title or the title with an error. XML settings are
 * saved and loaded per subchannel, matched by position. Close undoes the link subscription and
 * takes the node out of the tree.
 */
using System;
using System.Windows.Forms;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;
using System.Xml;
using CYVENIA.Communication;

using System.Text;

namespace CYVENIA.Meteo.D627103
{
    public class D625103Node : TreeNode, IHandler
    {
        static readonly string title = "6251.02.50.000";
        ILink iLink;

        D625103SubchannelList SubchannelList;

        /// <summary>
        /// IHandler's Name reads and writes TreeNode.Name.
        /// </summary>
        string IHandler.Name { get { return Name; } set { Name = value; } }
        IDateTime _dateTime;

        event EventHandler<StormEventArgs> storm_event;
        readonly object event_lock = new object();

        public D625103Node(ILink iLink)
        {
            this.Text = title;

            this.iLink = iLink;

            // Child nodes are added in list order, so Nodes[index] in LoadFromElement refers to
            // the same subchannel.
            foreach (D625103Subchannel item in SubchannelList = new D625103SubchannelList(iLink))
                this.Nodes.Add(new D625103NodeSubchannel(item, _dateTime));

            // The link is subscribed only after the subchannels exist, so each packet finds them
            // ready.
            iLink.PacketReceived += PacketReceived;
        }

        /// <summary>
        /// The setter ignores its value, so the title stays fixed.
        /// </summary>
        public string Title { get { return Text; } set { } }

        #region Работа с XML

        public void LoadFromElement(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                foreach (XmlElement xmlElementSession in xmlElement.GetElementsByTagName("Subchannel"))
                {
                    int index;

                    if (int.TryParse(xmlElementSession.GetAttribute("index"), out index))
                        ((D625103NodeSubchannel)Nodes[index]).LoadFromElement(xmlElementSession);
                }
            }
        }

        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            foreach (D625103NodeSubchannel nodeSubchannel in this.Nodes)
            {
                // A subchannel with nothing to save returns null and is skipped.
                XmlElement xmlElementSession = nodeSubchannel.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Subchannel"));

                if (xmlElementSession != null) xmlElement.AppendChild(xmlElementSession);
            }

            // If no child element ends up on xmlElement, null is returned.
            return xmlElement.ChildNodes.Count > 0 ? xmlElement : null;
        }

        #endregion

        void InvokeText(string text)
        {
            // The text change is queued on the TreeView's thread, and only if the text differs. A
            // node that is not in a tree is never updated.
            if (Text != text) TreeView?.BeginInvoke(new MethodInvoker(() => Text = text));
        }

        void PacketReceived(object sender, ReceiveEventArgs e)
        {
            try
            {
                // An empty packet makes bytes[0] throw, and the catch below shows that exception's
                // message in the node text.
                byte[] bytes = new byte[e.Packet.Data.Length];

                Array.Copy(e.Packet.Data, bytes, bytes.Length);

                if (bytes[0] == '3' || bytes[0] == '0' || bytes[0] == 's')
                {
                    string md = Encoding.Default.GetString(bytes, bytes.Length - 3, 3);

                    foreach (D625103Subchannel item in SubchannelList) item.OnSubchannelPacketReceived(e.Packet);

                    InvokeText(title);
                }
                else
                {
                    InvokeText(string.Format("{0}: {1}", title, "Не верный источник данных."));
                }
            }
            catch (Exception ex)
            {
                InvokeText(string.Format("{0}: {1}", title, ex.Message));
            }

        }

        #region Storm & IDateTime

        /// <summary>
        /// Возникает при первом обнаружении неблагоприятного условия.
        /// </summary>
        public event EventHandler<StormEventArgs> Storm
        {
            // The lock keeps concurrent subscribe and unsubscribe calls from losing a handler.
            add { lock (event_lock) storm_event += value; }
            remove { lock (event_lock) storm_event -= value; }
        }

        /// <summary>
        /// Генерирует событие Storm.
        /// </summary>
        protected virtual void OnStorm(double criterion)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            EventHandler<StormEventArgs> handler = storm_event;

            if (handler != null) handler(this, new StormEventArgs(criterion));
        }

        #endregion

        public void Close()
        {
            // Unsubscribing first stops packets from reaching subchannels while they are being
            // closed.
            iLink.PacketReceived -= PacketReceived;

            foreach (D625103NodeSubchannel item in this.Nodes) item.Close();

            Nodes.Clear();

            Remove();
        }

        public void SetDateTime(IDateTime dateTime)
        {
            _dateTime = dateTime;

            // Stores the clock and passes it to each existing child node.
            foreach (D625103NodeSubchannel item in this.Nodes) item.UpdateDateTime(dateTime);
        }
    }
}
