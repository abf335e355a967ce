namespace CYVENIA.Meteo.Container
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Choice of the port's rate for the hardware interface block.
    /// </summary>
    internal class ChoiceBlockSpeedForm : Form
    {
        /// <summary>
        /// Rates that the serial port accepts: multiples of 1200.
        /// </summary>
        internal static readonly object[] Speeds = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        readonly ComboBox speedComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public ChoiceBlockSpeedForm()
        {
            Text = "Скорость";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(300, 70);
            speedComboBox.Items.AddRange(Speeds);
            speedComboBox.SelectedIndex = 0;
            speedComboBox.SetBounds(10, 10, 280, 21);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, 40, 75, 23) };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 40, 75, 23) };
            Controls.AddRange(new Control[] { speedComboBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int UsedSpeed
        {
            get { return (int)speedComboBox.SelectedItem; }
        }
    }
}
