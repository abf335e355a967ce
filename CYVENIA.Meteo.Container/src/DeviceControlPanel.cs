/*
 * Keeps a tree of serial links, one node per port name the system reports when the control loads,
 * and hands each link the clock that the chosen time kind and longitude define. Location, time
 * kind and each link's own settings are written as XML, encrypted, to init.dat and read back from
 * it. Loading needs LoadFromXml first, because LoadGlobalSettings and LoadConnections read the
 * document it leaves in _xmlDocument, and LoadConnections needs the port nodes already in the
 * tree. Setting TypeOfTime or calling UpdateDateTime rebuilds the clock from the shared
 * DataElement longitude and pushes it to every link.
 */
using System;
using System.Text;
using System.Windows.Forms;
using CYVENIA.Communication;
using System.Xml;
using System.IO;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.Container
{
    public partial class DeviceControlPanel : UserControl
    {
        /// <summary>
        /// Side of Greenwich used for solar time; it stays East until UpdateDateTime or
        /// LoadGlobalSettings changes it.
        /// </summary>
        GeographicalLongitude _geographicalLongitude=GeographicalLongitude.East;
        TypeOfTime _typeOfTime;
        IDateTime _dateTime;
        /// <summary>
        /// Filled by LoadFromXml and read by the later load steps; it is null before then.
        /// </summary>
        XmlDocument _xmlDocument;
        public GeographicalLongitude GeographicalLongitude { get { return _geographicalLongitude; } }
        /// <summary>
        /// Every assignment rebuilds the clock, even when the value is unchanged.
        /// </summary>
        public TypeOfTime TypeOfTime 
        { get { return _typeOfTime; }
        set { _typeOfTime = value; SetDateTime(); } 
        }
        public DeviceControlPanel()
        {
            InitializeComponent();
        }

        private void SetDateTime()
        {
            int intPart = (int)Math.Abs(DataElement.Longitude);
            // Keeps the arc-minutes of the fraction, truncated. For example, 27.579 gives intPart 27
            // and fracPart 34. The side of Greenwich is carried by _geographicalLongitude alone.
            int fracPart = (int)((Math.Abs(DataElement.Longitude) - intPart) * 60);
            _dateTime = new DateTimeContainer(new UtcTime(), new LocalTime(), new SolarTime(intPart, fracPart, _geographicalLongitude), _typeOfTime);
            // Nodes that are not LinkTreeElement are skipped; each link receives the same new
            // container.
            foreach (TreeNode node in TreeConnectionView.Nodes)
            {
                LinkTreeElement linkelement = node as LinkTreeElement;
                if (linkelement != null)
                    linkelement.UpdateDateTime(_dateTime);
            }
        }

        /// <summary>
        /// Raised from the picture box click, with the picture box as sender.
        /// </summary>
        public event EventHandler HideButtonClock;
        

        private void TreeConnectionControl_Load(object sender, EventArgs e)
        {
            // In the designer no ports are listed. Nodes added here get the _dateTime value
            // current at load time and are given a new one whenever SetDateTime runs.
            if (!DesignMode)
                foreach (string namePort in SerialPort.GetPortNames())
                {
                    TreeConnectionView.Nodes.Add(new LinkTreeElement(new SerialPort(namePort, 1200), _dateTime));
                }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            // Only a left click raises the event; the handler is copied first so an unsubscribe
            // between the check and the call cannot leave a null call.
            if (((MouseEventArgs)e).Button == MouseButtons.Left)
            {
                EventHandler handler = HideButtonClock;
                if (handler != null) handler(sender, e);
            }
        }

        private void TreeConnectionView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // TreeView does not select on a right click by itself, so this makes the selection
            // follow any button.
            TreeConnectionView.SelectedNode = e.Node;
        }

        public void SetLongLat(decimal longitude, decimal latitude, string actind, string country = null)
        {
            DataElement.Longitude = longitude;
            DataElement.Latitude = latitude;
            // SetLongLat does not rebuild the clock; the new longitude reaches it only at the next
            // SetDateTime.
            DataElement.TrueTimeCalculation(true, DateTime.Now);
            DataElement.Actindex = actind;
            DataElement.Country = country;
        }

        public void SaveInXml()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<Settings> </Settings>");
            XmlElement global = document.CreateElement("Global");
            // Invariant culture keeps '.' as the decimal separator, matching the invariant parse
            // in LoadGlobalSettings.
            global.SetAttribute("longitude", DataElement.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            global.SetAttribute("latitude", DataElement.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            global.SetAttribute("utctime", TypeOfTime.ToString());
            global.SetAttribute("index", DataElement.Actindex);
            global.SetAttribute("country", DataElement.Country);
            document.DocumentElement.AppendChild(global);
            // A link whose FillXmlElement returns null adds no Connection element.
            foreach (var node in TreeConnectionView.Nodes)
            {
                XmlElement xmlElement = ((LinkTreeElement)node).FillXmlElement(document.CreateElement("Connection"));
                if (xmlElement != null)
                    document.DocumentElement.AppendChild(xmlElement);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(document.OuterXml);
            bytes = AesCryptographyService.ToAes256(bytes);
            using (FileStream stream = new FileStream("init.dat", FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    stream.SetLength(0);
                    // Writes the raw bytes with no length prefix, so LoadFromXml can take the
                    // whole file as the encrypted payload.
                    writer.Write(bytes);
                }
            }
        }

        public void UpdateDateTime(GeographicalLongitude geographicalLongitude)
        {
            // The side is stored before SetDateTime reads it.
            _geographicalLongitude = geographicalLongitude;
            SetDateTime();
        }

        /// <summary>
        /// Returns false at the first link that is not free; an empty tree gives true.
        /// </summary>
        public bool IsFree()
        {
            foreach (var item in TreeConnectionView.Nodes)
            {
                LinkTreeElement connectionTreeNode = item as LinkTreeElement;
                if(connectionTreeNode!=null)
                if (!connectionTreeNode.IsFree) return false;
            }
            return true;
        }

        /// <summary>
        /// Closes every port and its devices, so that no link reports to the tree once the window
        /// is gone.
        /// </summary>
        public void CloseConnections()
        {
            foreach (TreeNode node in TreeConnectionView.Nodes)
                ((LinkTreeElement)node).Close();
        }

        public void LoadFromXml()
        {
            _xmlDocument = new XmlDocument();
            // With no resolver, loading the document fetches no external DTDs or entities.
            _xmlDocument.XmlResolver = null;
            try
            {
                byte[] bytes;
                using (FileStream stream = new FileStream("init.dat", FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
                    {
                        // The buffer is sized to the whole file and filled by one Read. Only a
                        // missing file is caught here; other errors reach the caller.
                        bytes = new byte[new FileInfo("init.dat").Length];
                        reader.Read(bytes, 0, bytes.Length);
                    }
                }
                using (var mstream = new MemoryStream(AesCryptographyService.FromAes256(bytes)))
                {
                    _xmlDocument.Load(mstream);
                }
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("Отсутсвует файл инициализации", "init.dat");
                // Without the file the settings start from their defaults.
                _xmlDocument.LoadXml("<Settings><Global utctime=\"Utc\"/></Settings>");
            }
        }

        public void LoadGlobalSettings()
        {
            try
            {
                XmlNode node = _xmlDocument.SelectSingleNode("Settings/Global");
                // Missing longitude or latitude fall back to the fixed defaults written here;
                // missing index or country become null.
                SetLongLat(decimal.Parse(node.Attributes["longitude"] == null ? "27.57" : node.Attributes["longitude"].Value, System.Globalization.CultureInfo.InvariantCulture), decimal.Parse(node.Attributes["latitude"] == null ? "53.90" : node.Attributes["latitude"].Value, System.Globalization.CultureInfo.InvariantCulture), node.Attributes["index"] == null ? null : node.Attributes["index"].Value, node.Attributes["country"] == null ? null : node.Attributes["country"].Value);
                // Zero counts as West: for example 0 or -0.5 gives West, 27.57 gives East.
                _geographicalLongitude = (DataElement.Longitude > 0) ? GeographicalLongitude.East : GeographicalLongitude.West;
                TypeOfTime = GetTypeOfTimeFromXml(node.Attributes["utctime"].Value.ToLower());
            }
            // A missing Global element or utctime attribute (a null node or attribute) gives the
            // message; the clock then starts in UTC, as without init.dat.
            catch (Exception e) when (e is System.Xml.XPath.XPathException || e is NullReferenceException)
            { MessageBox.Show("Отсутствуют основных настроек в инициализационном файле", "init.dat"); TypeOfTime = TypeOfTime.Utc; }

        }

        public void LoadConnections()
        {
            try 
            {
                // Each Connection element is matched to the tree node whose key equals its name
                // attribute; an element with no such node is ignored.
                foreach (XmlElement element in _xmlDocument.GetElementsByTagName("Connection")) 
                { 
                    LinkTreeElement item = (LinkTreeElement)TreeConnectionView.Nodes[element.GetAttribute("name")]; 
                    if (item != null) item.LoadFromElement(element); 
                } 
            } 
            catch (System.Xml.XPath.XPathException)
            { MessageBox.Show("Отсутствуют данные в инициализационном файле", "init.dat"); }
        }

        TypeOfTime GetTypeOfTimeFromXml(string xmlAttribute)
        {
            // Expects a lowercased value, for example "Local" saved by SaveInXml becomes "local"
            // here. "true" also selects Solar, and any other text falls back to Utc.
            if (xmlAttribute == TypeOfTime.Local.ToString().ToLower())
                return TypeOfTime.Local;
            else if (xmlAttribute == TypeOfTime.Solar.ToString().ToLower() || xmlAttribute == "true")
                return TypeOfTime.Solar;
            else return TypeOfTime.Utc;
        }
    }
}
