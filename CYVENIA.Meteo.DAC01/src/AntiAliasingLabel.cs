using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Globalization;

namespace CYVENIA.Meteo.DAC01
{
    class AntiAliasingLabel : Label
    {
        /// <summary>
        /// Alpha 0 marks the normal colour as not yet captured; OnPaint replaces it with ForeColor
        /// on the first paint outside a storm. Until then it is Empty, which gives the label the
        /// inherited colour.
        /// </summary>
        private Color DefaultColor = Color.Empty;
        private Color StormColor = Color.FromArgb(245, 10, 0);
		
        #region Component Designer generated code
        private System.ComponentModel.IContainer components;

        protected override void OnPaint(PaintEventArgs e)
        {
            // Captured only once and not while the storm colour is shown, so red storm colouring
            // is never taken as the normal colour.
            if (DefaultColor.A == 0 && this.ForeColor != StormColor)
            {
                DefaultColor = this.ForeColor;
            }
            // Set before base.OnPaint so the base drawing of the text uses smoothing.
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            base.OnPaint(e);
        }

        public void SetValue(Int32? value)
        {
            if (value.HasValue)
            {
                this.Text = value.ToString();
            }
            else
            {
                // A missing reading also drops any storm colour.
                this.ForeColor = this.DefaultColor;
                this.Text = "--1--";
            }
        }

        public void SetValue(double? value)
        {
            if (value.HasValue)
            {
                // Invariant culture always writes a dot as the decimal separator, e.g. 12.5,
                // whatever the system locale.
                this.Text = value.Value.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                this.ForeColor = this.DefaultColor;
                this.Text = "--2--";
            }
        }

        public void SetValue(double? value, string format)
        {
            if (value.HasValue)
            {
                this.Text = value.Value.ToString(format, CultureInfo.InvariantCulture);
            }
            else
            {
                this.ForeColor = this.DefaultColor;
                this.Text = "--?--";
            }
        }

        public bool Storm
        {
            set { this.ForeColor = value ? StormColor : DefaultColor; }
        }

        /// <summary>
        /// Очистка используемых ресурсов.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
 
        #endregion

    }
}
