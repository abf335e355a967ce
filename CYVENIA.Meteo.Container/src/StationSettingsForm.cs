/*
 * Edits the station's longitude, latitude, actinometric index and country in one shared dialog
 * frame, each as a labelled row. The owner reads the four properties after OK.
 */
namespace CYVENIA.Meteo.Container
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The station's settings: longitude (east positive), latitude (north positive), actinometric
    /// index and country.
    /// </summary>
    internal class StationSettingsForm : Form
    {
        /// <summary>
        /// NumericUpDown throws when a Value outside Minimum to Maximum is set. So the
        /// constructor's longitude must lie in -180..180 and its latitude in -90..90.
        /// </summary>
        readonly NumericUpDown longitudeUpDown = new NumericUpDown { Minimum = -180, Maximum = 180, DecimalPlaces = 2 };
        readonly NumericUpDown latitudeUpDown = new NumericUpDown { Minimum = -90, Maximum = 90, DecimalPlaces = 2 };
        readonly TextBox indexTextBox = new TextBox();
        readonly TextBox countryTextBox = new TextBox();

        public StationSettingsForm(decimal longitude, decimal latitude, string index, string country)
        {
            longitudeUpDown.Value = longitude;
            latitudeUpDown.Value = latitude;
            indexTextBox.Text = index;
            countryTextBox.Text = country;
            string[] labels = { "Долгота", "Широта", "Индекс", "Страна" };
            Control[] fields = { longitudeUpDown, latitudeUpDown, indexTextBox, countryTextBox };
            // Each row is 30 below the last. Row 3 (country) puts its field at y 100, which leaves
            // room above the buttons that Build places at y 130.
            for (int i = 0; i < fields.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Bounds = new Rectangle(10, 13 + 30 * i, 100, 20) });
                fields[i].SetBounds(110, 10 + 30 * i, 180, 20);
                Controls.Add(fields[i]);
            }
            // No inputs are passed, since the loop has already added the labels and fields.
            DialogFrame.Build(this, "Настройки станции", 160);
        }

        public decimal Longitude { get { return longitudeUpDown.Value; } }
        public decimal Latitude { get { return latitudeUpDown.Value; } }
        public string Index { get { return indexTextBox.Text; } }
        public string Country { get { return countryTextBox.Text; } }
    }
}
