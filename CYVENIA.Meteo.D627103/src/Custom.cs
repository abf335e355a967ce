/*
 * Fills a dictionary of default settings from the attributes of an XML element, using each entry's
 * current value type to decide how the attribute with the same name is parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
namespace CYVENIA.Meteo.D627103
{
    static class Custom
    {
        public static Dictionary<string, object> TryParseElement(XmlElement xmlElement, Dictionary<string, object> _out)
        {
            double doubleValue = 0;
            int intValue = 0;
            byte byteValue = 0;
            // Keys are copied first so that entries can be reassigned inside the loop without
            // enumerating the dictionary's live key collection.
            string[] keys = _out.Keys.ToArray();
            if (xmlElement != null)
            {
                foreach (string key in keys)
                {
                    // The runtime type of the existing value picks the parser, and values of other
                    // types are left alone. An absent or unparsable attribute keeps the default:
                    // with timeout=1000 and the attribute timeout="500", the entry becomes 500.
                    switch (_out[key].GetType().Name)
                    {
                        case "Double":
                            if (Double.TryParse(xmlElement.GetAttribute(key), out doubleValue))
                                _out[key] = doubleValue;
                            break;
                        case "Int32":
                            if (Int32.TryParse(xmlElement.GetAttribute(key), out intValue))
                                _out[key] = intValue;
                            break;
                        case "Byte":
                            if (Byte.TryParse(xmlElement.GetAttribute(key), out byteValue))
                                _out[key] = byteValue;
                            break;
                        default:
                            break;
                    }
                }
            }
            return _out;
        }

    }
}
