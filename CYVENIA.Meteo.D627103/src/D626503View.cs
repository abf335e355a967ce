/*
 * A radiometer view laid out like the other view classes. Its default timeout is 1000 where they
 * use 500, and it has its own device constant and descriptor. Its constructor merges settings,
 * builds SFA8 and the presenter, and hides the settings strip when the port has a single device. A
 * private helper reads optional typed attributes.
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
    /// Its title appears in the subchannel node's launch menu once the type scan collects this
    /// class.
    /// </summary>
    [Descriptor("Цифровой актинометр", "СФ-12", "R")]
    public class D626503View : IRadiometerView, IRequest
    {
        /// <summary>
        /// Set in the constructor from the resolved index.
        /// </summary>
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
        /// Backed by timeOut, whose field initializer is 500.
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
            // Read through Presenter, which only the parameterized constructor assigns.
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
        /// Builds the view with no presenter and no parameters.
        /// </summary>
        public D626503View()
        {

        }


        /// <summary>
        /// The timeout default here is 1000; period 2000 and index equal to the subchannel match
        /// the other views. The result of Custom.TryParseElement must still hold a byte under
        /// "index" for the casts below.
        /// </summary>
        public D626503View(String name, ILink iLink, XmlElement xmlElement, Int32 subchannel, NumberOfDeviceOnSerialPort numberOfDeviceOnSerialPort, IDateTime dateTime)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                    {"timeout", 1000}, 
                    {"period", 2000}, 
                    {"index", (byte)subchannel}
            };

            parameters = Custom.TryParseElement(xmlElement, parameters);
            // With subchannel 0 and the default index kept, this gives SFA8(0x3A, 0), and idDev
            // becomes 0 as well.
            SFA8 sfa8 = new SFA8(0x3A, (byte)parameters["index"]);
            this.idDev = (byte)parameters["index"];
            this.Presenter = new IRadiometerPresenter(name, this, sfa8, iLink, numberOfDeviceOnSerialPort, dateTime);
            this.Presenter.LoadFromElement(xmlElement);

            // Only the One setting hides the settings strip; the FirstExtended value passed by the
            // subchannel node keeps it.
            if (numberOfDeviceOnSerialPort == NumberOfDeviceOnSerialPort.One)
            {
                InvsibleSettingsToolStrip();
            }
        }


        /// <summary>
        /// Returns a new dictionary with an entry only for each attribute that parses; a null
        /// element gives an empty result.
        /// </summary>
        private Dictionary<String, Object> TryParseElement(XmlElement xmlElement)
        {
            Dictionary<String, Object> _out = new Dictionary<String, Object>();
            Double d = 0;
            Int32 n = 0;
            Byte b = 0;

            if (xmlElement != null)
            {
                // Double.TryParse follows the current culture's decimal separator.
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
                // An index above 255 or below 0 fails Byte.TryParse and is left out.
                if (Byte.TryParse(xmlElement.GetAttribute("index"), out b))
                {
                    _out[@"index"] = b;
                }
            }
            return _out;
        }

        protected override void Dispose(Boolean disposing)
        {
            // Disposes components only when disposing is true and components was assigned, then
            // always calls base.Dispose.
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
            this.SuspendLayout();
            // 
            // View
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(616, 202);
            this.Name = "D6265View";
            this.Text = "Электронный актинометр (СФ-12)";
            this.ResumeLayout(false);
            this.PerformLayout();
            
        }

        #endregion
    }
}
