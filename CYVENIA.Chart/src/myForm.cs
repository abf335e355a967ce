/*
 * Draws the day files of one folder as line series on a chart, for a day range that the user
 * picks. The constructor reads the command line, builds the chart and toolbar, and then looks for
 * dates in file names of the form yyyy-MM-dd.YML. It sets both date pickers to the latest of those
 * dates and saves the first line that contains '{' in firstRecord. ShowRecords runs when the form
 * loads and again on each "Показать" click. It picks a parser from firstRecord and reads the
 * range. HasRecords then rebuilds the check boxes, or shows a message when nothing was read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CYVENIA.Chart
{
    /// <summary>
    /// Main window: the records of the folder "-f" for the parameter "-p" in the time "-t", one day
    /// range at a time. The parser is chosen by the first record of the folder: "RadiationX" gives
    /// the 8-value records, "RadiationQ" the Q/D/R records, a digit after '{' the numbered channels,
    /// anything else the named parameter.
    /// </summary>
    class myForm : Form
    {
        /// <summary>
        /// Nine colours make nine series, Series[0] to Series[8]. These indexes are what the check
        /// boxes and the channel numbers 1 to 9 refer to.
        /// </summary>
        private static readonly Color[] SeriesColors = { Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Magenta, Color.Teal, Color.Black };

        /// <summary>
        /// GetCommandLineArgs puts the program's own path first, so it is skipped and only the real
        /// arguments are parsed.
        /// </summary>
        private CommandArgumentParser arguments = new CommandArgumentParser(Environment.GetCommandLineArgs().Skip(1).ToArray());
        private myChart chart = new myChart();
        private DateTimePicker from = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
        private DateTimePicker to = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
        private FlowLayoutPanel seriesPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        private Label message = new Label { Dock = DockStyle.Top, AutoSize = true, ForeColor = Color.Red, Visible = false };
        private string firstRecord;

        public myForm()
        {
            // Must run before Parameter, TypeOfTime or Folder are read, starting with the title on
            // the next line.
            arguments.Parse();
            Text = "CYVENIA.Chart: " + arguments.Parameter + " (" + arguments.TypeOfTime + ") " + arguments.Folder;
            ClientSize = new Size(900, 560);

            chart.Dock = DockStyle.Fill;
            chart.ChartAreas.Add(new ChartArea());
            foreach (var color in SeriesColors)
            {
                // This names the area added just above by the name the collection gives it. The
                // series bind to it only if the two names match.
                chart.Series.Add(new Series { ChartArea = "ChartArea1", Color = color, ChartType = SeriesChartType.Line, XValueType = ChartValueType.DateTime });
            }

            var toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            toolbar.Controls.Add(new Label { Text = "с", AutoSize = true, Anchor = AnchorStyles.Left });
            toolbar.Controls.Add(from);
            toolbar.Controls.Add(new Label { Text = "по", AutoSize = true, Anchor = AnchorStyles.Left });
            toolbar.Controls.Add(to);
            AddButton(toolbar, "Показать", ShowRecords);
            AddButton(toolbar, "+", () => chart.Zoom(2));
            AddButton(toolbar, "−", () => chart.Zoom(0.5));
            AddButton(toolbar, "Сброс", chart.InSize);
            AddButton(toolbar, "Справка", () => new HelpForm().Show(this));

            // Docked controls are laid out from the last one added. So the toolbar takes the top
            // edge first, the check-box panel and the message go below it, and the chart fills
            // what is left.
            Controls.Add(chart);
            Controls.Add(message);
            Controls.Add(seriesPanel);
            Controls.Add(toolbar);

            // The range starts on the last day recorded.
            var dates = RecordDates();
            // With no dated files, or no folder, the method returns before Directory.GetFiles
            // runs. firstRecord stays null and Load is never hooked, so a later click only repeats
            // this message.
            if (dates.Length == 0)
            {
                ShowMessage("Нет записей в папке " + arguments.Folder);
                return;
            }
            from.Value = to.Value = dates.Last();
            // FirstOrDefault stops reading at the first matching line. The line is taken from
            // whichever file GetFiles lists first, not from a dated file in particular.
            firstRecord = Directory.GetFiles(arguments.Folder, "*.YML").SelectMany(File.ReadLines).FirstOrDefault(l => l.Contains('{'));
            Load += (s, e) => ShowRecords();
        }

        /// <summary>
        /// Wraps a parameterless action as the button's Click handler, so lambdas and method groups
        /// can be passed alike.
        /// </summary>
        private static void AddButton(Control panel, string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => action();
            panel.Controls.Add(button);
        }

        /// <summary>
        /// The days that have a record file named yyyy-MM-dd.YML, in order.
        /// </summary>
        private DateTime[] RecordDates()
        {
            // A missing folder gives no dates, which the constructor reports as an empty folder.
            if (!Directory.Exists(arguments.Folder))
            {
                return new DateTime[0];
            }
            var dates = new List<DateTime>();
            foreach (var file in Directory.GetFiles(arguments.Folder, "*.YML"))
            {
                DateTime date;
                // Names that don't parse exactly, such as "notes.YML", are skipped.
                if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    dates.Add(date);
                }
            }
            // Sorted so that dates.Last() in the constructor is the latest day.
            return dates.OrderBy(d => d).ToArray();
        }

        private async void ShowRecords()
        {
            // Only reached when the folder had no record line with '{'. The constructor then
            // showed the same message and never hooked Load.
            if (firstRecord == null)
            {
                ShowMessage("Нет записей в папке " + arguments.Folder);
                return;
            }
            // .Date drops the time of day that a picker may carry, so whole days are compared.
            DateTime start = from.Value.Date, end = to.Value.Date;
            // The checks run in this order. A record containing both "RadiationX:" and
            // "RadiationQ:" takes the 8-value branch.
            if (firstRecord.Contains("RadiationX:"))
            {
                DateTime[] time;
                double[] s, d, q, r, b, qk, qet, x;
                new YmlParser(arguments.Folder).ReadData(start, end, out time, out s, out d, out q, out r, out b, out qk, out qet, out x);
                // The names are listed in the same order as the arrays passed to SetData: q, d, r,
                // s, b, qk, qet, x.
                if (HasRecords(time.Length, "Q", "D", "R", "S", "B", "Qk", "Qet", "X"))
                    chart.SetData(time, q, d, r, s, b, qk, qet, x, true, true, true, true, true, true, true, true);
            }
            else if (firstRecord.Contains("RadiationQ:"))
            {
                DateTime[] time;
                double[] q, d, r;
                new YmlParser(arguments.Folder).ReadData(start, end, out time, out q, out d, out r);
                if (HasRecords(time.Length, "Q", "D", "R"))
                    chart.SetData(time, q, d, r);
            }
            else if (char.IsDigit(firstRecord[firstRecord.IndexOf('{') + 1]))
            {
                var parser = new ZoneParser(arguments.Folder, arguments.TypeOfTime);
                parser.Parse(start, end);
                // Channel n goes to Series[n - 1], so channels 1 to 9 are shown.
                var channels = Enumerable.Range(1, 9).Select(parser.GetChannel).ToArray();
                // The names array keeps a null slot for each missing channel, so each name stays
                // at its channel's Series index. For example, if only channels 2 and 5 exist, the
                // count is 2 and boxes are made for Series[1] and Series[4] only.
                if (HasRecords(channels.Count(c => c != null), channels.Select(c => c == null ? null : "Канал " + c.Number).ToArray()))
                    chart.SetData(channels.Where(c => c != null));
            }
            else
            {
                var lines = new List<Line>();
                // Both ends are inclusive and days without a file are skipped. If start is later
                // than end the loop never runs, and the empty list leads to the no-records
                // message.
                for (var day = start; day <= end; day = day.AddDays(1))
                {
                    string file = Path.Combine(arguments.Folder, day.ToString("yyyy-MM-dd") + ".YML");
                    if (File.Exists(file))
                    {
                        // Each day is awaited before the next one, so the lines are appended in
                        // date order.
                        lines.AddRange(await new FileReader(file, arguments.TypeOfTime, arguments.Parameter).ReadAsync());
                    }
                }
                if (HasRecords(lines.Count, arguments.Parameter))
                    chart.SetData(lines.Select(l => l.DateTime).ToArray(), lines.Select(l => l.Value).ToArray());
            }
        }

        /// <summary>
        /// With records, puts one check box per named series (Series[i] for names[i]) and returns
        /// true; without, says so and returns false.
        /// </summary>
        private bool HasRecords(int count, params string[] names)
        {
            // Runs before the count check, so the last range's boxes are removed even when nothing
            // was found.
            seriesPanel.Controls.Clear();
            if (count == 0)
            {
                chart.Reset();
                ShowMessage("Нет записей " + arguments.Parameter + " с " + from.Value.ToShortDateString() + " по " + to.Value.ToShortDateString() + " в папке " + arguments.Folder);
                return false;
            }
            message.Visible = false;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == null)
                    continue;
                // A for loop has one shared variable, so each handler needs its own copy.
                // Capturing i itself would give names.Length in every handler.
                int index = i;
                // Checked is set from Series[i].Enabled, so the box shows the series' current
                // visibility.
                var box = new CheckBox { Text = names[i], AutoSize = true, ForeColor = chart.Series[i].Color, Checked = chart.Series[i].Enabled };
                box.CheckedChanged += (s, e) => chart.SetSeriaVisibility(box.Checked, index);
                seriesPanel.Controls.Add(box);
            }
            return true;
        }

        private void ShowMessage(string text)
        {
            message.Text = text;
            message.Visible = true;
        }
    }
}
