/*
 * Builds a modal dialog that loads a radiometer's coefficient and offset into two number boxes and
 * offers the unit from a fixed list. After the dialog closes, the caller reads what the user set
 * through Measure, Coefficient and Offset.
 */
using System.Drawing;
using System.Windows.Forms;

using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6271
{
    /// <summary>
    /// Settings of an analogue radiometer: the unit shown, and the coefficient and offset that turn
    /// its millivolts into radiation.
    /// </summary>
    class RadiometerSettingDialog : Form
    {
        private readonly ComboBox measureBox = new ComboBox();
        private readonly NumericUpDown coefficientBox = new NumericUpDown();
        private readonly NumericUpDown offsetBox = new NumericUpDown();

        public RadiometerSettingDialog(SF08 instrument)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(300, 130);

            // The items are the names RadiometerPresenter.GetUnitMeasure knows.
            measureBox.DropDownStyle = ComboBoxStyle.DropDownList;
            measureBox.Items.AddRange(new object[] { "Вт/м²", "кВт/м²", "МДж/м²" });
            // Range and decimals are set before the values because a box starts with a range of 0
            // to 100, so assigning an offset of -5 first would throw ArgumentOutOfRangeException;
            // the instrument's values must lie within ±100000.
            foreach (NumericUpDown box in new[] { coefficientBox, offsetBox })
            {
                box.DecimalPlaces = 4;
                box.Minimum = -100000;
                box.Maximum = 100000;
            }
            coefficientBox.Value = (decimal)instrument.Coefficient;
            offsetBox.Value = (decimal)instrument.Offset;

            Controls.Add(new Label { Text = "Единицы", Bounds = new Rectangle(10, 13, 110, 20) });
            Controls.Add(new Label { Text = "Коэффициент", Bounds = new Rectangle(10, 40, 110, 20) });
            Controls.Add(new Label { Text = "Смещение, мВ", Bounds = new Rectangle(10, 67, 110, 20) });
            measureBox.SetBounds(130, 10, 160, 20);
            coefficientBox.SetBounds(130, 37, 160, 20);
            offsetBox.SetBounds(130, 64, 160, 20);
            // The DialogResult on each button closes the modal dialog with that result, and
            // AcceptButton and CancelButton let Enter and Esc press them.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, 97, 75, 23) };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 97, 75, 23) };
            Controls.AddRange(new Control[] { measureBox, coefficientBox, offsetBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Measure
        {
            // This is null while no item is selected, which is the case until a value is set or
            // the user picks one.
            get { return (string)measureBox.SelectedItem; }
            set { measureBox.SelectedItem = value; }
        }

        public double Coefficient
        {
            get { return (double)coefficientBox.Value; }
        }

        public double Offset
        {
            get { return (double)offsetBox.Value; }
        }
    }
}
