/*
 * Shows text drawn with anti-aliased, grid-fitted glyphs and turns nullable numbers into label
 * text. A null value becomes "----". Doubles are formatted with the invariant culture, so the
 * decimal separator is always a dot whatever the system locale.
 */
using System.ComponentModel;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;

namespace CYVENIA.Meteo
{
    class AntiAliasingLabel : Label
    {
        private IContainer components;

        public AntiAliasingLabel()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The hint is set before base.OnPaint so the base label draws its text with it.
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            base.OnPaint(e);
        }

        public void SetValue(int? value)
        {
            // The int overload passes no culture, so it uses the current culture.
            Text = value.HasValue ? value.ToString() : "----";
        }

        public void SetValue(double? value)
        {
            if (value.HasValue)
            {
                Text = value.Value.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                Text = "----";
            }
        }

        public void SetValue(double? value, string format)
        {
            if (value.HasValue)
            {
                // With format "F1", 12.345 is shown as "12.3".
                Text = value.Value.ToString(format, CultureInfo.InvariantCulture);
            }
            else
            {
                Text = "----";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
