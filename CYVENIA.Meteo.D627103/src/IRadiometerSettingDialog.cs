/*
 * Builds a modal dialog that shows a poll period and a reply timeout in two number boxes and
 * returns them as whole milliseconds once OK or Cancel closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CYVENIA.Meteo.D627103
{
    /// <summary>
    /// Polling settings of a digital radiometer alone on a port: the period between polls and
    /// the time to wait for a reply, both in milliseconds.
    /// </summary>
    class IRadiometerSettingDialog : Form
    {
        private readonly NumericUpDown periodBox = new NumericUpDown();
        private readonly NumericUpDown timeOutBox = new NumericUpDown();

        public IRadiometerSettingDialog(int period, int timeOut)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(300, 103);

            foreach (NumericUpDown box in new[] { periodBox, timeOutBox })
            {
                // The default range of 0 to 100 would reject a period such as 2000, so the maximum
                // is raised to int.MaxValue, which also keeps the int casts in the getters from
                // overflowing; the minimum stays 0, so a negative value passed in throws.
                box.Maximum = int.MaxValue;
                // The arrows step by 100 ms, for example from 2000 to 2100.
                box.Increment = 100;
            }
            periodBox.Value = period;
            timeOutBox.Value = timeOut;

            Controls.Add(new Label { Text = "Период опроса, мс", Bounds = new Rectangle(10, 13, 150, 20) });
            Controls.Add(new Label { Text = "Ожидание ответа, мс", Bounds = new Rectangle(10, 40, 150, 20) });
            periodBox.SetBounds(170, 10, 120, 20);
            timeOutBox.SetBounds(170, 37, 120, 20);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, 70, 75, 23) };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 70, 75, 23) };
            Controls.AddRange(new Control[] { periodBox, timeOutBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int Period
        {
            get { return (int)periodBox.Value; }
        }

        public int TimeOut
        {
            get { return (int)timeOutBox.Value; }
        }
    }
}
