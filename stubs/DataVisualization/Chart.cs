// Stand-in for System.Windows.Forms.DataVisualization.Charting, the .NET Framework chart control,
// whose Chart throws NotImplementedException under Mono. It holds only the members the chart
// program (CYVENIA.Chart) uses and draws every enabled series as lines scaled to the axes of the
// first chart area.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartElementType { Nothing, PlottingArea, Gridlines, DataPoint }

    public enum DateTimeIntervalType { Auto }

    public enum LabelMarkStyle { None, LineSideMark }

    public enum SeriesChartType { Line }

    public enum ChartValueType { Auto, DateTime }

    /// <summary>
    /// This stub paints every enabled series into the first chart area as plain lines, whatever its
    /// ChartType or ChartArea name, whereas the library's Chart draws each series by its chart type
    /// in the chart area it names.
    /// </summary>
    public class Chart : Control
    {
        private readonly ToolTip toolTip = new ToolTip();
        private string toolTipText;

        public Chart()
        {
            ChartAreas = new ChartAreaCollection(this);
            Series = new SeriesCollection(this);
            BackColor = Color.White;
            DoubleBuffered = true;
        }

        public ChartAreaCollection ChartAreas { get; }

        public SeriesCollection Series { get; }

        public event EventHandler<ToolTipEventArgs> GetToolTipText;

        /// <summary>
        /// The client area less room for the axis labels on the left and below.
        /// </summary>
        internal Rectangle PlotArea => new Rectangle(60, 10, Math.Max(1, Width - 80), Math.Max(1, Height - 60));

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (GetToolTipText == null || ChartAreas.Count == 0)
                return;
            // The hit test here only gives PlottingArea or Nothing; the library's chart reports
            // DataPoint or Gridlines when the pointer is over one.
            var type = PlotArea.Contains(e.Location) ? ChartElementType.PlottingArea : ChartElementType.Nothing;
            var args = new ToolTipEventArgs(e.X, e.Y, new HitTestResult(type, ChartAreas[0]));
            GetToolTipText(this, args);
            if (args.Text == toolTipText)
                return;
            toolTipText = args.Text;
            if (string.IsNullOrEmpty(toolTipText))
                toolTip.Hide(this);
            else
                toolTip.Show(toolTipText, this, e.X + 12, e.Y + 12);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ChartAreas.Count == 0)
                return;
            Graphics g = e.Graphics;
            Rectangle plot = PlotArea;
            AxisScaleView x = ChartAreas[0].AxisX.ScaleView, y = ChartAreas[0].AxisY.ScaleView;
            double x0 = x.ViewMinimum, xRange = x.ViewMaximum - x0, y0 = y.ViewMinimum, yRange = y.ViewMaximum - y0;
            Func<double, float> px = v => (float)(plot.Left + (v - x0) / xRange * plot.Width);
            Func<double, float> py = v => (float)(plot.Bottom - (v - y0) / yRange * plot.Height);
            bool dates = Series.Any(s => s.XValueType == ChartValueType.DateTime);

            // Five grid lines with value labels on each axis; date-time X values are OADates.
            for (int i = 0; i <= 4; i++)
            {
                double vx = x0 + xRange * i / 4, vy = y0 + yRange * i / 4;
                g.DrawLine(Pens.LightGray, px(vx), plot.Top, px(vx), plot.Bottom);
                g.DrawLine(Pens.LightGray, plot.Left, py(vy), plot.Right, py(vy));
                g.DrawString(dates ? DateTime.FromOADate(vx).ToString("HH:mm") : vx.ToString("g4"), Font, Brushes.Black, px(vx) - 15, plot.Bottom + 2);
                g.DrawString(vy.ToString("g4"), Font, Brushes.Black, 2, py(vy) - 6);
            }
            g.DrawRectangle(Pens.Black, plot);

            // Custom labels sit under the axis in their row, centred on their span within the view.
            g.SetClip(new Rectangle(plot.Left, plot.Bottom, plot.Width, Height - plot.Bottom));
            // LabelMark is kept but not drawn here; in the library LineSideMark draws a mark line
            // beside the label.
            foreach (var label in ChartAreas[0].AxisX.CustomLabels)
            {
                float from = Math.Max(px(label.FromPosition), plot.Left), to = Math.Min(px(label.ToPosition), plot.Right);
                if (from < to)
                    g.DrawString(label.Text, Font, Brushes.Black, (from + to) / 2 - 8, plot.Bottom + 2 + 16 * label.RowIndex);
            }

            // No segment is drawn to or from an empty point.
            g.SetClip(plot);
            foreach (var series in Series.Where(s => s.Enabled))
            {
                using (var pen = new Pen(series.Color))
                {
                    for (int i = 1; i < series.Points.Count; i++)
                    {
                        DataPoint a = series.Points[i - 1], b = series.Points[i];
                        if (a.IsEmpty || b.IsEmpty || Math.Max(a.X, b.X) < x0 || Math.Min(a.X, b.X) > x0 + xRange)
                            continue;
                        g.DrawLine(pen, px(a.X), py(a.Y), px(b.X), py(b.Y));
                    }
                }
            }
        }
    }

    public class ChartAreaCollection : Collection<ChartArea>
    {
        private readonly Chart chart;

        internal ChartAreaCollection(Chart chart)
        {
            this.chart = chart;
        }

        protected override void InsertItem(int index, ChartArea item)
        {
            item.Chart = chart;
            base.InsertItem(index, item);
        }
    }

    public class ChartArea
    {
        public ChartArea()
        {
            AxisX = new Axis(this, false);
            AxisY = new Axis(this, true);
        }

        public Axis AxisX { get; }

        public Axis AxisY { get; }

        internal Chart Chart { get; set; }
    }

    public class Axis
    {
        private readonly ChartArea area;
        private readonly bool vertical;

        internal Axis(ChartArea area, bool vertical)
        {
            this.area = area;
            this.vertical = vertical;
            ScaleView = new AxisScaleView(this);
            CustomLabels = new CustomLabelsCollection();
        }

        public AxisScaleView ScaleView { get; }

        public CustomLabelsCollection CustomLabels { get; }

        /// <summary>
        /// The automatic scale: the range of the enabled series' points, Y widened to whole numbers.
        /// </summary>
        public double Minimum => Limits()[0];

        /// <summary>
        /// Minimum and Maximum are read-only in this stub and recomputed from the points on every
        /// read, whereas the library's Axis lets a program set them.
        /// </summary>
        public double Maximum => Limits()[1];

        private double[] Limits()
        {
            var values = area.Chart.Series.Where(s => s.Enabled).SelectMany(s => s.Points)
                             .Where(p => !p.IsEmpty).Select(p => vertical ? p.Y : p.X).ToList();
            if (values.Count == 0)
                return new[] { 0.0, 1.0 };
            double min = values.Min(), max = values.Max();
            if (vertical)
            {
                min = Math.Floor(min);
                max = Math.Ceiling(max);
            }
            return new[] { min, max > min ? max : min + 1 };
        }

        public double ValueToPixelPosition(double axisValue)
        {
            Rectangle plot = area.Chart.PlotArea;
            double fraction = (axisValue - ScaleView.ViewMinimum) / (ScaleView.ViewMaximum - ScaleView.ViewMinimum);
            return vertical ? plot.Bottom - fraction * plot.Height : plot.Left + fraction * plot.Width;
        }

        public double PixelPositionToValue(double position)
        {
            Rectangle plot = area.Chart.PlotArea;
            double fraction = vertical ? (plot.Bottom - position) / plot.Height : (position - plot.Left) / plot.Width;
            return ScaleView.ViewMinimum + fraction * (ScaleView.ViewMaximum - ScaleView.ViewMinimum);
        }

        internal void Invalidate()
        {
            area.Chart?.Invalidate();
        }
    }

    /// <summary>
    /// Position and Size are NaN while the axis is not zoomed.
    /// </summary>
    public class AxisScaleView
    {
        private readonly Axis axis;

        internal AxisScaleView(Axis axis)
        {
            this.axis = axis;
        }

        public double Position { get; private set; } = double.NaN;

        public double Size { get; private set; } = double.NaN;

        public bool IsZoomed => !double.IsNaN(Size);

        public double ViewMinimum => IsZoomed ? Position : axis.Minimum;

        public double ViewMaximum => IsZoomed ? Position + Size : axis.Maximum;

        public void Zoom(double viewPosition, double viewSize, DateTimeIntervalType viewSizeType)
        {
            if (viewSize <= 0)
                return;
            Position = viewPosition;
            Size = viewSize;
            axis.Invalidate();
        }

        public void ZoomReset()
        {
            Position = double.NaN;
            Size = double.NaN;
            axis.Invalidate();
        }

        public void Scroll(double newPosition)
        {
            if (!IsZoomed || double.IsNaN(newPosition))
                return;
            Position = newPosition;
            axis.Invalidate();
        }
    }

    public class CustomLabelsCollection : Collection<CustomLabel>
    {
    }

    public class CustomLabel
    {
        public double FromPosition { get; set; }

        public double ToPosition { get; set; }

        public string Text { get; set; }

        public LabelMarkStyle LabelMark { get; set; }

        public int RowIndex { get; set; }
    }

    public class SeriesCollection : Collection<Series>
    {
        private readonly Chart chart;

        internal SeriesCollection(Chart chart)
        {
            this.chart = chart;
        }

        protected override void InsertItem(int index, Series item)
        {
            item.Chart = chart;
            base.InsertItem(index, item);
        }
    }

    public class Series
    {
        private bool enabled = true;

        public Series()
        {
            Points = new DataPointCollection();
        }

        public string ChartArea { get; set; }

        public Color Color { get; set; }

        public SeriesChartType ChartType { get; set; }

        public ChartValueType XValueType { get; set; }

        public DataPointCollection Points { get; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                Chart?.Invalidate();
            }
        }

        internal Chart Chart { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>
        /// A DateTime X is stored as its OADate; a null Y gives an empty point.
        /// </summary>
        public void AddXY(object xValue, object yValue)
        {
            double x = xValue is DateTime ? ((DateTime)xValue).ToOADate() : Convert.ToDouble(xValue);
            Add(new DataPoint { X = x, Y = yValue == null ? 0 : Convert.ToDouble(yValue), IsEmpty = yValue == null });
        }
    }

    public class DataPoint
    {
        public bool IsEmpty { get; set; }

        internal double X { get; set; }

        internal double Y { get; set; }
    }

    public class HitTestResult
    {
        internal HitTestResult(ChartElementType chartElementType, ChartArea chartArea)
        {
            ChartElementType = chartElementType;
            ChartArea = chartArea;
        }

        public ChartElementType ChartElementType { get; }

        public ChartArea ChartArea { get; }
    }

    public class ToolTipEventArgs : EventArgs
    {
        internal ToolTipEventArgs(int x, int y, HitTestResult hitTestResult)
        {
            X = x;
            Y = y;
            HitTestResult = hitTestResult;
        }

        public int X { get; }

        public int Y { get; }

        public HitTestResult HitTestResult { get; }

        public string Text { get; set; }
    }
}
