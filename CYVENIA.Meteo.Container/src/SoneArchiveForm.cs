/*
 * Builds the Sone archive from the ticked record folders under DATA. OnLoad fills one row per
 * folder. The start button checks each ticked row's channel name and month range and groups a
 * reader per channel under each month. Those months are handed to ComplexSoneArchiveCreator on a
 * pool thread under a static lock. The result is shown on the UI thread, and the controls stay
 * disabled while the archive is being made.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Archive.Sone;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.Container
{
    /// <summary>
    /// The Sone archive dialog: one row per record folder under DATA/ (relative to the working
    /// directory), an output folder and a start button that makes the archive of the ticked rows.
    /// </summary>
    public class SoneArchiveForm : Form
    {
        /// <summary>
        /// ComplexSoneArchiveCreator keeps static state, so two archives are never made at once,
        /// even from two dialogs.
        /// </summary>
        private static readonly object _createArchiveLock = new object();

        /// <summary>
        /// Given unchanged to every TelnerenMeteoArchiveReader that the start button creates.
        /// </summary>
        private string _typeOfTime;
        private TableLayoutPanel _tableLayoutPanel;
        private TextBox _outputFolderTextBox;
        private Button _startButton;
        private Label _statusLabel;
        private List<RowInSoneArchiveForm> _rows;

        /// <param name="typeOfTime">"utc", "local" or "solar", as TelnerenMeteoArchiveReader takes it.</param>
        public SoneArchiveForm(string typeOfTime)
        {
            _typeOfTime = typeOfTime;
            Text = "Архив Sone";
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(1100, 450);

            // AutoSize lets the table grow by one row per folder. The panel around it scrolls once
            // the rows are taller than the form.
            _tableLayoutPanel = new TableLayoutPanel() { ColumnCount = 11, Location = new Point(0, 0), Size = new Size(1080, 0), AutoSize = true };
            var rowsPanel = new Panel() { Dock = DockStyle.Fill, AutoScroll = true };
            rowsPanel.Controls.Add(_tableLayoutPanel);

            _outputFolderTextBox = new TextBox() { Bounds = new Rectangle(120, 10, 700, 20) };
            var browseButton = new Button() { Text = "...", Bounds = new Rectangle(825, 9, 30, 23) };
            browseButton.Click += BrowseButton_Click;
            _startButton = new Button() { Text = "Создать архив", Bounds = new Rectangle(870, 9, 120, 23) };
            _startButton.Click += StartButton_Click;
            _statusLabel = new Label() { Bounds = new Rectangle(10, 40, 1080, 40) };
            var bottomPanel = new Panel() { Dock = DockStyle.Bottom, Height = 85 };
            bottomPanel.Controls.Add(new Label() { Text = "Папка архива:", Bounds = new Rectangle(10, 13, 110, 20) });
            bottomPanel.Controls.AddRange(new Control[] { _outputFolderTextBox, browseButton, _startButton, _statusLabel });

            // The bottom panel is added last, so it is docked first and the rows panel fills the
            // space above it.
            Controls.Add(rowsPanel);
            Controls.Add(bottomPanel);
        }

        /// <summary>
        /// The rows are added through Invoke, so only once the handle exists.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // With no DATA folder the form opens with no rows.
            string[] directories = Directory.Exists("DATA") ? Directory.GetDirectories("DATA") : new string[0];
            _rows = new RowInSoneArchiveFormCreator(_tableLayoutPanel).AddRange(directories.Select(d => new Folder(d)).ToArray(), this);
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            // The browser opens on the folder that is currently typed in.
            using (var dialog = new FolderBrowserDialog() { SelectedPath = _outputFolderTextBox.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _outputFolderTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void StartButton_Click(object sender, EventArgs e)
        {
            // Surrounding spaces are trimmed, so a path of only spaces counts as empty.
            string outputFolder = _outputFolderTextBox.Text.Trim();
            if (outputFolder.Length == 0)
            {
                _statusLabel.Text = "Не выбрана папка архива";
                return;
            }

            var messages = new List<string>();
            // Month start -> channel name -> reader; a name may appear only once in a month.
            var byMonth = new SortedDictionary<DateTime, Dictionary<string, TelnerenMeteoArchiveReader>>();
            // The same list is disabled before the work and enabled again after it, so the rows
            // touched match even if ticks change meanwhile.
            var selectedRows = _rows.Where(r => r.ChooseFolderCheckBox.Checked).ToList();
            foreach (var row in selectedRows)
            {
                var item = new SelectionArchiveItem
                {
                    FolderName = row.Folder.Path,
                    ChannelName = row.NameForArchiveTextBox.Text.Trim(),
                    StartYear = (string)row.StartYearComboBox.SelectedItem,
                    StartMonth = (string)row.StartMonthComboBox.SelectedItem,
                    EndYear = (string)row.EndYearComboBox.SelectedItem,
                    EndMonth = (string)row.EndMonthComboBox.SelectedItem
                };
                // An empty name stops the whole run. A row whose start is after its end is only
                // skipped below.
                if (item.ChannelName.Length == 0)
                {
                    _statusLabel.Text = string.Format("{0}: не задано имя канала", row.Folder.Name);
                    return;
                }

                var converter = new DateTimeConverter(item.StartYear, item.StartMonth, item.EndYear, item.EndMonth);
                if (!converter.IsDateTimeValid())
                {
                    messages.Add(string.Format("{0}: начало позже конца, пропущено", row.Folder.Name));
                    continue;
                }

                // Adds this row's reader to every month of its range.
                foreach (DateTime month in converter.GetDateTimes())
                {
                    if (!byMonth.ContainsKey(month))
                    {
                        byMonth[month] = new Dictionary<string, TelnerenMeteoArchiveReader>();
                    }
                    // Two ticked rows with the same name in a shared month stop the run. For
                    // example, two rows named "A" that both cover 03.2020 give the message for
                    // 03.2020.
                    if (byMonth[month].ContainsKey(item.ChannelName))
                    {
                        _statusLabel.Text = string.Format("Имя канала \"{0}\" повторяется в {1:MM.yyyy}", item.ChannelName, month);
                        return;
                    }
                    byMonth[month].Add(item.ChannelName, new TelnerenMeteoArchiveReader(row.Folder, item.ChannelName, _typeOfTime));
                }
            }

            // Reached when nothing is ticked or every ticked row was skipped. The skip messages
            // are shown with it.
            if (byMonth.Count == 0)
            {
                messages.Add("Нечего архивировать");
                _statusLabel.Text = string.Join("; ", messages);
                return;
            }

            // The SortedDictionary keeps the months in ascending order, and each month's readers
            // become one ArchiveModel.
            var models = byMonth.Select(p => new ArchiveModel { MonthDate = p.Key, ArchiveReaders = p.Value.Values.ToList() }).ToList();
            // DataElement.Actindex is read here on the UI thread, and the task receives only the
            // string.
            string actindex = DataElement.Actindex;
            _startButton.Enabled = false;
            selectedRows.ForEach(r => r.Enable(false));
            messages.Add("Создаётся архив...");
            _statusLabel.Text = string.Join("; ", messages);
            // The lock keeps archive creation serial across every open dialog, since the form's
            // own disabled button only guards this one dialog.
            Task.Run(() =>
            {
                lock (_createArchiveLock)
                {
                    ComplexSoneArchiveCreator.CreateArchive(models, outputFolder, actindex);
                }
            }).ContinueWith(t => BeginInvoke(new Action(() =>
            {
                // The last message, "Создаётся архив...", is replaced by the result while any
                // earlier skip messages stay. GetBaseException unwraps the task's
                // AggregateException.
                messages[messages.Count - 1] = t.IsFaulted ? "Ошибка: " + t.Exception.GetBaseException().Message : "Архив создан в " + outputFolder;
                _statusLabel.Text = string.Join("; ", messages);
                selectedRows.ForEach(r => r.Enable(true));
                _startButton.Enabled = true;
            })));
        }
    }
}
