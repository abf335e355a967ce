/*
 * Device window for the СФ-06 pyranometer. Its constructor reads calibration settings from XML and
 * builds an SF06 model for the given subchannel. It then hands view, model, link and date-time
 * source to a RadiometerPresenter.
 */
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    /// <summary>
    /// Пиранометр (СФ-06)
    /// </summary>
    [Descriptor("Пиранометр", "СФ-06")]
    public class D6251View : RadiometerView
    {
        /// <summary>
        /// Leaves the presenter and model unset.
        /// </summary>
        internal D6251View()
        {
        }

        /// <summary>
        /// The XML parameters supply coefficient, offset and measure; the subchannel number is
        /// passed on to the SF06 model.
        /// </summary>
        public D6251View(string name, ILink iLink, XmlElement xmlElement, IDateTime dateTime, int subchannel)
        {
            _dateTime = dateTime;
            // This must run first, because the coefficient and offset feed the model built next.
            // The element is the saved Parameters node, or null for a window added from the menu.
            TryParseElement(xmlElement, out double coefficient, out double offset, out string measure);
            SF06 sf06 = new SF06(coefficient, offset, subchannel);
            Presenter = new RadiometerPresenter(name, this, sf06, iLink, measure, dateTime);
            LoadFromElement(xmlElement);
        }

        /// <summary>
        /// Callers that give no subchannel number pass 0 to the model.
        /// </summary>
        public D6251View(string title, ILink iLink, XmlElement xmlElement, IDateTime dateTime) : this(title, iLink, xmlElement, dateTime, 0)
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
            // D6251View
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
