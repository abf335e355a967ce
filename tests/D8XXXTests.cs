/*
 * Drives the calibration dialog for named sensors through its modal loop: edits and button clicks
 * run from a timer or the Shown event, because ShowDialog blocks the test until the dialog closes.
 * The tests check that a bad number keeps the dialog open, that a comma decimal is accepted, that
 * edits come back through SETSUN8 and that cancelling leaves the caller's dictionary as it was.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CYVENIA.Meteo.D8XXX;
using Xunit;

namespace Tests
{
    public class D8XXXTests
    {
        [Fact]
        public void CalibrationDialogStaysOpenOnABadNumberAndReturnsTheEditedOffset()
        {
            var settings = new Dictionary<string, double> { { "S", 1 }, { "S_Z", 0.5 }, { "S_K", 10.2 }, { "D", 0 }, { "D_Z", 0 }, { "D_K", 9.8 }, { "Q", 1 }, { "Q_Z", -0.1 }, { "Q_K", 11.3 } };
            using (var dialog = new OctoPiranometerSettingDialog(settings, new[] { "S", "D", "Q" }))
            {
                // S_Z is the offset box the tests edit; button1 accepts and button2 cancels.
                var offset = (TextBox)dialog.Controls.Find("S_Z", true)[0];
                var ok = (Button)dialog.Controls.Find("button1", true)[0];
                bool openAfterBadNumber = false;
                var timer = new Timer { Interval = 200 };
                // Runs twice: the first tick types a bad number and presses OK, which should leave
                // the dialog open; the second records that, types a valid offset and presses OK
                // again.
                timer.Tick += (s, e) =>
                {
                    if (offset.Text != "x")
                    {
                        offset.Text = "x";
                        ok.PerformClick();
                        return;
                    }
                    timer.Stop();
                    openAfterBadNumber = dialog.Visible;
                    offset.Text = "0.75";
                    // Moving focus from the box to the button raises the box's focus-change events
                    // before the click, in case the dialog reads the value there.
                    dialog.ActiveControl = offset;
                    dialog.ActiveControl = ok;
                    ok.PerformClick();
                };
                timer.Start();
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                Assert.True(openAfterBadNumber);
                Assert.Equal(0.75, dialog.SETSUN8["S_Z"]);
            }
        }

        private static Dictionary<string, double> Setting()
        {
            return new Dictionary<string, double> { { "S", 1 }, { "S_Z", 0.5 }, { "S_K", 10.2 }, { "D", 0 }, { "D_Z", 0 }, { "D_K", 9.8 }, { "Q", 1 }, { "Q_Z", -0.1 }, { "Q_K", 11.3 } };
        }

        // Shows the dialog, does what is given and presses the button; a dialog that this left
        // open ends with Abort.
        private static DialogResult Run(OctoPiranometerSettingDialog dialog, string button, System.Action edit)
        {
            dialog.Shown += (s, e) =>
            {
                edit();
                ((Button)dialog.Controls.Find(button, true)[0]).PerformClick();
                // Setting DialogResult on a modal form closes it, which is what makes ShowDialog
                // return here.
                if (dialog.DialogResult == DialogResult.None)
                    dialog.DialogResult = DialogResult.Abort;
            };
            return dialog.ShowDialog();
        }

        [Fact]
        public void CalibrationDialogWithOnlySListedTakesACommaOffsetOnOk()
        {
            // D and Q are not listed: their boxes stay empty and hidden.
            using (var dialog = new OctoPiranometerSettingDialog(Setting(), new[] { "S" }))
            {
                var offset = (TextBox)dialog.Controls.Find("S_Z", true)[0];
                Assert.Equal(DialogResult.OK, Run(dialog, "button1", () =>
                {
                    dialog.ActiveControl = offset;
                    // A comma decimal separator must still parse to 0.75.
                    offset.Text = "0,75";
                    dialog.ActiveControl = dialog.Controls.Find("button1", true)[0];
                }));
                Assert.Equal(0.75, dialog.SETSUN8["S_Z"]);
            }
        }

        [Fact]
        public void CancelledCalibrationDialogLeavesTheCallersSetting()
        {
            var setting = Setting();
            using (var dialog = new OctoPiranometerSettingDialog(setting, new[] { "S", "D" }))
            {
                Assert.Equal(DialogResult.Cancel, Run(dialog, "button2", () => ((CheckBox)dialog.Controls.Find("S", true)[0]).Checked = false));
            }
            // Compared with a fresh copy of the same values, so any change made through the
            // cancelled dialog to the passed dictionary fails the test.
            Assert.Equal(Setting(), setting);
        }
    }
}
