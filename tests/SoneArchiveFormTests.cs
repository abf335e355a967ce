/*
 * Tests the container's Sone archive dialog through its controls. The constructor writes two
 * device folders of YAML day files under a temporary DATA tree, makes that tree the working
 * directory, shows the form and pumps messages until its table has filled. Helpers walk the
 * control tree to tick a folder row, set its channel and months, enter the output folder and press
 * the create button, then read the status labels and the windows-1251 output files. The tests
 * check minute and hour CSV cells, VOD lines, a row that starts after it ends, and the row count
 * from the row creator. Dispose restores the directory and deletes the tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CYVENIA.Meteo.Container;
using CYVENIA.Meteo.Service;
using Xunit;

namespace Tests
{
    // The dialog reads DATA/ from the working directory, which the tests of this collection change
    // while no other test runs.
    [CollectionDefinition("WorkingDirectory", DisableParallelization = true)]
    public class WorkingDirectoryCollection
    {
    }

    // The container's Sone archive dialog over two record folders. Needs DISPLAY.
    [Collection("WorkingDirectory")]
    public class SoneArchiveFormTests : IDisposable
    {
        private readonly string _previousDirectory = Environment.CurrentDirectory;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "soneform" + Guid.NewGuid().ToString("N"));
        private readonly SoneArchiveForm _form = new SoneArchiveForm("local");

        public SoneArchiveFormTests()
        {
            // Records as the device views write them; "local" shifts them by the 3 hours in brackets.
            WriteDay("Порт _dev_ttyUSB0 - SF-06 1", "2021-03-01", "10:00:05 0.5 1.5", "10:00:35 1.5 2.5");
            WriteDay("Порт _dev_ttyUSB0 - SF-06 1", "2021-03-03", "09:00:10 0.4 4");
            WriteDay("Порт _dev_ttyUSB1 - SF-06 2", "2021-03-02", "11:30:00 0.2 1");
            WriteDay("Порт _dev_ttyUSB1 - SF-06 2", "2021-03-03", "09:01:00 0.8 8");
            Environment.CurrentDirectory = _root;
            _form.Show();
            // Waits up to 10 s for the table's rows to appear.
            PumpUntil(() => Table.Controls.Count == 22);
        }

        public void Dispose()
        {
            _form.Dispose();
            Environment.CurrentDirectory = _previousDirectory;
            Directory.Delete(_root, true);
        }

        private void WriteDay(string folder, string date, params string[] readings)
        {
            string path = Path.Combine(_root, "DATA", folder);
            Directory.CreateDirectory(path);
            // Each reading splits into time, radiation and millivolt. For example, "10:00:05 0.5
            // 1.5" becomes "- '10:00:05'(3;9000): {Radiation: 0.5, Millivolt: 1.5}", with the
            // doubled braces written as single ones.
            File.WriteAllLines(Path.Combine(path, date + ".YML"),
                readings.Select(r => r.Split(' ')).Select(r => string.Format("- '{0}'(3;9000): {{Radiation: {1}, Millivolt: {2}}}", r[0], r[1], r[2])));
        }

        private static IEnumerable<Control> All(Control control)
        {
            // Lists controls depth-first, each parent before its children.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Single throws unless the form holds exactly one TableLayoutPanel.
        /// </summary>
        private TableLayoutPanel Table { get { return All(_form).OfType<TableLayoutPanel>().Single(); } }

        private static void PumpUntil(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
            // Gives up after 10 s without failing; callers assert afterwards.
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        // Ticks the row of the folder shown as name and fills its channel and months of 2021.
        private void Choose(string name, string channel, string startMonth, string endMonth)
        {
            var label = Table.Controls.OfType<Label>().Single(l => l.Text == name);
            int row = Table.GetRow(label);
            ((CheckBox)Table.GetControlFromPosition(0, row)).Checked = true;
            Table.GetControlFromPosition(1, row).Text = channel;
            string[] values = { startMonth, "2021", endMonth, "2021" };
            for (int i = 0; i < 4; i++)
            {
                ((ComboBox)Table.GetControlFromPosition(3 + 2 * i, row)).SelectedItem = values[i];
            }
        }

        private string Start()
        {
            string output = Path.Combine(_root, "out");
            // The only TextBox outside the table is the output path.
            All(_form).OfType<TextBox>().Single(t => !(t.Parent is TableLayoutPanel)).Text = output;
            All(_form).OfType<Button>().Single(b => b.Text == "Создать архив").PerformClick();
            return output;
        }

        private string Status()
        {
            return string.Join("\n", All(_form).OfType<Label>().Where(l => !(l.Parent is TableLayoutPanel)).Select(l => l.Text));
        }

        private static string[] Rows(string file)
        {
            return File.ReadAllLines(file, Encoding.GetEncoding("windows-1251"));
        }

        // A line's cells under A's and B's radiation and millivolt columns, wherever the header
        // puts them: the column order follows whichever folder was read first.
        private static string[] Cells(string[] rows, int line)
        {
            string[] header = rows[0].Split(';'), cells = rows[line].Split(';');
            // Only these two column orders are accepted, and each row must have as many cells as
            // the header.
            Assert.Contains(rows[0], new[] { "дата время;A кВт/м2;B кВт/м2;A мВ;B мВ;", "дата время;B кВт/м2;A кВт/м2;B мВ;A мВ;" });
            Assert.Equal(header.Length, cells.Length);
            // With the B-first header, "A кВт/м2" is at index 2, so A's radiation is read from
            // cell 2.
            return new[] { "A кВт/м2", "B кВт/м2", "A мВ", "B мВ" }.Select(c => cells[Array.IndexOf(header, c)]).ToArray();
        }

        [Fact]
        public void TickedFoldersMakeTheMonthArchive()
        {
            Choose("Порт: _dev_ttyUSB0, Прибор: SF-06 1", "A", "3", "3");
            Choose("Порт: _dev_ttyUSB1, Прибор: SF-06 2", "B", "3", "3");
            string output = Start();
            PumpUntil(() => Status().Contains("Архив создан"));

            Assert.Contains("Архив создан", Status());
            string archive = Path.Combine(output, DataElement.Actindex + "202103pel");
            // Minute means; a channel without readings keeps its empty cells, and a minute without
            // any is not written.
            string[] day1 = Rows(Path.Combine(archive, "MINpel", "2021-03-01.csv")), day3 = Rows(Path.Combine(archive, "MINpel", "2021-03-03.csv"));
            // The 10:00 reading appears at 13:00 after the 3-hour shift.
            Assert.StartsWith("2021.03.01 13:00;", day1[1]);
            Assert.Equal(new[] { "1", "", "2", "" }, Cells(day1, 1));
            // Header plus one minute: the second reading on 1 March falls in the same minute as
            // the first.
            Assert.Equal(2, day1.Length);
            Assert.Equal(new[] { "0.4", "", "4", "" }, Cells(day3, 1));
            Assert.Equal(new[] { "", "0.8", "", "8" }, Cells(day3, 2));
            // The header, A's 09:00 minute (12:00 shifted) and B's 09:01 minute.
            Assert.Equal(3, day3.Length);
            string[] hours = Rows(Path.Combine(archive, "Hpel", "2021-03-02.csv"));
            Assert.StartsWith("2021.03.02 14:00;", hours[1]);
            // B's 11:30 reading falls in the 14:00 hour after the shift.
            Assert.Equal(new[] { "", "0.2", "", "1" }, Cells(hours, 1));
            // VOD: a row per day in date order, 24 four-character hours of mean mV / 4 * 100.
            Func<int, string, string> hour = (h, cell) => new string(' ', 4 * h) + cell + new string(' ', 92 - 4 * h);
            string blank = new string(' ', 96);
            Assert.Equal(new[] { "A", hour(13, "  50"), blank, hour(12, " 100") }, Rows(Path.Combine(archive, "VODpel", "A.vod")));
            // B has no readings on day 1, so its first day row is blank; 1 mV → 25 at hour 14, and
            // 8 mV → 200 at hour 12.
            Assert.Equal(new[] { "B", blank, hour(14, "  25"), hour(12, " 200") }, Rows(Path.Combine(archive, "VODpel", "B.vod")));
            // Every tick box is enabled again once the archive is done.
            Assert.True(Table.Controls.OfType<CheckBox>().All(c => c.Enabled));
        }

        [Fact]
        public void RowStartingAfterItsEndMakesNothing()
        {
            Choose("Порт: _dev_ttyUSB0, Прибор: SF-06 1", "A", "4", "3");
            string output = Start();

            Assert.Contains("Порт: _dev_ttyUSB0, Прибор: SF-06 1: начало позже конца", Status());
            // The refused row leaves no output folder behind.
            Assert.False(Directory.Exists(output));
        }

        [Fact]
        public void RowsAreInTheListWhenAddRangeReturns()
        {
            // The relative "DATA" resolves against the working directory set in the constructor.
            var folders = Directory.GetDirectories("DATA").Select(d => new Archive.Sone.Folder(d)).ToArray();
            Assert.Equal(2, new RowInSoneArchiveFormCreator(new TableLayoutPanel()).AddRange(folders, _form).Count);
        }
    }
}
