using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml;

using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    /// <summary>
    /// The window of an analogue radiometer (base of D6251View, D6256View and D6265View): shows
    /// what its RadiometerPresenter hands it and offers the presenter's settings, chart, report and
    /// storm criteria. The views' own InitializeComponent is never called; this class builds the
    /// window.
    /// </summary>
    public class RadiometerView : Form, IHandler, RadiometerInterface
    {
        protected IDateTime _dateTime;
        private RadiometerPresenter presenter;
        private string measure;

        private readonly Label valueLabel = new Label();
        private readonly Label millivoltLabel = new Label();
        private readonly Label statusLabel = new Label();
        private readonly Label timeLabel = new Label();
        private readonly Label settingsLabel = new Label();
        private readonly Chart chart = new Chart();
        private readonly Series series = new Series();
        private readonly Queue<DateTime> times = new Queue<DateTime>();

        public RadiometerView()
        {
            ClientSize = new Size(616, 202);

            var toolStrip = new ToolStrip();
            toolStrip.Items.Add("Настройка").Click += (s, e) => presenter.ShowPropertiesDialog();
            toolStrip.Items.Add("График").Click += (s, e) => Start(() => presenter.RunChartViewer("\"-p Radiation\""));
            toolStrip.Items.Add("Отчёт").Click += (s, e) => Start(presenter.RunReportViewer);
            toolStrip.Items.Add("Критерии грозы").Click += (s, e) => presenter.RunCriteriaDialog();

            var panel = new Panel { Dock = DockStyle.Left, Width = 260 };
            valueLabel.Font = new Font(Font.FontFamily, 16, FontStyle.Bold);
            int top = 5;
            foreach (Label label in new[] { valueLabel, millivoltLabel, statusLabel, timeLabel, settingsLabel })
            {
                label.SetBounds(5, top, 250, label == valueLabel ? 32 : 20);
                top += label.Height + 4;
                panel.Controls.Add(label);
            }

            // The chart of recent values.
            chart.Dock = DockStyle.Fill;
            chart.ChartAreas.Add(new ChartArea());
            series.ChartType = SeriesChartType.Line;
            series.XValueType = ChartValueType.DateTime;
            series.Color = Color.Blue;
            chart.Series.Add(series);

            Controls.Add(chart);
            Controls.Add(panel);
            Controls.Add(toolStrip);
        }

        internal RadiometerPresenter Presenter
        {
            get { return presenter; }
            set
            {
                presenter = value;
                Text = presenter.Text;
            }
        }

        /// <summary>
        /// Reads the attributes RadiometerPresenter.FillXmlElement writes: coefficient 1, offset 0
        /// and no measure when the element or an attribute is absent.
        /// </summary>
        protected void TryParseElement(XmlElement xmlElement, out double coefficient, out double offset, out string measure)
        {
            coefficient = 1;
            offset = 0;
            measure = null;
            if (xmlElement != null)
            {
                if (!double.TryParse(xmlElement.GetAttribute("coefficient"), out coefficient)) coefficient = 1;
                if (!double.TryParse(xmlElement.GetAttribute("offset"), out offset)) offset = 0;
                measure = xmlElement.GetAttribute("measure");
            }
        }

        string IHandler.Name
        {
            get { return presenter.Name; }
            set
            {
                presenter.Name = value;
                Text = presenter.Text;
            }
        }

        public event EventHandler<StormEventArgs> Storm;

        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            return presenter.FillXmlElement(xmlElement);
        }

        public void LoadFromElement(XmlElement xmlElement)
        {
            presenter.LoadFromElement(xmlElement);
        }

        public void SetDateTime(IDateTime dateTime)
        {
            _dateTime = dateTime;
            presenter.SetDateTime(dateTime);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            presenter?.Close();
            base.OnFormClosed(e);
        }

        public void SetData(double coefficient, double offset, string measure)
        {
            OnFormThread(() =>
            {
                this.measure = measure;
                settingsLabel.Text = string.Format("Коэффициент: {0}, смещение: {1} мВ", coefficient, offset);
            });
        }

        public void SetData(double? value, double? millivolt, string status, IDateTime dateTime)
        {
            DateTime time = dateTime.DateTime;
            string text = dateTime.GetDateAndTime();
            OnFormThread(() =>
            {
                valueLabel.Text = value.HasValue ? string.Format("{0:0.###} {1}", value, measure) : "—";
                millivoltLabel.Text = millivolt.HasValue ? string.Format("{0:0.000} мВ", millivolt) : "— мВ";
                statusLabel.Text = status;
                timeLabel.Text = text;
                AddPoint(value, time);
                CheckStorm(value);
            });
        }

        /// <summary>
        /// Raises Storm when the value reaches another of the presenter's storm criteria; the
        /// container sounds the alarm on a rise.
        /// </summary>
        private void CheckStorm(double? value)
        {
            StormEventArgs storm = presenter.CheckStorm(value);
            if (storm != null) Storm?.Invoke(this, storm);
        }

        public void SetData(double? value, DateTime time)
        {
            OnFormThread(() => AddPoint(value, time));
        }

        public void ClearChart()
        {
            OnFormThread(() =>
            {
                series.Points.Clear();
                times.Clear();
                chart.Invalidate();
            });
        }

        public string Status
        {
            set { OnFormThread(() => statusLabel.Text = value); }
        }

        /// <summary>
        /// The chart keeps the same six hours back from the newest point as RadiometerPresenter.
        /// </summary>
        private void AddPoint(double? value, DateTime time)
        {
            series.Points.AddXY(time, value);
            times.Enqueue(time);
            while (times.Peek() < time.AddHours(-6))
            {
                times.Dequeue();
                series.Points.RemoveAt(0);
            }
            chart.Invalidate();
        }

        /// <summary>
        /// Readings arrive on the link's thread; the controls are changed on the window's thread.
        /// </summary>
        private void OnFormThread(Action action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// The chart and the report are other programs of the suite, started by name from the
        /// working folder.
        /// </summary>
        private void Start(Action run)
        {
            try
            {
                run();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }
    }
}
