/*
 * A fixed-size dialog with one text box, prefilled with the current name, and OK and Cancel
 * buttons; Value gives the box's text, so a caller reads it only after ShowDialog returns OK.
 */
using System.Windows.Forms;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Asks for a device's new name; Value holds it after OK.
	/// </summary>
	public class RenameDialogForm : Form
	{
		readonly TextBox textBox = new TextBox();

		public RenameDialogForm(string text, string name)
		{
			Text = text;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(300, 70);
			textBox.SetBounds(10, 10, 280, 20);
			textBox.Text = name;
			// Each button carries its own DialogResult, so a click closes the form with that
			// result and no click handler is needed; AcceptButton and CancelButton map Enter and
			// Esc onto the same two buttons.
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new System.Drawing.Rectangle(130, 40, 75, 23) };
			var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Bounds = new System.Drawing.Rectangle(215, 40, 75, 23) };
			Controls.AddRange(new Control[] { textBox, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public string Value
		{
			get { return textBox.Text; }
		}
	}
}
