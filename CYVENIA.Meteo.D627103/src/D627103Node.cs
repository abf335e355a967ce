using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D627103
{
    /// <summary>
    /// Вузел "6271.05.00.000" - "Контроль нескольких подканалов, например, 6251-03".
    /// </summary>
    public class D627103Node : TreeNode, IHandler
    {

        /// <summary>
        /// Заголовок.
        /// </summary>
        private static readonly String title = "6271.05.00.000";

        /// <summary>
        /// _dateTime.
        /// </summary>
        private IDateTime _dateTime;

        /// <summary>
        /// Интерфейс обработки связи.
        /// </summary>
        private ILink iLink;

        /// <summary>
        /// Список подканалов
        /// </summary>
        private D627103SubchannelList SubchannelList;

        /// <summary>
        /// SubchannelCount.
        /// </summary>
        private Int32 SubchannelCount = D627103SubchannelList.NumberOfSubchannels;

        /// <summary>
        /// Имя.
        /// </summary>
        String IHandler.Name
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public D627103Node(ILink iLink)
        {
            this.Text = title;
            this.iLink = iLink;

            // Nodes are added in list order, so Nodes[i] corresponds to SubchannelList[i + 1].
            foreach (D625103Subchannel subchannel in this.SubchannelList = new D627103SubchannelList(iLink))
            {
                // _dateTime is still unassigned at this point; SetDateTime sets it later and hands
                // it on to these nodes.
                this.Nodes.Add(new D625103NodeSubchannel(subchannel, this._dateTime));
            }
            // Close removes this handler with a new delegate for the same method. That works
            // because delegates compare equal by target and method.
            iLink.PacketReceived += new EventHandler<ReceiveEventArgs>(PacketReceived);
        }

        /// <summary>
        /// Заголовок.
        /// </summary>
        public String Title
        {
            get
            {
                return this.Text;
            }
            set
            {
            }
        }

        public void LoadFromElement(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // The index attribute selects Nodes[index] zero-based, matching the Index that
                // FillXmlElement writes.
                foreach (XmlElement Subchannel in xmlElement.GetElementsByTagName("Subchannel"))
                {
                    int index;
                    if (Int32.TryParse(Subchannel.GetAttribute("index"), out index))
                    {
                        ((D625103NodeSubchannel)Nodes[index]).LoadFromElement(Subchannel);
                    }
                }
            }
        }

        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            foreach (D625103NodeSubchannel node in Nodes)
            {
                XmlElement Subchannel = node.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Subchannel"));
                if (Subchannel != null)
                {
                    xmlElement.AppendChild(Subchannel);
                }
            }
            // Returns null when no subchannel has an open view, so an empty node is not saved.
            return (xmlElement.ChildNodes.Count > 0) ? xmlElement : null;
        }

        /// <summary>
        /// Invoke.
        /// </summary>
        /// <param name="text"></param>
        private void InvokeText(String text)
        {
            // The text is changed through BeginInvoke because packets may arrive on a thread other
            // than the UI thread.
            if (this.Text != text)
            {
                TreeView?.BeginInvoke(new MethodInvoker(() => { this.Text = text; }));
            }
        }

        /// <summary>
        /// Делегат данных, полученных через поток ввода последовательного порта.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Параметры.</param>
        private void PacketReceived(object sender, ReceiveEventArgs e)
        {
            String text = title;
            try
            {
                Byte[] _data = new Byte[e.Packet.Data.Length];
                Array.Copy(e.Packet.Data, _data, _data.Length);
                // Number of subchannel records: 7 bytes of framing and 6 bytes per record, e.g. 25
                // bytes gives 3.
                int recordCount = (_data.Length - 7) / 6;
                if (_data[0] == 0x33 || _data[0] == 0x30 || _data[0] == 0x73) // Тест и Расчет.
                {
                    String md = Encoding.Default.GetString(_data, _data.Length - 3, 3); // MD в конце ответа.
                    for (int i = 0; i < SubchannelCount; i++)
                    {
                        // Copied to a local so that each queued lambda captures its own index.
                        int nodeIndex = i;
                        String nodeText = "";
                        // Subchannels beyond recordCount receive neither the packet nor a name, and their
                        // text is set to empty.
                        if (i < recordCount)
                        {
                            Descriptor d = ((D625103NodeSubchannel)Nodes[i]).GetDescriptor();
                            nodeText = this.SubchannelList[i + 1].Name;
                            if (d.Title.Length > 0)
                            {
                                nodeText += String.Format(" - {0} ({1})", d.Title, d.Label);
                            }
                            ((D625103Subchannel)SubchannelList[i + 1]).OnSubchannelPacketReceived(e.Packet);
                        }
                        TreeView.BeginInvoke(new MethodInvoker(() => { this.Nodes[nodeIndex].Text = nodeText; }));
                        
                    }
                }
                else
                {
                    this.InvokeText(String.Format("{0}: {1}", title, "Не верный источник данных."));
                }
            }
            catch (Exception ex)
            {
                // text holds the title, so the message follows it as in the other cases.
                this.InvokeText(String.Format("{0}: {1}", text, ex.Message));
            }
        }

        /// <summary>
        /// Событие "Гроза".
        /// </summary>
        private EventHandler<StormEventArgs> storm_event;

        /// <summary>
        /// Объект блокировки события "Гроза".
        /// </summary>
        private readonly Object event_lock = new Object();

        /// <summary>
        /// Событие "Гроза".
        /// </summary>
        public event EventHandler<StormEventArgs> Storm
        {
            add
            {
                lock (this.event_lock)
                {
                    this.storm_event += value;
                }
            }

            remove
            {
                lock (this.event_lock)
                {
                    this.storm_event -= value;
                }
            }
        }

        /// <summary>
        /// При событии "Гроза".
        /// </summary>
        /// <param name="criterion">Критерий.</param>
        protected virtual void OnStorm(Double criterion)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot cause
            // a null call.
            EventHandler<StormEventArgs> e = this.storm_event;
            if (e != null)
            {
                e(this, new StormEventArgs(criterion));
            }
        }

        /// <summary>
        /// Закрыть.
        /// </summary>
        public void Close()
        {
            // Unsubscribes first, so no packet reaches subchannels that are being closed.
            iLink.PacketReceived -= new EventHandler<ReceiveEventArgs>(PacketReceived);
            foreach (D625103NodeSubchannel n in Nodes)
            {
                n.Close();
            }
            Nodes.Clear();
            this.Remove();
        }

        /// <summary>
        /// Установить дату и время.
        /// </summary>
        /// <param name="dateTime">Дата и время.</param>
        public void SetDateTime(IDateTime dateTime)
        {
            _dateTime = dateTime;
            foreach (D625103NodeSubchannel n in Nodes)
            {
                n.UpdateDateTime(dateTime);
            }
        }
    }
}
