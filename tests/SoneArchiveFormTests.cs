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
            WriteDay("Порт _dev_ttyUSB1 - SF-06 2", "2021-03-02", "11:30:00 0.2 1");
            Environment.CurrentDirectory = _root;
            _form.Show();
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
            File.WriteAllLines(Path.Combine(path, date + ".YML"),
                readings.Select(r => r.Split(' ')).Select(r => string.Format("- '{0}'(3;9000): {{Radiation: {1}, Millivolt: {2}}}", r[0], r[1], r[2])));
        }

        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private TableLayoutPanel Table { get { return All(_form).OfType<TableLayoutPanel>().Single(); } }

        private static void PumpUntil(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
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

        [Fact]
        public void TickedFoldersMakeTheMonthArchive()
        {
            Choose("Порт: _dev_ttyUSB0, Прибор: SF-06 1", "A", "3", "3");
            Choose("Порт: _dev_ttyUSB1, Прибор: SF-06 2", "B", "3", "3");
            string output = Start();
            PumpUntil(() => Status().Contains("Архив создан"));

            Assert.Contains("Архив создан", Status());
            string archive = Path.Combine(output, DataElement.Actindex + "202103pel");
            Assert.Equal("2021.03.01 13:00;1;2;", Rows(Path.Combine(archive, "MINpel", "2021-03-01.csv"))[1]);
            Assert.Equal("2021.03.02 14:00;0.2;1;", Rows(Path.Combine(archive, "Hpel", "2021-03-02.csv"))[1]);
            // Hour 13 of day 1: mean 2 mV / 4 * 100.
            Assert.Contains(new string(' ', 52) + "  50" + new string(' ', 40), Rows(Path.Combine(archive, "VODpel", "A.vod")));
            Assert.Equal("B", Rows(Path.Combine(archive, "VODpel", "B.vod"))[0]);
            Assert.True(Table.Controls.OfType<CheckBox>().All(c => c.Enabled));
        }

        [Fact]
        public void RowStartingAfterItsEndMakesNothing()
        {
            Choose("Порт: _dev_ttyUSB0, Прибор: SF-06 1", "A", "4", "3");
            string output = Start();

            Assert.Contains("Порт: _dev_ttyUSB0, Прибор: SF-06 1: начало позже конца", Status());
            Assert.False(Directory.Exists(output));
        }
    }
}
