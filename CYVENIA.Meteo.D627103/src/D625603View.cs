/*
 * A radiometer view that works like the other view classes, differing in its descriptor, its
 * device constant and its window text. Its constructor merges default settings with the XML
 * element, builds an SFA8 and a presenter, and hides the settings strip for a lone device. Two
 * private TryParseElement helpers read typed attributes from an element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;

using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;
using CYVENIA.Communication;


namespace CYVENIA.Meteo.D627103
{
    /// <summary>
    /// Its title is listed in the subchannel node's launch menu when the type scan picks this class
    /// up.
    /// </summary>
    [Descriptor("Цифровой балансомер", "СФ-08", "R")]
    public class D625603View : IRadiometerView, IRequest
    {
        private byte idDev;
        byte IRequest.IdDev
        {
            get { return idDev; }
            set { idDev = value; }
        }

        private bool isHub;

        bool IRequest.IsHub
        {
            get { return isHub; }
            set { isHub = value; }
        }

        private IContainer components;

        /// <summary>
        /// timeOut.
        /// </summary>
        private int timeOut = 500;

        /// <summary>
        /// Reads and writes the timeOut field, which starts at 500.
        /// </summary>
        int IRequest.TimeOut
        {
            get { return timeOut; }
            set { timeOut = value; }
        }

        int IRequest.Period
        {
            get { return period; }
            set { period = value; }
        }

        /// <summary>
        /// Коэффициент.
        /// </summary>
        private Double coefficient = Double.MinValue;

        double IRequest.Coefficient
        {
            // Delegates to Presenter, so it needs the parameterized constructor to have run.
            get { return Presenter.Coefficient; }
        }

        /// <summary>
        /// Запрос.
        /// </summary>
        private Dictionary<String, Byte[]> requests = new Dictionary<String, Byte[]>()
        {
            {"MIN", new Byte[]{0x3f, 0x30, 0x30}}, {"MAX", new Byte[]{0x3f, 0x30, 0x31}}
        };

        Dictionary<String, Byte[]> IRequest.Request
        {
            get { return requests; }
        }

        /// <summary>
        /// Leaves Presenter and every parameter unset.
        /// </summary>
        public D625603View()
        {

        }


        /// <summary>
        /// The defaults are timeout 500, period 2000 and index equal to the subchannel, merged by
        /// Custom.TryParseElement. With subchannel 1 and the index kept, the device gets SFA8(0x3B,
        /// 1) and idDev 1.
        /// </summary>
        public D625603View(String name, ILink iLink, XmlElement xmlElement, Int32 subchannel, NumberOfDeviceOnSerialPort numberOfDeviceOnSerialPort, IDateTime dateTime)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                    {"timeout", 500}, 
                    {"period", 2000}, 
                    {"index", (byte)subchannel}
            };

            parameters = Custom.TryParseElement(xmlElement, parameters);
            SFA8 sfa8 = new SFA8(0x3B, (byte)parameters["index"]);
            this.idDev = (byte)parameters["index"];
            this.Presenter = new IRadiometerPresenter(name, this, sfa8, iLink, numberOfDeviceOnSerialPort, dateTime);
            this.Presenter.LoadFromElement(xmlElement);

            // Hides the settings strip only when one device shares the serial port.
            if (numberOfDeviceOnSerialPort == NumberOfDeviceOnSerialPort.One)
            {
                InvsibleSettingsToolStrip();
            }
        }

        /// <summary>
        /// Updates _out in place and returns it. For each key, it parses the attribute of the same
        /// name as the type of the current value and replaces the value only when parsing succeeds.
        /// For example, {"timeout": 500} with timeout="750" becomes 750, while "abc" leaves 500. It
        /// needs a non-null element.
        /// </summary>
        private Dictionary<string, object> TryParseElement(XmlElement xmlElement, Dictionary<string, object> _out)
        {
            Double d = 0;
            Int32 n = 0;
            Byte b = 0;

            foreach (String key in _out.Keys)
            {
                // The match is on the runtime type's simple name; a value of any type other than
                // Double, Int32 or Byte is left untouched.
                switch (_out[key].GetType().Name)
                {
                    case "Double":
                        // Double.TryParse uses the current culture, so whether "1.5" or "1,5"
                        // parses depends on the machine's settings.
                        if (Double.TryParse(xmlElement.GetAttribute(key), out d))
                        {
                            _out[key] = d;
                        }
                        break;

                    case "Int32":
                        if (Int32.TryParse(xmlElement.GetAttribute(key), out n))
                        {
                            _out[key] = n;
                        }
                        break;

                    case "Byte":
                        if (Byte.TryParse(xmlElement.GetAttribute(key), out b))
                        {
                            _out[key] = b;
                        }
                        break;
                }
            }
            return _out;
        }

        /// <summary>
        /// Builds a new dictionary that holds only the attributes that parse. A null element yields
        /// an empty dictionary, and an index outside 0–255, such as "300", is left out.
        /// </summary>
        private Dictionary<String, Object> TryParseElement(XmlElement xmlElement)
        {
            Dictionary<String, Object> _out = new Dictionary<String, Object>();
            Double d = 0;
            Int32 n = 0;
            Byte b = 0;

            if (xmlElement != null)
            {
                if (Double.TryParse(xmlElement.GetAttribute("coefficient"), out d))
                {
                    _out[@"coefficient"] = d;
                }
                if (Double.TryParse(xmlElement.GetAttribute("offset"), out d))
                {
                    _out[@"offset"] = d;
                }
                if (Int32.TryParse(xmlElement.GetAttribute("timeout"), out n))
                {
                    _out[@"timeout"] = n;
                }
                if (Int32.TryParse(xmlElement.GetAttribute("period"), out n))
                {
                    _out[@"period"] = n;
                }
                if (Byte.TryParse(xmlElement.GetAttribute("index"), out b))
                {
                    _out[@"index"] = b;
                }
            }
            return _out;
        }


        protected override void Dispose(Boolean disposing)
        {
            // components is disposed only during explicit disposal, and only when it was assigned.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// </summary>
        private void InitializeComponent()
        {
           
            // 
            // View
            // 
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
           
            this.ClientSize = new System.Drawing.Size(616, 202);
            this.Name = "D625603View";
            this.Text = "Электронный балансомер (СФ-08)";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
