/*
 * Shows the day and night storm criteria in two rows of text boxes, each a start time and a
 * threshold list, and rebuilds an H24StormsCriteria from the four texts when OK is pressed. OK has
 * no DialogResult of its own: OkClick sets it only after both TimeOfDayCriteria are built, so text
 * they reject keeps the form open and shows their ArgumentException message instead.
 */
using System;
using System.Windows.Forms;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Edits the day and night storm criteria: each one's start time and thresholds ("-300; 200; 300").
	/// </summary>
	public class StormsCriteriaDialog : Form
	{
		readonly TextBox dayStart = new TextBox();
		readonly TextBox dayThresholds = new TextBox();
		readonly TextBox nightStart = new TextBox();
		readonly TextBox nightThresholds = new TextBox();
		/// <summary>
		/// Replaced only inside a successful OkClick, so after Cancel or a rejected text Criteria
		/// still gives the object passed to the constructor.
		/// </summary>
		H24StormsCriteria criteria;

		public StormsCriteriaDialog(H24StormsCriteria criteria)
		{
			this.criteria = criteria;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(360, 110);
			AddRow("День с", dayStart, criteria.Day.Start.ToString(), dayThresholds, criteria.Day.Text, 10);
			AddRow("Ночь с", nightStart, criteria.Night.Start.ToString(), nightThresholds, criteria.Night.Text, 40);
			// Unlike cancel, no DialogResult is set here; setting it would close the form on every
			// click, even when OkClick rejected the texts.
			var ok = new Button { Text = "OK", Bounds = new System.Drawing.Rectangle(190, 75, 75, 23) };
			var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Bounds = new System.Drawing.Rectangle(275, 75, 75, 23) };
			ok.Click += OkClick;
			Controls.AddRange(new Control[] { ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// top is the row's y in client pixels, 10 for the day row and 40 for the night row; the
		/// label sits 3 px lower to line up with the text in the boxes.
		/// </summary>
		void AddRow(string label, TextBox start, string startText, TextBox thresholds, string thresholdsText, int top)
		{
			Controls.Add(new Label { Text = label, Bounds = new System.Drawing.Rectangle(10, top + 3, 60, 20) });
			start.SetBounds(70, top, 70, 20);
			start.Text = startText;
			thresholds.SetBounds(150, top, 200, 20);
			thresholds.Text = thresholdsText;
			Controls.AddRange(new Control[] { start, thresholds });
		}

		void OkClick(object sender, EventArgs e)
		{
			try
			{
				// Both criteria are built before the field is assigned, so a bad night row leaves
				// criteria unchanged even when the day row parsed.
				criteria = new H24StormsCriteria(
					new TimeOfDayCriteria(dayStart.Text, dayThresholds.Text),
					new TimeOfDayCriteria(nightStart.Text, nightThresholds.Text));
				DialogResult = DialogResult.OK;
			}
			catch (ArgumentException exception)
			{
				MessageBox.Show(this, exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		public H24StormsCriteria Criteria
		{
			get { return criteria; }
		}
	}
}
