/*
 * Builds one node of a WinForms link tree for a communication link, either a port-level hub or one
 * of its channels, and lets the user attach a device handler to it through context menus. A node
 * starts with the launch menu. Attaching a form view, a tree-node handler or a virtual block swaps
 * in the device menu, and the remove handlers swap it back. Interface and virtual blocks add one
 * child LinkTreeElement per hub channel, and each child shares the parent's clock source.
 * FillXmlElement and LoadFromElement write this state to XML and rebuild it, and LocalApparentTime
 * is a static helper that shifts UTC by longitude and an approximate equation of time.
 */
namespace CYVENIA.Meteo.Container
{
	#region System using directives

	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml;
	#endregion

	#region CYVENIA using directives

	using Communication;
	using Meteo.Service;
    using Meteo.Service.DateAndTime;
    using Meteo.Transport;
	#endregion

    /// <summary>
    /// A tree node whose behaviour depends on its link: at Level 0 the link is cast to SerialPort
    /// and Hub, and below that to Channel.
    /// </summary>
    internal class LinkTreeElement : LinkTreeNode
    {
        #region private fields

        /// <summary>
        /// LaunchMenu is shown while no device is attached and DeviceMenu while one is. DeviceMenu
        /// item 0 is rename, and later items are appended by AddDevice and removed from the end.
        /// </summary>
        private readonly ContextMenuStrip
            LaunchMenu = new ContextMenuStrip(),
            DeviceMenu = new ContextMenuStrip();

        /// <summary>
        /// Passed to every handler and child node created here, and stays null when only the
        /// one-argument constructor runs.
        /// </summary>
        private IDateTime _dateTime;
        /// <summary>
        /// Last storm criterion seen, or null before the first event or after an event with a null
        /// criterion.
        /// </summary>
        private Double? threshold;

        #endregion

        #region public properties

        /// <summary>
        /// True only when the node has neither a handler nor child nodes, so a port carrying an
        /// interface or virtual block is never free.
        /// </summary>
        public bool IsFree
        {
            get
            {
                if (iHandler != null || 
                    this.Nodes.Count != 0)
                    return false;
                return true;
            }
        }

        #endregion

        #region  .ctor

        public LinkTreeElement(ILink link) : base(link)
        {
            // Item 0 always comes first, because AddInterfaceBlock and the uncheck branch hide and
            // show it by index.
            LaunchMenu.Items.Add("Назначить датчик").Click += AddDeviceMenuItemClick;
            // Items 1 and 2, the interface block and the virtual block, belong to port nodes only.
            if (link is Hub)
            {
                LaunchMenu.Items.Add(new ToolStripMenuItem("Аппаратный блок сопряжения", null, UseInterfaceBlockMenuItemClick));
                LaunchMenu.Items.Add("Виртуальный блок").Click += (s, e) => AddDevice(typeof(VirtualBlock), null, null);
            }
            DeviceMenu.Items.Add("Переименовать").Click += RenameDeviceMenuItemClick;

            // Every node starts with the launch menu until a device is attached.
            ContextMenuStrip = LaunchMenu; 
        }     

        /// <summary>
        /// Used for channel children so that they inherit the parent's clock source.
        /// </summary>
        public LinkTreeElement(ILink link, IDateTime dateTime) : this(link)
        {
            _dateTime = dateTime;
        }

        #endregion

        #region  public methods

        /// <summary>
        /// Hands the new clock to this node's device and to the channel nodes below it.
        /// </summary>
        public void UpdateDateTime(IDateTime dateTime)
        {
            // Stored so that handlers and children created later also get this clock.
            _dateTime = dateTime;
            if (iHandler != null)
                iHandler.SetDateTime(dateTime);
            // Children that are tree-node handlers rather than LinkTreeElement are skipped here,
            // because the SetDateTime call above already reaches them.
            foreach (TreeNode node in Nodes)
                if (node is LinkTreeElement)
                    ((LinkTreeElement)node).UpdateDateTime(dateTime);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Level 0 is a port node, where a device type and a baud rate are chosen together; deeper
        /// nodes are channels.
        /// </summary>
        private void AddDeviceMenuItemClick(object sender, EventArgs e)
        {
            //Связь
            if (this.Level == 0)
            {
                ChoiceDeviceAndSpeedForm f = new ChoiceDeviceAndSpeedForm(link);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    ((SerialPort)link).BaudRate = f.UsedSpeed;
                    // The baud rate is applied before the device is created, and the form's Index
                    // becomes the device id.
                    AddDevice(f.TakenType, null, null, f.Index);
                }
            }
            else//Канал
            {
                // A channel in a hub mode above zero passes that mode to the chooser and uses the
                // channel's own Index as the device id, cast to byte.
                uint hubRegim = ((Channel)link).HubRegim;
                if(hubRegim > 0)
                {
                    ChoiceDeviceForm f = new ChoiceDeviceForm(link, hubRegim);
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        int index = ((Channel)link).Index;
                        AddDevice(f.TakenType, null, null, (byte)index);                        
                    }                    
                }
                else
                {
                    // In mode zero no id is passed, so idDev keeps its default of 0.
                    ChoiceDeviceForm f = new ChoiceDeviceForm(link);
                    if (f.ShowDialog() == DialogResult.OK)                    
                        AddDevice(f.TakenType, null, null);             
                }
            }
        }

        /// <summary>
        /// Dispatches on the kind of type: Form subclasses become MDI views, TreeNode subclasses
        /// become child nodes, and VirtualBlock builds a channel block. Any exception is caught and
        /// shown through Error instead of propagating.
        /// </summary>
        private void AddDevice(Type type, String name, XmlElement xmlElement, byte idDev = 0)
        {
            try
            {
                if (typeof(Form).IsAssignableFrom(type))
                {
                    Descriptor d = new Descriptor(type);
                    String str_name = name ?? d.Label;

                    // Compares the name of the immediate base type only, so the radiometer path is
                    // taken just for direct subclasses of that name.
                    if (type.BaseType.Name == "IRadiometerView")
                    {
                        if (xmlElement != null)
                        {
                            // When loading, the saved index attribute replaces the idDev argument,
                            // and a value that does not parse gives 0.
                            if (!Byte.TryParse(((XmlElement)xmlElement.SelectSingleNode("Handler/Parameters")).GetAttribute("index"), out idDev))
                                idDev = 0;
                        }

                        ILink ilink;
                        NumberOfDeviceOnSerialPort numberOfDevice = NumberOfDeviceOnSerialPort.NotExtended;
                        // On a channel the radiometer binds to that channel as FirstExtended. On a
                        // port the hub is switched to AUTO and the radiometer binds to
                        // Channels[idDev], so idDev 2 gives Channels[2].
                        if (this.link is Channel)
                        {
                            ilink = this.link;
                            numberOfDevice = NumberOfDeviceOnSerialPort.FirstExtended;
                        }
                        else
                        {
                            ((Hub)this.link).Regim = (uint)HubMode.AUTO;
                            ilink = ((Hub)this.link).Channels[idDev];
                            numberOfDevice = NumberOfDeviceOnSerialPort.NotExtended;
                        }

                        // Argument order differs between the two constructor shapes: radiometers
                        // take idDev before numberOfDevice and the date-time source, while other
                        // forms take the date-time source before idDev.
                        iHandler = (IHandler)Activator.CreateInstance(type, str_name, ilink, xmlElement == null ? null : xmlElement.SelectSingleNode("Handler/Parameters"), idDev, numberOfDevice, _dateTime);
                    }
                    else
                        iHandler = (IHandler)Activator.CreateInstance(type, str_name, this.link, xmlElement == null ? null : xmlElement.SelectSingleNode("Handler/Parameters"), _dateTime, idDev);
                    // The cast holds because the type was checked to be a Form. The view becomes
                    // an MDI child of the form that owns the tree view's parent UserControl.
                    Form view = (Form)iHandler;
                    view.ControlBox = false;
                    view.MaximizeBox = false;
                    view.MdiParent = ((UserControl)this.TreeView.Parent).ParentForm;
                    view.Show();
                    // Both handlers snap the view to a 5-pixel grid while Ctrl is held.
                    view.Move += view_Move;
                    view.Resize += view_Resize;
                    iHandler.Storm += iHandler_Storm;
                    // "Удалить" is appended to the device menu once the view is up.
                    // RemoveDeviceMenuItemClick later drops only the last item, so this add and
                    // that removal must stay paired.
                    this.DeviceMenu.Items.Add("Удалить").Click += RemoveDeviceMenuItemClick;
                    // Rename stays enabled for form views.
                    this.DeviceMenu.Items[0].Enabled = true;

                    // Each saved pair is applied only when both values parse, so x="120" with an
                    // empty y leaves the location unchanged.
                    if (xmlElement != null)
                    {
                        XmlElement xml_form = (XmlElement)xmlElement.SelectSingleNode("Handler");
                        if (xml_form != null)
                        {
                            int x, y;
                            if (Int32.TryParse(xml_form.GetAttribute("x"), out x) && Int32.TryParse(xml_form.GetAttribute("y"), out y))
                                view.Location = new Point(x, y);

                            int width, height;
                            if (Int32.TryParse(xml_form.GetAttribute("width"), out width) && Int32.TryParse(xml_form.GetAttribute("height"), out height))
                                view.Size = new Size(width, height);
                        }
                    }
                }
                else if (typeof(TreeNode).IsAssignableFrom(type))
                {
                    // The handler is added as a child node before it loads its parameters. The XML
                    // element is null when the device was added from the menu.
                    iHandler = GetHandlerInstanceFromTreeNode(type, link);
                    TreeNode iTreeNode = (TreeNode)iHandler;
                    this.Nodes.Add(iTreeNode);
                    iHandler.LoadFromElement(xmlElement);
                    iHandler.Storm += iHandler_Storm;
                    this.DeviceMenu.Items.Add("Удалить").Click += RemoveDeviceMenuItemClick;
                    // Rename is disabled for tree-node handlers.
                    this.DeviceMenu.Items[0].Enabled = false;
                }
                else if (typeof(VirtualBlock).IsAssignableFrom(type))
                {
                    // Both items added here are removed together by
                    // RemoveVirtualBlockMenuItemClick, which drops the last two.
                    AddVirtualBlock();                    
                    this.DeviceMenu.Items.Add("Настройка периода опроса").Click += SetTimePeriod;
                    this.DeviceMenu.Items.Add("Удалить").Click += RemoveVirtualBlockMenuItemClick;
                }
                // The name is null when the device was added from the menu, and the title is
                // formatted from the type's descriptor.
                this.Title = new Descriptor(type).ToString(name);
                this.ContextMenuStrip = this.DeviceMenu;
                this.State = "";
                // On a port node the hub is opened after any kind of device is attached, if it is
                // not open yet.
                if (this.link is Hub && !((Hub) this.link).IsOpen)
                    ((Hub)this.link).Open();
            }
            catch (Exception e)
            {
                this.Error = e.Message;
            }
        }

        /// <summary>
        /// Creates tree-node handlers. Most take (link, clock), and D6271Node also takes a text
        /// callback.
        /// </summary>
        private IHandler GetHandlerInstanceFromTreeNode(Type type, ILink link)
        {
            switch (type.Name)
            {
                case "D6271Node":
                    {
                        // The callback runs through BeginInvoke on the tree view's thread and
                        // replaces the trailing parenthesised part of the node text. For "COM3
                        // (old)" and s="ok", Remove(5, 5) leaves "COM3 " and the result is "COM3
                        // (ok)".
                        return (IHandler)Activator.CreateInstance(
                            type, 
                            link, 
                            new Action<string>(s => this.TreeView.BeginInvoke(new Action(() =>
                        {
                            int index1 = this.Text.LastIndexOf('(');
                            int index2 = this.Text.LastIndexOf(')');
                            if (index1 != -1 && index2 != -1)
                            {
                                this.Text = this.Text.Remove(index1, index2 - index1 + 1);
                            }
                            this.Text = this.Text + "(" + s + ")";
                        }))),
                        _dateTime);
                    }

                default:
                    return (IHandler) Activator.CreateInstance(type, link, _dateTime);
            }
        }

        /// <summary>
        /// Beeps only when the criterion changes to a non-null value, and either there was no
        /// threshold yet or the move follows e.Up. With threshold 5 and Up true, 7 beeps while 3 is
        /// silent, and in both cases the threshold is updated.
        /// </summary>
        void iHandler_Storm(object sender, StormEventArgs e)
        {
            if (threshold != e.Criterion)
            {
                if (e.Criterion != null)
                {
                    if (threshold != null)
                    {
                        if (e.Up && e.Criterion > threshold)
                            Custom.Beep();
                        else if (!e.Up && e.Criterion < threshold)
                            Custom.Beep();
                    }
                    else
                        Custom.Beep();
                }
                // A change to null resets the threshold silently, so the next non-null criterion
                // always beeps.
                threshold = e.Criterion;
            }
        }

        private void view_Resize(object sender, EventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                Form f = (Form)sender;
                // Integer division rounds toward zero, so a width of 407 becomes 405.
                int w = 5 * (f.Size.Width / 5);
                int h = 5 * (f.Size.Height / 5);
                f.Size = new Size(w, h);
            }
        }

        private void view_Move(object sender, EventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                Form f = (Form)sender;
                // Truncation toward zero also applies to negative coordinates, so an X of -7
                // becomes -5.
                int x = 5 * (f.Location.X / 5);
                int y = 5 * (f.Location.Y / 5);
                f.Location = new Point(x, y);
            }
        }

        private void RenameDeviceMenuItemClick(object sender, EventArgs e)
        {
            // Requires a handler. This menu is only shown while one is attached, and rename is
            // enabled only for form views.
            RenameDialogForm f = new RenameDialogForm(Text, this.iHandler.Name);

            if (f.ShowDialog() == DialogResult.OK)
            {
                this.iHandler.Name = f.Value;
                this.Title = new Descriptor(this.iHandler.GetType()).ToString(this.iHandler.Name);
            }
        }

        private void RemoveDeviceMenuItemClick(object sender, EventArgs e)
        {
            this.ContextMenuStrip = this.LaunchMenu;
            // Drops only the last item, the "Удалить" entry added by AddDevice, so rename stays at
            // index 0.
            this.DeviceMenu.Items.RemoveAt(this.DeviceMenu.Items.Count - 1);
            this.Title = "";
            this.State = "";
            if (this.iHandler != null)
            {
                this.iHandler.Close();
                this.iHandler = null;
            }
            if (this.link is Hub)
            {
                // A radiometer view on the port switched the hub to Regim 1; the port goes back to 0.
                ((Hub)this.link).Regim = 0;
                ((Hub)this.link).Close();
            }
            Console.WriteLine(((ToolStripMenuItem)sender).Name ?? "");
        }

        /// <summary>
        /// Adds one child node per hub channel, then hides add-device and virtual block and checks
        /// item 1, so the next click on it removes the block.
        /// </summary>
        private void AddInterfaceBlock()
        {
            Hub hub = (Hub)link;
            try
            {
                foreach (Channel ch in hub.Channels)
                    this.Nodes.Add(new LinkTreeElement(ch, _dateTime));
                this.Title = "Аппаратный блок сопряжения";
                this.State = "";
                this.LaunchMenu.Items[0].Visible = false;
                ((ToolStripMenuItem)this.LaunchMenu.Items[1]).Checked = true;
                this.LaunchMenu.Items[2].Visible = false;
                // The hub is opened after the children exist.
                hub.Open();
            }
            catch (Exception e)
            {
                this.Error = e.Message;
            }
        }

        /// <summary>
        /// The checked state of the interface-block item decides the action: unchecked asks for a
        /// speed and builds the block, checked tears it down.
        /// </summary>
        private void UseInterfaceBlockMenuItemClick(object sender, EventArgs e)
        {
            Hub hub = (Hub)link;
            if (!((ToolStripMenuItem)sender).Checked)
            {
                ChoiceBlockSpeedForm f = new ChoiceBlockSpeedForm();
                if (f.ShowDialog() == DialogResult.OK)
                {
                    ((SerialPort)link).BaudRate = f.UsedSpeed;
                    AddInterfaceBlock();
                }
            }
            else
            {
                try
                {
                    // Each child is closed before the list is cleared, and only then is the hub
                    // closed and the rate set back to 1200.
                    foreach (LinkTreeNode tr in this.Nodes)
                        tr.Close();
                    this.Nodes.Clear();
                    hub.Close();
                    ((SerialPort)link).BaudRate = 1200;
                    this.Title = "";
                    this.State = "";
                    ((ToolStripMenuItem)sender).Checked = false;
                    // The context menu is the launch menu at this point, so these lines restore
                    // the items hidden by AddInterfaceBlock.
                    this.ContextMenuStrip.Items[0].Visible = true;
                    this.ContextMenuStrip.Items[2].Visible = true;
                }
                catch (Exception ex)
                {
                    this.Error = ex.Message;
                }
            }
        }

        private void RemoveVirtualBlockMenuItemClick(object sender, EventArgs e)
        {
            Hub hub = (Hub)link;
            try
            {
                // The timer is stopped before the child channels are closed.
                StopTimer();
                foreach (LinkTreeNode tr in this.Nodes)
                    tr.Close();
                this.Nodes.Clear();
                hub.Regim = 0;
                hub.SetTimeoutInterval(99999999);
                hub.Close();
                ((SerialPort)link).BaudRate = 1200;
                this.Title = "";
                this.State = "";
                // Removes the period and remove items added with the block, newest first, leaving
                // rename at index 0.
                this.DeviceMenu.Items.RemoveAt(this.DeviceMenu.Items.Count - 1);
                this.DeviceMenu.Items.RemoveAt(this.DeviceMenu.Items.Count - 1);
                this.ContextMenuStrip = this.LaunchMenu;
            }
            catch (Exception ex)
            {
                this.Error = ex.Message;
            }
        }

        private void SetTimePeriod(object sender, EventArgs e)
        {
            // The dialog opens prefilled with the current interval.
            TimePeriodSettingsWindow f = new TimePeriodSettingsWindow(interval.ToString());
            if (f.ShowDialog() == DialogResult.OK)
            {
                interval = f.Period;
            }
        }

        /// <summary>
        /// Mode AUTO is set before the try block, so it stays set even if building the children or
        /// opening the hub fails.
        /// </summary>
        private void AddVirtualBlock()
        {
            Hub hub = (Hub)link;
            hub.Regim = (uint)HubMode.AUTO;
            try
            {
                foreach (Channel ch in hub.Channels)
                    this.Nodes.Add(new LinkTreeElement(ch, _dateTime));
                this.Title = "Виртуальный блок";
                this.State = "";
                // The block holds no device to rename, so item 0 is disabled.
                this.DeviceMenu.Items[0].Enabled = false;
                hub.Open();
                // The timeout is set after the hub opens, and the timer starts last.
                hub.SetTimeoutInterval(99999999);
                SetTimer();
            }
            catch (Exception e)
            {
                this.Error = e.Message;
            }
        }

        /// <summary>
        /// Returns the filled element, or null when there is nothing to save. Ports write type,
        /// name, rate and mode, channels write their index, and a handler writes its type, bounds
        /// and parameters.
        /// </summary>
        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            if (this.link is Hub)
            {
                uint hubRegim = (link as Hub).Regim;

                Type type = this.link.GetType();
                xmlElement.SetAttribute("type", type.Name);

                if (this.link is SerialPort)
                {
                    SerialPort port = (SerialPort)this.link;
                    xmlElement.SetAttribute("name", port.PortName);
                    xmlElement.SetAttribute("rate", port.BaudRate.ToString());
                    xmlElement.SetAttribute("regim", hubRegim.ToString());
                }

                // A port with a block saves one Channel per child. A child without a handler
                // returns null and is skipped, so every saved child element has a Handler node.
                if (this.Nodes.Count > 0 && this.iHandler == null)
                {
                    foreach (LinkTreeElement tr in this.Nodes)
                    {
                        XmlElement element = tr.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Channel"));
                        // A device that writes no parameters (a block without views) still gets
                        // them, to carry the period.
                        if (element != null)
                            ((XmlElement)element.SelectSingleNode("Handler/Parameters") ?? (XmlElement)element["Handler"].AppendChild(element.OwnerDocument.CreateElement("Parameters"))).SetAttribute("period", interval.ToString());
                        if (element != null) 
                            xmlElement.AppendChild(element);
                    }

                    // A block whose children are all empty returns null, even though attributes
                    // were already written.
                    return xmlElement.ChildNodes.Count > 0 ? xmlElement : null;
                }
            }
            else if (this.link is Channel)
            {
                xmlElement.SetAttribute("index", ((Channel)this.link).Index.ToString());
            }

            if (this.iHandler != null)
            {
                Type type = this.iHandler.GetType();
                XmlElement element = xmlElement.OwnerDocument.CreateElement("Handler");
                element.SetAttribute("type", type.Name);

                if (this.iHandler is Form)
                {
                    Form f = (Form)this.iHandler;
                    element.SetAttribute("name", this.iHandler.Name);
                    element.SetAttribute("x", f.Location.X.ToString());
                    element.SetAttribute("y", f.Location.Y.ToString());
                    element.SetAttribute("width", f.Size.Width.ToString());
                    element.SetAttribute("height", f.Size.Height.ToString());
                }

                // Handler parameters are appended only when the handler produces them.
                XmlElement iFormElement = this.iHandler.FillXmlElement(element.OwnerDocument.CreateElement("Parameters"));
                if (iFormElement != null) 
                    element.AppendChild(iFormElement);

                xmlElement.AppendChild(element);
                return xmlElement;
            }

            // Reached by a node with neither a handler nor saved children.
            return null;
        }

        /// <summary>
        /// Rebuilds a node from FillXmlElement output. A Handler element re-creates the device, and
        /// Channel elements rebuild a virtual block when the saved mode is above 0, or an interface
        /// block otherwise.
        /// </summary>
        public void LoadFromElement(XmlElement xmlElement)
        {
            uint hubRegim = 0;
            if (xmlElement.GetAttribute("rate").Length > 0)
            {
                ((SerialPort)link).BaudRate = Int32.Parse(xmlElement.GetAttribute("rate"));
                // The mode is read only when a rate is present, and 0 is kept if it does not
                // parse.
                UInt32.TryParse(xmlElement.GetAttribute("regim"), out hubRegim);
            }

            XmlElement element = (XmlElement)xmlElement.SelectSingleNode("Handler");

            if (element != null)
            {
                String type_name = element.GetAttribute("type"),
                       name = element.GetAttribute("name");

                if (type_name.Length > 0)
                {
                    // A type name that does not resolve is skipped without any error.
                    Type type = Custom.GetType(type_name);
                    if (type != null)
                        AddDevice(type, name, xmlElement);
                }
            }
            else
            {
                XmlNodeList nodeList = xmlElement.GetElementsByTagName("Channel");

                if (nodeList.Count > 0)
                {
                    // The period comes from the first channel's parameters, which FillXmlElement
                    // writes onto every channel.
                    this.interval = Int32.Parse(((XmlElement)xmlElement.SelectSingleNode("Channel/Handler/Parameters")).GetAttribute("period"));

                    if (hubRegim > 0)
                    {
                        AddVirtualBlock();
                        this.DeviceMenu.Items.Add("Настройка периода опроса").Click += SetTimePeriod;
                        this.DeviceMenu.Items.Add("Удалить").Click += RemoveVirtualBlockMenuItemClick;
                        this.ContextMenuStrip = this.DeviceMenu;
                    }
                    else
                        AddInterfaceBlock();

                    foreach (XmlElement tr in nodeList)
                    {
                        int index;
                        // Saved indices are 1-based, so index 1 loads into Nodes[0].
                        if (Int32.TryParse(tr.GetAttribute("index"), out index))
                            ((LinkTreeElement)this.Nodes[index - 1]).LoadFromElement(tr);
                    }
                }
            }
        }

        #endregion
    }
    /// <summary>
    /// Полдень в 12 часов. В полдень местное кажущееся время равно истинному полдню, когда солнце находится в зените.
    /// Это грубое приближение: поправка берётся по долготе и приближённому уравнению времени.
    /// </summary>
    public class LocalApparentTime
    {
        #region Private fields

        /// <summary>
        /// With 3600 s per hour and 15° per hour, one degree is 240 s and one angular minute is 4
        /// s.
        /// </summary>
        private const int s_secondsInHour = 3600; // seconds in one hour
        private const int s_degreesOfAngleInHour = 15; // degrees of angle in one hour
        private const int s_minutesOfAngleInDegree = 60; // minutes of angle in one degree - 60
        /// <summary>
        /// Read once when the type is first used, so the day stays fixed for the rest of the
        /// process.
        /// </summary>
        private static int s_dayOfTheYear = DateTime.UtcNow.DayOfYear;

        #endregion

        #region Properties

        /// <summary>
        /// Hemisphere of the longitude: eastern or western.
        /// </summary>
        public static GeographicalLongitude Longitude { get; set; }

        /// <summary>
        /// Degrees of Angle. Set value of degrees of angle. 
        /// </summary>        
        public static int Degrees { get; set; }

        /// <summary>
        /// Minutes of angle. Set value of minutes of angle between Degrees.
        /// </summary>
        public static int MinutesOfAngle { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the longitude offset and the equation of time to UTC, and returns plain UTC when
        /// either angle is negative.
        /// </summary>
        public static DateTime GetTime()
        {
            DateTime dateTime = DateTime.UtcNow;
            if ((Degrees < 0) || (MinutesOfAngle < 0))
                return dateTime;

            // A longitude that is neither East nor West gives a sign of 0, which zeroes the
            // longitude offset while the equation of time is still added.
            dateTime = dateTime.Add(GetTimeFromDegrees()).Add(GetValueEquationOfTime());

            return dateTime;
        }

        #endregion

        #region Static methods

        /// <summary>
        /// For 37°30' East this gives 37·240 + 30·4 = 9000 s, or 2.5 hours.
        /// </summary>
        private static TimeSpan GetTimeFromDegrees()
        {
            return TimeSpan.FromSeconds((Degrees * (s_secondsInHour / s_degreesOfAngleInHour) +
                                         MinutesOfAngle * (s_secondsInHour / s_degreesOfAngleInHour / s_minutesOfAngleInDegree)) * GetSign());
        }

        private static TimeSpan GetValueEquationOfTime()
        {
            // The day of the year is mapped to degrees. The result is computed in minutes,
            // converted to seconds and truncated: day 1 gives about 1.94 min, or 116 s.
            double dayAngle = s_dayOfTheYear * 360 / 365.0;
            return TimeSpan.FromSeconds((int)((7.8 * Math.Sin((Math.PI / 180) * (dayAngle - 2))
                                                    + 10 * Math.Sin((Math.PI / 180) * (2 * dayAngle + 10))) * 60));
        }

        /// <summary>
        /// East adds the offset, West subtracts it, and any other value cancels it.
        /// </summary>
        private static int GetSign()
        {
            switch (Longitude)
            {
                case GeographicalLongitude.East: return 1;
                case GeographicalLongitude.West: return -1;
                default: return 0;
            }
        }        

        #endregion
    }
}
