/*
 * Window for one radiometer channel. The constructor reads a coefficient, an offset and a measure
 * string from an XML element and builds an SF06 on the chosen subchannel from them. It then hands
 * that sensor, the link and the clock to a RadiometerPresenter bound to this view.
 */
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;
using System.Windows.Forms;
using System.Xml;

namespace CYVENIA.Meteo.D6271
{
    [Descriptor("Актинометр", "СФ-12")]
    public class D6265View : RadiometerView
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Leaves Presenter and _dateTime unset; only the parameterized constructors wire a
        /// presenter.
        /// </summary>
        public D6265View()
        {
        }

        public D6265View(string name, ILink iLink, XmlElement xmlElement, IDateTime dateTime, int subchannel)
        {
            _dateTime = dateTime;
            double coefficient, offset;
            string measure;
            // The out values from this call feed SF06 and the presenter directly below.
            TryParseElement(xmlElement, out coefficient, out offset, out measure);
            var sf06 = new SF06(coefficient, offset, subchannel);
            Presenter = new RadiometerPresenter(name, this, sf06, iLink, measure, dateTime);
            // Reads the rest of the same XML element only after Presenter has been assigned.
            LoadFromElement(xmlElement);
        }

        /// <summary>
        /// Delegates with subchannel 0.
        /// </summary>
        public D6265View(string title, ILink iLink, XmlElement xmlElement, IDateTime dateTime) : this(title, iLink, xmlElement, dateTime, 0)
        {
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal; the base disposal runs in every
            // case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // D6265View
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
