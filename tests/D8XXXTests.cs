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
                var offset = (TextBox)dialog.Controls.Find("S_Z", true)[0];
                var ok = (Button)dialog.Controls.Find("button1", true)[0];
                bool openAfterBadNumber = false;
                var timer = new Timer { Interval = 200 };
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
    }
}
