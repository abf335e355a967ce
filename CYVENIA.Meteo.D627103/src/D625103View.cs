/*
 * A radiometer view window that carries a Descriptor attribute and answers requests through
 * IRequest. The constructor merges default settings with the XML element, creates an SFA8 from a
 * device constant and the resolved index, then builds the presenter and loads its settings. The
 * IRequest members expose the device id, the hub flag, timeout, period, the presenter's
 * coefficient and a fixed request table.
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
    /// This attribute is one of the conditions the subchannel node's type scan checks, and its
    /// title becomes the launch menu text.
    /// </summary>
    [Descriptor("Цифровой пиранометр", "СФ-06", "R")]
    public class D625103View : IRadiometerView, IRequest
    {
        /// <summary>
        /// Set from the resolved index in the constructor, so it matches the index given to SFA8.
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

        double IRequest.Coefficient
        {
            // Reads through Presenter, so it depends on the parameterized constructor having
            // assigned it.
            get { return Presenter.Coefficient; }
        }

        Dictionary<String, Byte[]> IRequest.Request
        {
            get { return requests; }
        }

        /// <summary>
        /// Creates the view without a presenter or any parameters.
        /// </summary>
        internal D625103View()
        {
        }

        private IContainer components;

        /// <summary>
        /// Коэффициент.
        /// </summary>
        private Double coefficient = Double.MinValue;

        /// <summary>
        /// Запросы.
        /// </summary>
        private Dictionary<String, Byte[]> requests = new Dictionary<String, Byte[]>()
        {
            {"MIN", new Byte[]{0x3f, 0x30, 0x30}}, {"MAX", new Byte[]{0x3f, 0x30, 0x31}}
        };

        /// <summary>
        /// The defaults are timeout 500, period 2000 and index equal to the subchannel. The
        /// dictionary is replaced by Custom.TryParseElement's result, and the (byte) casts need
        /// "index" to still hold a byte. With subchannel 2 and the default kept, the device gets
        /// SFA8(0x3D, 2) and idDev 2.
        /// </summary>
        public D625103View(String name, ILink iLink, XmlElement xmlElement, Int32 subchannel, NumberOfDeviceOnSerialPort numberOfDeviceOnSerialPort, IDateTime dateTime)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                    {"timeout", 500}, 
                    {"period", 2000}, 
                    {"index", (byte)subchannel}
            };
            parameters = Custom.TryParseElement(xmlElement, parameters);
            SFA8 sfa8 = new SFA8(0x3D, (byte)parameters["index"]);
            this.idDev = (byte)parameters["index"];
            this.Presenter = new IRadiometerPresenter(name, this, sfa8, iLink, numberOfDeviceOnSerialPort, dateTime);
            this.Presenter.LoadFromElement(xmlElement);

            // The settings strip is hidden only for One; the subchannel node passes FirstExtended,
            // so views it creates keep their strip.
            if (numberOfDeviceOnSerialPort == NumberOfDeviceOnSerialPort.One)
            {
                InvsibleSettingsToolStrip();
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            // components stays null unless something assigns it; base.Dispose runs in every case.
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

            this.ClientSize = new System.Drawing.Size(616, 202);
            this.Name = "D6251View";
            this.Text = "Электронный пиранометр (СФ-06)";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
