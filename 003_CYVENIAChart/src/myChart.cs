using System;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace CYVENIA.Chart
{
    /// <summary>
    /// Chart with wheel zoom and right-button panning. ChartAreas[0] and at least three series must
    /// exist before use.
    /// </summary>
    class myChart : System.Windows.Forms.DataVisualization.Charting.Chart
    {
        public myChart()
        {
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.myChart_MouseWheel);
            this.MouseEnter += new System.EventHandler(this.myChart_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.myChart_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.myChart_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.myChart_MouseDown);
        }

        private void Chart1OnGetToolTipText(object sender, System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs toolTipEventArgs)
        {
            switch (toolTipEventArgs.HitTestResult.ChartElementType)
            {
                case ChartElementType.PlottingArea:
                case ChartElementType.Gridlines:
                case ChartElementType.DataPoint:
                    double x = toolTipEventArgs.HitTestResult.ChartArea.AxisX.PixelPositionToValue(toolTipEventArgs.X);
                    double y = toolTipEventArgs.HitTestResult.ChartArea.AxisY.PixelPositionToValue(toolTipEventArgs.Y);
                    toolTipEventArgs.Text = $"X:{x:f1}; Y:{y:f1}";
                    break;
            }
        }

        private double XStartPosition;
        private double YStartPosition;
        private System.Windows.Forms.MouseEventArgs MouseDawnArgument;

        /// <summary>
        /// Axis units per pixel in the current view. Example: a 2-day view 400 px wide gives 0.005
        /// day per pixel.
        /// </summary>
        private double XFactor
        {
            get
            {
                Axis axis = ChartAreas[0].AxisX;
                return axis.ScaleView.Size / (axis.ValueToPixelPosition(axis.ScaleView.Position + axis.ScaleView.Size) - axis.ValueToPixelPosition(axis.ScaleView.Position));
            }
        }

        /// <summary>
        /// Pixel Y grows downward, so this factor is negative. That sign makes the content follow
        /// the drag on both axes.
        /// </summary>
        private double YFactor
        {
            get
            {
                Axis axis = ChartAreas[0].AxisY;
                return axis.ScaleView.Size / (axis.ValueToPixelPosition(axis.ScaleView.Position + axis.ScaleView.Size) - axis.ValueToPixelPosition(axis.ScaleView.Position));
            }
        }

        /// <summary>
        /// Records the press point and the view positions. Each move is offset from this fixed
        /// start, so rounding does not build up.
        /// </summary>
        private void myChart_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.MouseDawnArgument = e;
                this.XStartPosition = this.ChartAreas[0].AxisX.ScaleView.Position;
                this.YStartPosition = this.ChartAreas[0].AxisY.ScaleView.Position;
            }

        }
        private void myChart_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                double dX = XFactor * (this.MouseDawnArgument.X - e.X);
                double dY = YFactor * (this.MouseDawnArgument.Y - e.Y);
                // Y is kept to one decimal, as in Zoom. X holds OADate days and is not rounded.
                dY = Math.Round(dY, 1);
                this.ChartAreas[0].AxisX.ScaleView.Scroll(this.XStartPosition + dX);
                this.ChartAreas[0].AxisY.ScaleView.Scroll(this.YStartPosition + dY);
            }
        }
        /// <summary>
        /// Returns focus to the parent so the wheel stops zooming once the pointer leaves.
        /// </summary>
        private void myChart_MouseLeave(object sender, EventArgs e)
        {
            this.Parent.Focus();
        }
        /// <summary>
        /// Wheel events reach only the focused control, so the chart takes focus when the pointer
        /// enters.
        /// </summary>
        private void myChart_MouseEnter(object sender, EventArgs e)
        {
            this.Focus();
        }
        /// <summary>
        /// Zooming in shrinks the view to 1/1.1 and zooming out grows it to 1/0.9. One step in and
        /// one step out leaves the view about 1% larger.
        /// </summary>
        private void myChart_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Delta > 0)
                Zoom(1.1, e.X, e.Y);
            else
                Zoom(0.9, e.X, e.Y);
        }


        /// <summary>
        /// Zooms while keeping the value under the cursor at the same fraction of the view. A
        /// magnification below 0.125 is rejected, so one call grows the view at most eightfold.
        /// </summary>
        public void Zoom(double magnification, double XPixelPosition, double YPixelPosition)
        {
            if (magnification < 0.125)
            {
                throw new ArgumentOutOfRangeException("magnification");
            }
            System.Windows.Forms.DataVisualization.Charting.AxisScaleView scaleViewX = this.ChartAreas[0].AxisX.ScaleView;
            System.Windows.Forms.DataVisualization.Charting.AxisScaleView scaleViewY = this.ChartAreas[0].AxisY.ScaleView;
            // A NaN position or size means the axis is not zoomed, so the whole view range is
            // used.
            double position_x = double.IsNaN(scaleViewX.Position) ? scaleViewX.ViewMinimum : scaleViewX.Position;
            double position_y = double.IsNaN(scaleViewY.Position) ? scaleViewY.ViewMinimum : scaleViewY.Position;
            double size_x = double.IsNaN(scaleViewX.Size) ? (scaleViewX.ViewMaximum - scaleViewX.ViewMinimum) : scaleViewX.Size;
            double size_y = double.IsNaN(scaleViewY.Size) ? (scaleViewY.ViewMaximum - scaleViewY.ViewMinimum) : scaleViewY.Size;
            double x = this.ChartAreas[0].AxisX.PixelPositionToValue(XPixelPosition);
            double y = this.ChartAreas[0].AxisY.PixelPositionToValue(YPixelPosition);
            // Example: position 0, size 100 and cursor at 25 give 0.25. At magnification 2 the
            // size becomes 50 and the new position 12.5, so 25 stays a quarter of the way in.
            double factex = (x - position_x) / size_x;
            double factey = (y - position_y) / size_y;
            size_x = size_x / magnification;
            size_y = size_y / magnification;
            double xsize = this.ChartAreas[0].AxisX.Maximum - this.ChartAreas[0].AxisX.Minimum;
            double ysize = this.ChartAreas[0].AxisY.Maximum - this.ChartAreas[0].AxisY.Minimum;
            // A view larger than the axis Minimum-Maximum range resets the zoom entirely instead
            // of being clamped.
            if (size_x > xsize || size_y > ysize)
            {
                InSize();
                return;
            }
            x = x - factex * size_x;
            y = y - factey * size_y;
            // The Y position and size are kept to one decimal.
            y = Math.Round(y, 1);
            size_y = Math.Round(size_y, 1);
            scaleViewX.Zoom(x, size_x, DateTimeIntervalType.Auto);
            scaleViewY.Zoom(y, size_y, DateTimeIntervalType.Auto);
        }

        /// <summary>
        /// Zooms about the view centre. Example: position 10 and size 20 give centre 20. At
        /// magnification 2 the size becomes 10 and the position 15.
        /// </summary>
        public void Zoom(double magnification)
        {
            if (magnification < 0.125)
            {
                throw new ArgumentOutOfRangeException("magnification");
            }
            System.Windows.Forms.DataVisualization.Charting.AxisScaleView scaleViewX = this.ChartAreas[0].AxisX.ScaleView;
            System.Windows.Forms.DataVisualization.Charting.AxisScaleView scaleViewY = this.ChartAreas[0].AxisY.ScaleView;
            double position_x = double.IsNaN(scaleViewX.Position) ? scaleViewX.ViewMinimum : scaleViewX.Position;
            double position_y = double.IsNaN(scaleViewY.Position) ? scaleViewY.ViewMinimum : scaleViewY.Position;
            double size_x = double.IsNaN(scaleViewX.Size) ? (scaleViewX.ViewMaximum - scaleViewX.ViewMinimum) : scaleViewX.Size;
            double size_y = double.IsNaN(scaleViewY.Size) ? (scaleViewY.ViewMaximum - scaleViewY.ViewMinimum) : scaleViewY.Size;
            position_x = position_x + size_x / 2;
            position_y = position_y + size_y / 2;
            size_x = size_x / magnification;
            size_y = size_y / magnification;
            double xsize = this.ChartAreas[0].AxisX.Maximum - this.ChartAreas[0].AxisX.Minimum;
            double ysize = this.ChartAreas[0].AxisY.Maximum - this.ChartAreas[0].AxisY.Minimum;
            if (size_x > xsize || size_y > ysize)
            {
                InSize();
                return;
            }
            position_x = position_x - size_x / 2;
            position_y = position_y - size_y / 2;

            size_y = Math.Round(size_y, 1);
            position_y = Math.Round(position_y, 1);
            scaleViewX.Zoom(position_x, size_x, DateTimeIntervalType.Auto);
            scaleViewY.Zoom(position_y, size_y, DateTimeIntervalType.Auto);
        }

        /// <summary>
        /// Brings both axes back to their full range by repeating ZoomReset until IsZoomed is
        /// false.
        /// </summary>
        public void InSize()
        {
            while (this.ChartAreas[0].AxisX.ScaleView.IsZoomed == true)
            {
                this.ChartAreas[0].AxisX.ScaleView.ZoomReset(); //ресетим axisX пока он не "впишется"
            }
            while (this.ChartAreas[0].AxisY.ScaleView.IsZoomed == true)
            {
                this.ChartAreas[0].AxisY.ScaleView.ZoomReset(); //ресетим axisY пока он не "впишется"
            }
        }

        /// <summary>
        /// Clears the points of all three series and the zoom before new data is set.
        /// </summary>
        public void Reset()
        {
            Series[0].Points.Clear();
            Series[1].Points.Clear();
            Series[2].Points.Clear();
            InSize();
        }

        /// <summary>
        /// time and measurings are indexed together and must be the same length. Gaps are found
        /// only between neighbours, so time should be ascending. It must also be non-empty, because
        /// First and Last throw on an empty array.
        /// </summary>
        public void SetData(DateTime[] time, double[] measurings)
        {
            Reset();
            for (int i = 0; i < time.Length; ++i)
            {
                if (i > 0)
                {
                    // Gaps over one minute break the line: both boundary samples are added again
                    // as empty points before the real one. Example: samples at 10:00, 10:01 and
                    // 10:05 break between 10:01 and 10:05. Samples exactly one minute apart do not
                    // break.
                    if ((time[i] - time[i - 1]).TotalMinutes > 1)
                    {
                        Series[0].Points.AddXY(time[i - 1], measurings[i - 1]);
                        Series[0].Points.Last().IsEmpty = true;
                        Series[0].Points.AddXY(time[i], measurings[i]);
                        Series[0].Points.Last().IsEmpty = true;
                    }
                }
                Series[0].Points.AddXY(time[i], measurings[i]);
            }

            // Adds one label per calendar day, from the first sample's midnight up to the last
            // sample, in the second label row. Positions use OADate because DateTime X values are
            // stored that way. A last sample exactly at midnight gets no label for its day.
            for (DateTime markDate = time.First().Date; markDate < time.Last(); markDate = markDate.AddDays(1))
            {
                CustomLabel newLabel = new CustomLabel();
                newLabel.FromPosition = markDate.ToOADate();
                newLabel.ToPosition = markDate.AddDays(1).ToOADate();
                newLabel.Text = markDate.ToString("dd");
                newLabel.LabelMark = LabelMarkStyle.LineSideMark;
                newLabel.RowIndex = 1;
                ChartAreas[0].AxisX.CustomLabels.Add(newLabel);
            }
            this.Invalidate();
        }

        public void SetData(DateTime[] time1, double[] measurings1, DateTime[] time2, double[] measurings2, DateTime[] time3, double[] measurings3, bool check3)
        {
            Reset();
            for (int i = 0; i < time2.Length; ++i)
            {
                if (i > 0)
                {
                    if ((time2[i] - time2[i - 1]).TotalMinutes > 1)
                    {
                        Series[1].Points.AddXY(time2[i - 1], measurings2[i - 1]);
                        Series[1].Points.Last().IsEmpty = true;
                        Series[1].Points.AddXY(time2[i], measurings2[i]);
                        Series[1].Points.Last().IsEmpty = true;
                    }
                }
                Series[1].Points.AddXY(time2[i], measurings2[i]);
            }
            this.Invalidate();
        }
        /// <summary>
        /// Three series share one time axis. Each flag decides whether its series gets points, and
        /// an array whose flag is false is never read, so it may be null.
        /// </summary>
        public void SetData(DateTime[] time, double[] measuringsQ, double[] measuringsD, double[] measuringsR, bool siQ, bool siD, bool siR)
        {
            Reset();
            for (int i = 0; i < time.Length; ++i)
            {
                if (i > 0)
                {
                    // Gaps are broken the same way for each enabled series.
                    if ((time[i] - time[i - 1]).TotalMinutes > 1)
                    {
                        if (siQ)
                        {
                            Series[0].Points.AddXY(time[i - 1], measuringsQ[i - 1]);
                            Series[0].Points.Last().IsEmpty = true;
                            Series[0].Points.AddXY(time[i], measuringsQ[i]);
                            Series[0].Points.Last().IsEmpty = true;
                        }
                        if (siD)
                        {
                            Series[1].Points.AddXY(time[i - 1], measuringsD[i - 1]);
                            Series[1].Points.Last().IsEmpty = true;
                            Series[1].Points.AddXY(time[i], measuringsD[i]);
                            Series[1].Points.Last().IsEmpty = true;
                        }
                        if (siR)
                        {
                            Series[2].Points.AddXY(time[i - 1], measuringsR[i - 1]);
                            Series[2].Points.Last().IsEmpty = true;
                            Series[2].Points.AddXY(time[i], measuringsR[i]);
                            Series[2].Points.Last().IsEmpty = true;
                        }

                    }
                }
                if (siQ)
                {
                    Series[0].Points.AddXY(time[i], measuringsQ[i]);
                }
                if (siD)
                {
                    Series[1].Points.AddXY(time[i], measuringsD[i]);
                }
                if (siR)
                {
                    Series[2].Points.AddXY(time[i], measuringsR[i]);
                }
            }

            // Day labels work as in the single-series overload. time must be non-empty even when
            // all flags are false.
            for (DateTime markDate = time.First().Date; markDate < time.Last(); markDate = markDate.AddDays(1))
            {
                CustomLabel newLabel = new CustomLabel();
                newLabel.FromPosition = markDate.ToOADate();
                newLabel.ToPosition = markDate.AddDays(1).ToOADate();
                newLabel.Text = markDate.ToString("dd");
                newLabel.LabelMark = LabelMarkStyle.LineSideMark;
                newLabel.RowIndex = 1;
                ChartAreas[0].AxisX.CustomLabels.Add(newLabel);
            }
            this.Invalidate();


        }
    }
}
