/*
 * Extends the device choice with the port's rate and a device number from 1 to 9. The base builds
 * the list in a 200-high frame, with OK and Cancel at y 170 anchored bottom-right. This
 * constructor then grows the window to 260 high, which moves the buttons to y 230. The two new
 * inputs go into the space freed at y 165 and y 195.
 */
namespace CYVENIA.Meteo.Container
{
    using System.Drawing;
    using System.Windows.Forms;
    using Communication;

    /// <summary>
    /// Device choice for a port, with the port's rate and the device's number (1..9, the channel
    /// of a polled port).
    /// </summary>
    internal class ChoiceDeviceAndSpeedForm : ChoiceDeviceForm
    {
        readonly ComboBox speedComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        readonly NumericUpDown indexUpDown = new NumericUpDown { Minimum = 1, Maximum = 9 };

        public ChoiceDeviceAndSpeedForm(ILink link) : base(link)
        {
            ClientSize = new Size(300, 260);
            // Uses the same list of rates as the block's rate dialog, with the first one, 1200,
            // selected.
            speedComboBox.Items.AddRange(ChoiceBlockSpeedForm.Speeds);
            speedComboBox.SelectedIndex = 0;
            Controls.Add(new Label { Text = "Скорость", Bounds = new Rectangle(10, 168, 100, 21) });
            speedComboBox.SetBounds(110, 165, 180, 21);
            Controls.Add(new Label { Text = "Номер", Bounds = new Rectangle(10, 198, 100, 21) });
            indexUpDown.SetBounds(110, 195, 180, 21);
            Controls.AddRange(new Control[] { speedComboBox, indexUpDown });
        }

        public int UsedSpeed
        {
            get { return (int)speedComboBox.SelectedItem; }
        }

        /// <summary>
        /// The control's range of 1 to 9 means the cast always fits in a byte.
        /// </summary>
        public byte Index
        {
            get { return (byte)indexUpDown.Value; }
        }
    }
}
