using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D627103
{
    /// <summary>
    /// The window of a digital SFA8 radiometer (base of D625103View, D625603View and D626503View;
    /// the container knows them by this base name): shows what its IRadiometerPresenter hands it
    /// and offers the presenter's settings, chart, report and storm criteria. The views' own
    /// InitializeComponent is never called; this class builds the window.
    /// </summary>
    public class IRadiometerView : Form, IHandler, RadiometerInterface
    {
        protected int timeOut = 500;
        protected int period = 2000;
        private IRadiometerPresenter presenter;

        private readonly AntiAliasingLabel radiationLabel = new AntiAliasingLabel { Name = "radiationLabel" };
        private readonly AntiAliasingLabel coefficientLabel = new AntiAliasingLabel { Name = "coefficientLabel" };
        private readonly AntiAliasingLabel timeLabel = new AntiAliasingLabel { Name = "timeLabel" };
        private readonly AntiAliasingLabel statusLabel = new AntiAliasingLabel { Name = "statusLabel" };
        private readonly ToolStripItem settingsItem;

        public IRadiometerView()
        {
            ClientSize = new Size(616, 202);

            var toolStrip = new ToolStrip();
            settingsItem = toolStrip.Items.Add("Настройка");
            settingsItem.Click += (s, e) => presenter.ShowPropertiesDialog();
            toolStrip.Items.Add("График").Click += (s, e) => Start(() => presenter.RunChartViewer("\"-p Radiation\""));
            toolStrip.Items.Add("Отчёт").Click += (s, e) => Start(presenter.RunReportViewer);
            toolStrip.Items.Add("Критерии грозы").Click += (s, e) => presenter.RunCriteriaDialog();

            var panel = new Panel { Dock = DockStyle.Fill };
            radiationLabel.Font = new Font(Font.FontFamily, 20, FontStyle.Bold);
            int top = 5;
            string[] captions = { "Радиация", "Коэффициент", "Время", "Состояние" };
            AntiAliasingLabel[] labels = { radiationLabel, coefficientLabel, timeLabel, statusLabel };
            for (int i = 0; i < labels.Length; i++)
            {
                int height = labels[i] == radiationLabel ? 40 : 22;
                panel.Controls.Add(new Label { Text = captions[i], Bounds = new Rectangle(5, top, 120, height), TextAlign = ContentAlignment.MiddleLeft });
                labels[i].SetBounds(130, top, 480, height);
                labels[i].TextAlign = ContentAlignment.MiddleLeft;
                labels[i].SetValue((double?)null);
                panel.Controls.Add(labels[i]);
                top += height + 4;
            }

            Controls.Add(panel);
            Controls.Add(toolStrip);
        }

        internal IRadiometerPresenter Presenter
        {
            get { return presenter; }
            set
            {
                presenter = value;
                Text = presenter.Text;
            }
        }

        /// <summary>
        /// Hides the polling settings where the presenter does not poll (the container's virtual
        /// block polls instead).
        /// </summary>
        protected void InvsibleSettingsToolStrip()
        {
            settingsItem.Visible = false;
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
            presenter.SetDateTime(dateTime);
        }

        /// <summary>
        /// Closing the window stops the presenter's polling and its link subscription.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            presenter?.Close();
            base.OnFormClosed(e);
        }

        // The derived views implement IRequest; the presenter reads the poll through this interface.
        bool RadiometerInterface.IsHub { get { return ((IRequest)this).IsHub; } }
        byte RadiometerInterface.IdDev { get { return ((IRequest)this).IdDev; } }
        Dictionary<string, byte[]> RadiometerInterface.Request { get { return ((IRequest)this).Request; } }

        public void SetData(double coefficient, double offset)
        {
            OnFormThread(() => SetCoefficient(coefficient));
        }

        public void SetData(double? radiation, double? coefficient, DateTime dateTime, string status)
        {
            OnFormThread(() =>
            {
                radiationLabel.SetValue(radiation, "0.0");
                SetCoefficient(coefficient);
                timeLabel.Text = dateTime.ToString("HH:mm:ss");
                statusLabel.Text = status;
                CheckStorm(radiation);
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

        public void SetTime(string time)
        {
            OnFormThread(() => timeLabel.Text = time);
        }

        public string Status
        {
            set { OnFormThread(() => statusLabel.Text = value); }
        }

        /// <summary>
        /// double.MinValue means the sensor has not sent its coefficient yet.
        /// </summary>
        private void SetCoefficient(double? coefficient)
        {
            coefficientLabel.SetValue(coefficient == double.MinValue ? null : coefficient, "0.00");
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
