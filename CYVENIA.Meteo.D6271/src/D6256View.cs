/*
 * Device window for the СФ-08 net radiometer. It parses calibration settings from XML, builds an
 * SF08 model for the given subchannel and hands it, with link and date-time source, to a
 * RadiometerPresenter.
 */
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    /// <summary>
    /// Балансомер (СФ-08)
    /// </summary>
    [Descriptor("Балансомер", "СФ-08")]
    public class D6256View : RadiometerView
    {
        public D6256View()
        {
        }

        public D6256View(string name, ILink iLink, XmlElement xmlElement, IDateTime dateTime, int subchannel)
        {
            _dateTime = dateTime;
            TryParseElement(xmlElement, out double coefficient, out double offset, out string measure);
            // The model needs the parsed coefficient and offset, so TryParseElement has to run
            // before it.
            SF08 sf08 = new SF08(coefficient, offset, subchannel);
            Presenter = new RadiometerPresenter(name, this, sf08, iLink, measure, dateTime);
            LoadFromElement(xmlElement);
        }

        /// <summary>
        /// Callers without a subchannel number get 0.
        /// </summary>
        public D6256View(string title, ILink iLink, XmlElement xmlElement, IDateTime dateTime) : this(title, iLink, xmlElement, dateTime, 0)
        {
        }

        #region Windows Form Designer generated code
        
        private System.ComponentModel.IContainer components;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // D6256View
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(616, 202);
            this.Name = "D6256View";
            this.Text = "Электронный балансомер (СФ-08)";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
