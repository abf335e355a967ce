using Archive.Sone;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CYVENIA.Meteo.Container
{
    /// <summary>
    /// Lays out RowInSoneArchiveForm rows in a TableLayoutPanel with 11 columns, one control per
    /// cell.
    /// </summary>
    public class RowInSoneArchiveFormCreator
    {
        private TableLayoutPanel _tableLayoutPanel;
        List<RowInSoneArchiveForm> _rows;

        public RowInSoneArchiveFormCreator(TableLayoutPanel tableLayoutPanel)
        {
            _tableLayoutPanel = tableLayoutPanel;
            _rows = new List<RowInSoneArchiveForm>();
        }

        /// <summary>
        /// The rows are built on the form's UI thread and are all in the returned list when this
        /// returns. Rows are appended to the same list on every call, while grid row indices
        /// restart at 0.
        /// </summary>
        public List<RowInSoneArchiveForm> AddRange(Folder[] folderNames, Form form)
        {
            // RowCount is set on the calling thread, before the controls are built in the invoked
            // work.
            _tableLayoutPanel.RowCount = folderNames.Length;
            // Invoke needs the form's handle to exist and waits for the rows.
            form.Invoke(new Action(() =>
            {
                for (int i = 0; i < folderNames.Length; i++)
                {
                    // Each folder grows the panel by 100 pixels to match the 100-pixel absolute
                    // row style added next, e.g. 3 folders add 300 pixels.
                    _tableLayoutPanel.Size = new System.Drawing.Size(_tableLayoutPanel.Size.Width, _tableLayoutPanel.Size.Height + 100);
                    _tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 100));

                    RowInSoneArchiveForm row = new RowInSoneArchiveForm(folderNames[i]);

                    _tableLayoutPanel.Controls.Add(row.ChooseFolderCheckBox, 0, i);
                    _tableLayoutPanel.Controls.Add(row.NameForArchiveTextBox, 1, i);
                    _tableLayoutPanel.Controls.Add(row.NameLabel, 2, i);

                    _tableLayoutPanel.Controls.Add(row.StartMonthComboBox, 3, i);
                    _tableLayoutPanel.Controls.Add(row.MonthLabel1, 4, i);
                    _tableLayoutPanel.Controls.Add(row.StartYearComboBox, 5, i);
                    _tableLayoutPanel.Controls.Add(row.YearLabel1, 6, i);
                    _tableLayoutPanel.Controls.Add(row.EndMonthComboBox, 7, i);
                    _tableLayoutPanel.Controls.Add(row.MonthLabel2, 8, i);
                    _tableLayoutPanel.Controls.Add(row.EndYearComboBox, 9, i);
                    _tableLayoutPanel.Controls.Add(row.YearLabel2, 10, i);

                    _rows.Add(row);
                }
            }));

            return _rows;
        }
    }
}
