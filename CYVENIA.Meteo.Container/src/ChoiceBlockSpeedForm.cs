namespace CYVENIA.Meteo.Container
{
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
            speedComboBox.Items.AddRange(Speeds);
            speedComboBox.SelectedIndex = 0;
            speedComboBox.SetBounds(10, 10, 280, 21);
            DialogFrame.Build(this, "Скорость", 70, speedComboBox);
        }

        public int UsedSpeed
        {
            get { return (int)speedComboBox.SelectedItem; }
        }
    }
}
