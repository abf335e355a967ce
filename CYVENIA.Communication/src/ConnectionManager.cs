/*
 * Builds Hub objects from an XML file and indexes them in two ways: by position in load order, and
 * by a title that names either a whole hub or one channel on it. Init must run before either
 * indexer is used; until then both indexers throw InvalidOperationException. Parse turns each
 * connection element into at most one Hub. Init skips any element that Parse cannot build.
 */
namespace CYVENIA.Communication
{
    /// <summary>
    /// Loads connections and named devices from an XML configuration and provides access to them.
    /// </summary>
    /// <remarks>
    /// Represents the list of <see cref="Hub"/> objects that can be accessed by index. 
    /// </remarks>
    public class  ConnectionManager : System.Collections.Generic.IEnumerable<Hub>
    {
        private System.Collections.Generic.List<Hub> connections = new System.Collections.Generic.List<Hub>();
        private System.Collections.Generic.Dictionary<string, ILink> links = new System.Collections.Generic.Dictionary<string, ILink>();

        public ILink this[string title]
        {
            get
            {
                // When titles exist, an unknown title throws KeyNotFoundException from the
                // dictionary.
                if (links.Count < 1) throw new System.InvalidOperationException("The Dictionary does not contain any list");
                if (title == null) throw new System.ArgumentNullException("title");
                return links[title];
            }
        }

        public Hub this[int index]
        {
            get
            {
                if (connections.Count < 1) throw new System.InvalidOperationException("The List does not contain any connection");
                if (index < 0 || index >= connections.Count) throw new System.ArgumentOutOfRangeException("index");
                return connections[index];
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return connections.GetEnumerator();
        }

        System.Collections.Generic.IEnumerator<Hub> System.Collections.Generic.IEnumerable<Hub>.GetEnumerator()
        {
            return connections.GetEnumerator();
        }

        public void Init(string xmlfile)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities that the file
            // references.
            doc.XmlResolver = null;
            doc.Load(xmlfile);

            // GetElementsByTagName finds connection elements at any depth, in document order.
            foreach (System.Xml.XmlNode node in doc.GetElementsByTagName("connection"))
            {
                Hub connection = Parse(node);
                if (connection != null)
                {
                    // A titled connection is registered whole under its title, and its channel
                    // children are not read. An untitled connection registers each device under
                    // the channel that contains it.
                    if (node.Attributes["title"] != null)
                    {
                        links.Add(node.Attributes["title"].Value, connection);
                    }
                    else
                    {
                        foreach (System.Xml.XmlNode channel in node.SelectNodes("channel"))
                        {
                            string channel_index = channel.Attributes["index"].Value;
                            foreach (System.Xml.XmlNode device in channel.SelectNodes("device"))
                            {
                                string device_title = device.Attributes["title"].Value;
                                string device_instrument = device.Attributes["instrument"].Value;
                                // The index attribute is one-based and goes to the ChannelList
                                // indexer, so an index outside 1..Count throws
                                // ArgumentOutOfRangeException. A title used twice makes
                                // Dictionary.Add throw ArgumentException, which ends Init.
                                links.Add(device_title, connection.Channels[int.Parse(channel_index)]);
                            }
                        }
                    }
                    // The hub joins the list only after its titles are registered.
                    connections.Add(connection);
                }
            }
        }

        private static Hub Parse(System.Xml.XmlNode connection)
        {
            System.Xml.XmlAttributeCollection attr = connection.Attributes;
            if (attr.Count > 0 && attr["type"] != null)
            {
                // The match is exact and case-sensitive. For example, type "TCP Client" with port
                // "502" builds a TCPClient on port 502, and any other type value falls through to
                // null.
                switch (attr["type"].Value)
                {
                    case "Serial Port":
                        string name = attr["name"].Value;
                        string rate = attr["rate"].Value;
                        return new SerialPort(name, int.Parse(rate));
                    case "TCP Client":
                        string ip = attr["ip"].Value;
                        string port = attr["port"].Value;
                        return new TCPClient(System.Net.IPAddress.Parse(ip), int.Parse(port));
                }
            }
            return null;
        }
    }
}
