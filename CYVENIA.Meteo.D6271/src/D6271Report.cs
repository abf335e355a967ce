/*
 * Builds a window that, when the button is pressed, asks one of four parsers for a month's table
 * from a folder under DATA. It writes the table's days, decades and month into a fixed grid of 35
 * rows by 25 columns. The constructor lays out the grid once. ShowTable picks the parser from the
 * chosen quantity, and FillRow puts each row's 24 hourly values and their sum into the row given
 * by its position. An ArgumentException from a parser is shown as a warning and leaves the grid as
 * it was.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CYVENIA.Meteo.D6271
{
    /// <summary>
    /// The month report: hourly means by day, decade and month from the daily .YML records of a
    /// device's folder in DATA.
    /// </summary>
    public class D6271Report : Form
    {
        private readonly ComboBox folderBox = new ComboBox { Width = 320 };
        /// <summary>
        /// Only the month and year are shown and stepped, but the whole DateTime value, day
        /// included, is passed to ParseData.
        /// </summary>
        private readonly DateTimePicker monthPicker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "MM.yyyy", ShowUpDown = true, Width = 80 };
        private readonly ComboBox componentBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 100 };
        private readonly ComboBox timeTypeBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 70 };
        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersWidth = 70,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
        };

        public D6271Report()
        {
            Text = "Отчёт за месяц";
            ClientSize = new Size(1200, 830);

            // The record folders are the devices' folders under DATA; another one may be typed in.
            if (Directory.Exists("DATA"))
                folderBox.Items.AddRange(Directory.GetDirectories("DATA").Select(Path.GetFileName).ToArray());
            // With no DATA folder or no subfolders, nothing is selected and the box text stays
            // empty until a folder is typed.
            if (folderBox.Items.Count > 0)
                folderBox.SelectedIndex = 0;

            componentBox.Items.AddRange(new object[] { "Radiation", "RadiationQ", "RadiationD", "RadiationR" });
            componentBox.SelectedIndex = 0;
            // Only the Radiation parser shifts the time.
            componentBox.SelectedIndexChanged += (s, e) => timeTypeBox.Enabled = componentBox.SelectedIndex == 0;
            timeTypeBox.Items.AddRange(new object[] { "utc", "local", "solar" });
            timeTypeBox.SelectedIndex = 0;

            Button showButton = new Button { Text = "Показать", AutoSize = true };
            showButton.Click += (s, e) => ShowTable();

            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panel.Controls.AddRange(new Control[]
            {
                NewLabel("Папка DATA:"), folderBox, NewLabel("Месяц:"), monthPicker,
                NewLabel("Величина:"), componentBox, NewLabel("Время:"), timeTypeBox, showButton
            });

            // Columns 0 to 23 hold hours 1 to 24 and column 24 holds the sum; FillRow writes to
            // cells by these indexes.
            for (int hour = 1; hour <= 24; hour++)
                grid.Columns.Add(hour.ToString(), hour.ToString());
            grid.Columns.Add("Sum", "Σ");
            // Sorting is off because rows are filled by position, so a sorted grid would put
            // values under the wrong row headers.
            foreach (DataGridViewColumn column in grid.Columns)
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            grid.DefaultCellStyle.Format = "0.##";

            string[] rowNames = Enumerable.Range(1, 31).Select(day => day.ToString())
                .Concat(new[] { "I", "II", "III", "Месяц" }).ToArray();
            grid.Rows.Add(rowNames.Length);
            for (int row = 0; row < rowNames.Length; row++)
                grid.Rows[row].HeaderCell.Value = rowNames[row];

            // The grid is added before the panel so that the Top-docked panel takes its strip
            // first and the Fill-docked grid gets the rest of the window.
            Controls.Add(grid);
            Controls.Add(panel);
        }

        private static Label NewLabel(string text)
        {
            return new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(6, 6, 0, 0) };
        }

        private void ShowTable()
        {
            string path = Path.Combine("DATA", folderBox.Text);
            D6271Table table;
            try
            {
                // Index 0 goes to the default case, which is the only parser that is given the
                // time type.
                switch (componentBox.SelectedIndex)
                {
                    case 1:
                        table = new YmlParserQ(path).ParseData(monthPicker.Value);
                        break;
                    case 2:
                        table = new YmlParserD(path).ParseData(monthPicker.Value);
                        break;
                    case 3:
                        table = new YmlParserR(path).ParseData(monthPicker.Value);
                        break;
                    default:
                        table = new YmlParser(path, "Radiation", (string)timeTypeBox.SelectedItem).ParseData(monthPicker.Value);
                        break;
                }
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(this, path + "\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Rows are filled in the order the table yields them: days, then decades, then the
            // month at the next index.
            int index = 0;
            foreach (C24H day in table.Days)
                FillRow(index++, day);
            foreach (C24H decade in table.Decades)
                FillRow(index++, decade);
            FillRow(index, table.Month);
            grid.AutoResizeColumns();
        }

        /// <summary>
        /// Hours without a value stay empty, and so does the sum of a row without any.
        /// </summary>
        private void FillRow(int row, I24H sums)
        {
            bool hasValue = false;
            for (int hour = 1; hour <= 24; hour++)
            {
                // Each cell takes the hour's nullable value; the 0.## format shows, for example,
                // 3.14159 as 3.14.
                grid.Rows[row].Cells[hour - 1].Value = sums[hour];
                hasValue |= sums[hour].HasValue;
            }
            grid.Rows[row].Cells[24].Value = hasValue ? (double?)sums.Sum : null;
        }
    }
}
