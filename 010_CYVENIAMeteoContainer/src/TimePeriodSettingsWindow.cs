namespace CYVENIA.Meteo.Container
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The virtual block's polling period in milliseconds.
    /// </summary>
    internal class TimePeriodSettingsWindow : Form
    {
        readonly NumericUpDown periodUpDown = new NumericUpDown { Minimum = 100, Maximum = 3600000, Increment = 100 };

        public TimePeriodSettingsWindow(string period)
        {
            Text = "Период опроса, мс";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(300, 70);
            periodUpDown.Value = decimal.Parse(period);
            periodUpDown.SetBounds(10, 10, 280, 20);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, 40, 75, 23) };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 40, 75, 23) };
            Controls.AddRange(new Control[] { periodUpDown, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int Period
        {
            get { return (int)periodUpDown.Value; }
        }
    }
}
