/*
 * Edits the virtual block's polling period in milliseconds. The value is kept between 100 and
 * 3600000, which is one hour, in steps of 100.
 */
namespace CYVENIA.Meteo.Container
{
    using System.Windows.Forms;

    /// <summary>
    /// The virtual block's polling period in milliseconds.
    /// </summary>
    internal class TimePeriodSettingsWindow : Form
    {
        readonly NumericUpDown periodUpDown = new NumericUpDown { Minimum = 100, Maximum = 3600000, Increment = 100 };

        public TimePeriodSettingsWindow(string period)
        {
            // The text must parse as a decimal in the current culture and lie within 100..3600000,
            // or this line throws.
            periodUpDown.Value = decimal.Parse(period);
            periodUpDown.SetBounds(10, 10, 280, 20);
            DialogFrame.Build(this, "Период опроса, мс", 70, periodUpDown);
        }

        public int Period
        {
            get { return (int)periodUpDown.Value; }
        }
    }
}
