/*
 * Gives the container's dialogs one shared frame: a fixed, centered window 300 wide with the given
 * inputs and OK and Cancel at the bottom right. Callers place their inputs, then call Build last.
 */
namespace CYVENIA.Meteo.Container
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The frame the container's dialogs share: a fixed window 300 wide, its inputs, then OK and
    /// Cancel at the bottom right.
    /// </summary>
    internal static class DialogFrame
    {
        internal static void Build(Form form, string text, int height, params Control[] inputs)
        {
            form.Text = text;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
            form.ClientSize = new Size(300, height);
            // The buttons sit 30 above the bottom edge, so a height of 70 puts them at y 40. The
            // bottom-right anchor keeps them in the corner if a caller later resizes the form.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, height - 30, 75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, height - 30, 75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            // The inputs are added before the buttons. With no inputs passed, the form keeps the
            // controls it added itself.
            form.Controls.AddRange(inputs);
            form.Controls.AddRange(new Control[] { ok, cancel });
            // Enter presses OK and Escape presses Cancel. Each button's DialogResult closes
            // ShowDialog with that result.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }
    }
}
