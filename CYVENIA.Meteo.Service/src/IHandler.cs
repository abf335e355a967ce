/*
 * Declares a named handler that raises Storm events, fills and loads XML elements, takes an
 * IDateTime source and can be closed.
 */
using System;
using System.Xml;

using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.Service
{
    public interface IHandler
    {
        string Name { get; set; }
        event EventHandler<StormEventArgs> Storm;

        void Close();
         XmlElement FillXmlElement(XmlElement xmlElement);
        void LoadFromElement(XmlElement xmlElement);

        void SetDateTime(IDateTime dateTime);
    }
}
