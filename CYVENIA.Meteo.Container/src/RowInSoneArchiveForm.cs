/*
 * Builds one row of WinForms controls for a single folder: a selection checkbox, a name text box,
 * a label showing the folder's name, and start and end month and year drop-downs, each followed by
 * a short unit label. The constructor creates the controls, fills the drop-downs and selects the
 * current month and year in both date pairs. The text box and the four drop-downs start disabled,
 * and the checkbox handler switches them on or off together. Enable sets the checkbox's own state
 * as well. The controls are exposed as properties so that a container can place them in a layout,
 * and this class never adds them to a parent itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Archive.Sone;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.Container
{
    public class RowInSoneArchiveForm
    {
        /// <summary>
        /// InitialValues reads Folder.Name for the label during construction, so the folder passed
        /// in must not be null.
        /// </summary>
        public Folder Folder { get; private set; }
        public CheckBox ChooseFolderCheckBox { get; private set; }
        public TextBox NameForArchiveTextBox { get; private set; }
        public Label NameLabel { get; private set; }
        public ComboBox StartMonthComboBox { get; private set; }
        public Label MonthLabel1 { get; private set; }
        public ComboBox StartYearComboBox { get; private set; }
        public Label YearLabel1 { get; private set; }
        public ComboBox EndMonthComboBox { get; private set; }
        public Label MonthLabel2 { get; private set; }
        public ComboBox EndYearComboBox { get; private set; }
        public Label YearLabel2 { get; private set; }


        /// <summary>
        /// The months are in order, so an item's index is its month minus one; for example, March
        /// (Month 3) maps to index 2, which holds "3".
        /// </summary>
        private string[] months = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };
        /// <summary>
        /// Filled in InitialValues with one string per year, from 2020 up to and including the
        /// current year.
        /// </summary>
        private string[] _years;

        public RowInSoneArchiveForm(Folder folder)
        {
            Folder = folder;
            ChooseFolderCheckBox = new CheckBox()
            {
                Anchor = AnchorStyles.None,
                AutoSize = true,
                Size = new Size(22, 21),
                UseVisualStyleBackColor = true
            };
            // Starts disabled, like the four drop-downs. These inputs become editable only through
            // the checkbox handler or through Enable.
            NameForArchiveTextBox = new TextBox()
            {
                Enabled = false,
                Anchor = AnchorStyles.None,
                Margin = new System.Windows.Forms.Padding(4),
                Size = new Size(193, 39)
            };
            NameLabel = new Label()
            {
                Anchor = AnchorStyles.Left,
                AutoSize = true,
                Margin = new System.Windows.Forms.Padding(4, 0, 4, 0),
            };

            // DropDownList lets the user pick only from the listed items and not type free text.
            StartMonthComboBox = new ComboBox()
            {
                Anchor = AnchorStyles.Right,
                FormattingEnabled = false,
                Margin = new System.Windows.Forms.Padding(4),
                Enabled = false,
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            StartYearComboBox = new ComboBox()
            {
                Anchor = AnchorStyles.Right,
                FormattingEnabled = false,
                Margin = new System.Windows.Forms.Padding(4),
                Enabled = false,
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            EndMonthComboBox = new ComboBox()
            {
                Anchor = AnchorStyles.Right,
                FormattingEnabled = false,
                Margin = new System.Windows.Forms.Padding(4),
                Enabled = false,
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            EndYearComboBox = new ComboBox()
            {
                Anchor = AnchorStyles.Right,
                FormattingEnabled = false,
                Margin = new System.Windows.Forms.Padding(0),
                Enabled = false,
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            MonthLabel1 = new Label()
            {
                Anchor = AnchorStyles.None,
                AutoSize = true,
                Margin = new System.Windows.Forms.Padding(0),
                TextAlign = ContentAlignment.MiddleCenter
            };
            MonthLabel2 = new Label()
            {
                Anchor = AnchorStyles.None,
                AutoSize = true,
                Margin = new System.Windows.Forms.Padding(0),
                TextAlign = ContentAlignment.MiddleCenter
            };
            YearLabel1 = new Label()
            {
                Anchor = AnchorStyles.None,
                AutoSize = true,
                Margin = new System.Windows.Forms.Padding(0)
            };
            YearLabel2 = new Label()
            {
                Anchor = AnchorStyles.None,
                AutoSize = true,
                Margin = new System.Windows.Forms.Padding(0)
            };

            ChooseFolderCheckBox.CheckedChanged += ChooseFolderCheckBox_CheckedChanged;
            InitialValues();
        }

        /// <summary>
        /// Enable(false) also disables the checkbox and locks the whole row. Enable(true) turns the
        /// inputs on even when the box is unchecked, so they stop following the checkbox until its
        /// state next changes.
        /// </summary>
        internal void Enable(bool v)
        {
            ChooseFolderCheckBox.Enabled = v;
            NameForArchiveTextBox.Enabled = v;
            StartMonthComboBox.Enabled = v;
            StartYearComboBox.Enabled = v;
            EndMonthComboBox.Enabled = v;
            EndYearComboBox.Enabled = v;
        }

        private void InitialValues()
        {
            NameLabel.Text = Folder.Name;
            StartMonthComboBox.Items.AddRange(months);
            // Month is in the range 1 to 12, so Month - 1 is always a valid index into the twelve
            // items.
            StartMonthComboBox.SelectedIndex = DateTime.Now.Month - 1;
            EndMonthComboBox.Items.AddRange(months);
            EndMonthComboBox.SelectedIndex = DateTime.Now.Month - 1;
            MonthLabel1.Text = "м";
            MonthLabel2.Text = "м";
            YearLabel1.Text = "г";
            YearLabel2.Text = "г";

            var curYear = DateTime.Now.Year;
            // The array length counts both end years; in 2024, for example, 2024 - 2020 + 1 gives
            // 5 entries, "2020" through "2024".
            _years = new string[curYear - 2020 + 1];
            for (int i = 2020; i <= curYear; i++)
            {
                _years[i - 2020] = i.ToString();
            }
            StartYearComboBox.Items.AddRange(_years);
            // The last index holds the current year, so both year pickers default to it.
            StartYearComboBox.SelectedIndex = _years.Length - 1;
            EndYearComboBox.Items.AddRange(_years);
            EndYearComboBox.SelectedIndex = _years.Length - 1;
        }

        /// <summary>
        /// Keeps the text box and the four drop-downs in step with the checkbox. The checkbox and
        /// the labels themselves are left unchanged here.
        /// </summary>
        private void ChooseFolderCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ChooseFolderCheckBox.Checked == true) //выбрали для добавления в архив
            {
                NameForArchiveTextBox.Enabled = true;
                StartMonthComboBox.Enabled = true;
                StartYearComboBox.Enabled = true;
                EndMonthComboBox.Enabled = true;
                EndYearComboBox.Enabled = true;
            }
            else
            {
                NameForArchiveTextBox.Enabled = false;
                StartMonthComboBox.Enabled = false;
                StartYearComboBox.Enabled = false;
                EndMonthComboBox.Enabled = false;
                EndYearComboBox.Enabled = false;
            }
        }
    }
}
