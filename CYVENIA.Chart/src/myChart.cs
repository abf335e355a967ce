/*
 * Extends the Windows Forms chart with mouse navigation and time-series loading, always working on
 * the first chart area. A right-button press records the pixel point and both axis scroll
 * positions, and each later move with the right button held scrolls from those start values by the
 * pixel offset times the XFactor or YFactor value-per-pixel ratio. The wheel and both public Zoom
 * overloads shrink or grow the current view, and InSize is called instead whenever the new size
 * would exceed an axis's Minimum to Maximum range. Every SetData overload first calls Reset and
 * then fills series by fixed index, marking breaks in the time data. The channel overload breaks
 * lines by adding new series at the end of the collection, and Reset removes them again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CYVENIA.Chart
{
    partial class myChart : System.Windows.Forms.DataVisualization.Charting.Chart
    {

        /// <summary>
        /// X-axis scroll position when the right button went down; each drag step adds its offset
        /// to this value rather than to the current position, so moves do not add up.
        /// </summary>
        Double XStartPosition;
        Double YStartPosition;
        /// <summary>
        /// Press event whose X and Y pixel coordinates are the drag origin; it stays null until the
        /// first right-button press on the chart.
        /// </summary>
        MouseEventArgs MouseDawnArgument;

        /// <summary>
        /// Only event handlers are attached here; the series and chart area that the other methods
        /// index by number are not created in this constructor.
        /// </summary>
        public myChart()
        {
            this.MouseWheel += new MouseEventHandler(myChart_MouseWheel);
            this.MouseEnter += new EventHandler(myChart_MouseEnter);
            this.MouseLeave += new EventHandler(myChart_MouseLeave);
            this.MouseMove += new MouseEventHandler(myChart_MouseMove);
            this.MouseDown += new MouseEventHandler(myChart_MouseDown);
            this.GetToolTipText += myChart_GetToolTipText;

        }

        /// <summary>
        /// Tooltips are filled only over gridlines, the plotting area or a data point, with the
        /// cursor converted to axis values at one decimal; over any other element the text is left
        /// as it is.
        /// </summary>
        void myChart_GetToolTipText(object sender, ToolTipEventArgs toolTipEventArgs)
        {
            double valueX, valueY;
            switch (toolTipEventArgs.HitTestResult.ChartElementType)
            {
                case ChartElementType.Gridlines:
                case ChartElementType.PlottingArea:
                case ChartElementType.DataPoint:
                    valueX = toolTipEventArgs.HitTestResult.ChartArea.AxisX.PixelPositionToValue(toolTipEventArgs.X);
                    valueY = toolTipEventArgs.HitTestResult.ChartArea.AxisY.PixelPositionToValue(toolTipEventArgs.Y);
                    toolTipEventArgs.Text = String.Format("X:{0:f1}; Y:{1:f1}", valueX, valueY);
                    return;
            }
        }

        /// <summary>
        /// Axis value units per screen pixel across the current X view: for a view 10 units wide
        /// drawn over 500 pixels it is 0.02.
        /// </summary>
        Double XFactor
        {
            get
            {
                Axis xAxis = ChartAreas[0].AxisX;
                Double XPixelRange =
                    xAxis.ValueToPixelPosition(xAxis.ScaleView.Position + xAxis.ScaleView.Size) -
                    xAxis.ValueToPixelPosition(xAxis.ScaleView.Position);

                return xAxis.ScaleView.Size / XPixelRange;
            }
        }

        /// <summary>
        /// Same ratio for Y, but pixel positions grow downward while values grow upward, so the
        /// pixel range and therefore this factor are negative, which flips the sign of vertical
        /// drags.
        /// </summary>
        Double YFactor
        {
            get
            {
                Axis yAxis = ChartAreas[0].AxisY;
                Double YPixelRange =
                    yAxis.ValueToPixelPosition(
                        yAxis.ScaleView.Position + yAxis.ScaleView.Size) -
                    yAxis.ValueToPixelPosition(
                        yAxis.ScaleView.Position);

                return yAxis.ScaleView.Size / YPixelRange;
            }
        }


        /// <summary>
        /// Only the right button starts a pan; the stored values are read by MouseMove for the rest
        /// of the drag.
        /// </summary>
        void myChart_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                MouseDawnArgument = e;
                XStartPosition = ChartAreas[0].AxisX.ScaleView.Position;
                YStartPosition = ChartAreas[0].AxisY.ScaleView.Position;
            }
        }

        /// <summary>
        /// The offset is always measured from the press point, not from the previous move. With
        /// XFactor 0.02, dragging 50 pixels right gives (down X minus current X) = -50 and XDelta =
        /// -1, so the view moves to lower values and the content follows the mouse. This relies on
        /// MouseDown having stored a press for this drag.
        /// </summary>
        void myChart_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                double XDelta = XFactor * (MouseDawnArgument.X - e.X);
                double YDelta = YFactor * (MouseDawnArgument.Y - e.Y);
                // Only the Y delta is rounded to one decimal, matching the rounding of Y position
                // and size in both Zoom overloads.
                YDelta = Math.Round(YDelta, 1);
                ChartAreas[0].AxisX.ScaleView.Scroll(XStartPosition + XDelta);
                ChartAreas[0].AxisY.ScaleView.Scroll(YStartPosition + YDelta);
            }
        }

        /// <summary>
        /// Handing focus back to the parent stops wheel input from reaching the chart once the
        /// pointer has left it.
        /// </summary>
        void myChart_MouseLeave(object sender, EventArgs e)
        {
            this.Parent.Focus();
        }

        /// <summary>
        /// The chart takes focus on entry so that MouseWheel events are delivered to it.
        /// </summary>
        void myChart_MouseEnter(object sender, EventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// A positive wheel delta zooms in by 1.1; a negative or zero delta zooms out by 0.9, both
        /// anchored at the cursor.
        /// </summary>
        void myChart_MouseWheel(object sender, MouseEventArgs e)
        {

            if (e.Delta > 0)
            {
                Zoom(1.1, e.X, e.Y);
            }
            else
                Zoom(0.9, e.X, e.Y);

        }

        /// <summary>
        /// Zooms so that the value under the given pixel keeps its relative place in the view.
        /// Magnification below 0.125 throws; values below 1 widen the view.
        /// </summary>
        public void Zoom(Double magnification, Double XPixelPosition, Double YPixelPosition)
        {
            if (magnification < 0.125)
            {
                throw new ArgumentOutOfRangeException("magnification");
            }
            else
            {
                AxisScaleView xAxis = ChartAreas[0].AxisX.ScaleView;
                AxisScaleView yAxis = ChartAreas[0].AxisY.ScaleView;

                // A NaN position or size means the axis has no zoom yet, so the whole visible
                // range between ViewMinimum and ViewMaximum is used.
                double XPosition = Double.IsNaN(xAxis.Position) ? xAxis.ViewMinimum : xAxis.Position;
                double YPosition = Double.IsNaN(yAxis.Position) ? yAxis.ViewMinimum : yAxis.Position;

                double XSize = Double.IsNaN(xAxis.Size) ? xAxis.ViewMaximum - xAxis.ViewMinimum : xAxis.Size;
                double YSize = Double.IsNaN(yAxis.Size) ? yAxis.ViewMaximum - yAxis.ViewMinimum : yAxis.Size;

                double XMousePosition = ChartAreas[0].AxisX.PixelPositionToValue(XPixelPosition);
                double YMousePosition = ChartAreas[0].AxisY.PixelPositionToValue(YPixelPosition);

                // Relative place of the cursor in the view: with view 0 to 100 and cursor at 25
                // this is 0.25.
                double XVariancePosition = (XMousePosition - XPosition) / XSize;
                double YVariancePosition = (YMousePosition - YPosition) / YSize;

                XSize = XSize / magnification;
                YSize = YSize / magnification;


                double XChartAreaSize = ChartAreas[0].AxisX.Maximum - ChartAreas[0].AxisX.Minimum;
                double YChartAreaSize = ChartAreas[0].AxisY.Maximum - ChartAreas[0].AxisY.Minimum;

                // If either new size is wider than that axis's full range, both axes are reset
                // rather than clamped, so a zoom out can end at full range in one step.
                if (XSize > XChartAreaSize || YSize > YChartAreaSize)
                {
                    InSize();
                }
                else
                {
                    // Keeps the cursor's relative place: size 100/1.1 ≈ 90.9 gives start 25 - 0.25
                    // × 90.9 ≈ 2.27, and 25 is still 0.25 of the way across 2.27 to 93.18.
                    XMousePosition = XMousePosition - XVariancePosition * XSize;
                    YMousePosition = YMousePosition - YVariancePosition * YSize;

                    // Y start and size are rounded to one decimal, so the Y view moves in steps of
                    // 0.1 and the cursor may shift slightly on that axis.
                    YMousePosition = Math.Round(YMousePosition, 1);
                    YSize = Math.Round(YSize, 1);

                    xAxis.Zoom(XMousePosition, XSize, DateTimeIntervalType.Auto);
                    yAxis.Zoom(YMousePosition, YSize, DateTimeIntervalType.Auto);

                }
            }
        }
        /// <summary>
        /// Zooms about the centre of the current view instead of the cursor, with the same 0.125
        /// lower limit and the same full-range reset.
        /// </summary>
        public void Zoom(Double magnification)
        {
            if (magnification < 0.125)
            {
                throw new ArgumentOutOfRangeException("magnification");
            }
            else
            {
                AxisScaleView xAxis = ChartAreas[0].AxisX.ScaleView;
                AxisScaleView yAxis = ChartAreas[0].AxisY.ScaleView;

                double XPosition = Double.IsNaN(xAxis.Position) ? xAxis.ViewMinimum : xAxis.Position;
                double YPosition = Double.IsNaN(yAxis.Position) ? yAxis.ViewMinimum : yAxis.Position;

                double XSize = Double.IsNaN(xAxis.Size) ? xAxis.ViewMaximum - xAxis.ViewMinimum : xAxis.Size;
                double YSize = Double.IsNaN(yAxis.Size) ? yAxis.ViewMaximum - yAxis.ViewMinimum : yAxis.Size;

                // The centre is found first and the new half-size is subtracted later: position 0
                // and size 100 with magnification 2 give centre 50, size 50 and new position 25.
                XPosition += XSize / 2;
                YPosition += YSize / 2;

                XSize = XSize / magnification;
                YSize = YSize / magnification;


                double XChartAreaSize = ChartAreas[0].AxisX.Maximum - ChartAreas[0].AxisX.Minimum;
                double YChartAreaSize = ChartAreas[0].AxisY.Maximum - ChartAreas[0].AxisY.Minimum;

                if (XSize > XChartAreaSize || YSize > YChartAreaSize)
                {
                    InSize();
                }
                else
                {
                    XPosition -= XSize / 2;
                    YPosition -= YSize / 2;

                    YSize = Math.Round(YSize, 1);
                    YPosition = Math.Round(YPosition, 1);

                    xAxis.Zoom(XPosition, XSize, DateTimeIntervalType.Auto);
                    yAxis.Zoom(YPosition, YSize, DateTimeIntervalType.Auto);

                }
            }
        }

        /// <summary>
        /// ZoomReset is called repeatedly until IsZoomed reports false, so each axis ends at full
        /// range however many zoom steps came before.
        /// </summary>
        public void InSize()
        {
            while (ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                ChartAreas[0].AxisX.ScaleView.ZoomReset();
            }
            while (ChartAreas[0].AxisY.ScaleView.IsZoomed)
            {
                ChartAreas[0].AxisY.ScaleView.ZoomReset();
            }
        }

        /// <summary>
        /// Needs at least nine series, as indices 0 to 8 are always cleared and indexing past the
        /// end throws. Those nine are kept with their settings and lose only their points.
        /// </summary>
        public void Reset()
        {
            Series[0].Points.Clear();
            Series[1].Points.Clear();
            Series[2].Points.Clear();
            Series[3].Points.Clear();
            Series[4].Points.Clear();
            Series[5].Points.Clear();
            Series[6].Points.Clear();
            Series[7].Points.Clear();
            Series[8].Points.Clear();
            // Series beyond the first nine, such as those split off by the channel overload of
            // SetData, are removed from the end: with 12 series, 3 are removed.
            int Count_Del_Series = Series.Count - 9;
            if (Count_Del_Series > 0)
            {
                for (; Count_Del_Series != 0; Count_Del_Series--)
                {
                    Series ser_del = Series.Last();
                    Series.Remove(ser_del);
                }
            }
            // Zoom and the day labels are cleared as well, so new data is shown at full range.
            ChartAreas[0].AxisX.CustomLabels.Clear();
            InSize();
        }

        /// <summary>
        /// Time and values are paired by index, so measurings must be at least as long as time.
        /// Time must not be empty, because First and Last throw on an empty sequence.
        /// </summary>
        public void SetData(DateTime[] time, double[] measurings)
        {
            Reset();
            for (int i = 0; i < time.Length; i++)
            {
                if (i > 0)
                {
                    // A gap of more than one minute adds the previous and the current sample again
                    // as empty points before the real current point, which breaks the line. For
                    // samples at 10:00, 10:01 and 10:05, the third step adds empty points at 10:01
                    // and 10:05 and then the real 10:05 point.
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
            // Day labels start at midnight of the first sample's date and cover one whole day each
            // in the second label row, showing the day of the month. With data from the 3rd at
            // 14:00 to the 5th at 02:00, labels are added for the 3rd, 4th and 5th; if the last
            // sample falls exactly at midnight, that day gets no label.
            DateTime dt = time.First<DateTime>().Date;

            for (; dt < time.Last<DateTime>(); dt = dt.AddDays(1))
            {

                CustomLabel label = new CustomLabel();
                // ToOADate gives the same number the chart stores as the X value of a DateTime
                // point, so labels line up with the data.
                label.FromPosition = dt.ToOADate();
                label.ToPosition = dt.AddDays(1).ToOADate();
                label.Text = dt.ToString("dd");
                label.LabelMark = LabelMarkStyle.LineSideMark;
                label.RowIndex = 1;        
                ChartAreas[0].AxisX.CustomLabels.Add(label);
            }

            this.Invalidate();

        }

        /// <summary>
        /// Same gap and label handling as the single-array overload, applied to series 0, 1 and 2
        /// together; every array must be at least as long as time.
        /// </summary>
        public void SetData(DateTime[] time, double[] measuringsQ, double[] measuringsD, double[] measuringsR)
        {
            Reset();
            for (int i = 0; i < time.Length; i++)
            {
                if (i > 0)
                {
                    if ((time[i] - time[i - 1]).TotalMinutes > 1)
                    {
                        // All three series get gap breaks at the same time steps, so their lines
                        // break together.
                        Series[0].Points.AddXY(time[i - 1], measuringsQ[i - 1]);
                        Series[0].Points.Last().IsEmpty = true;
                        Series[0].Points.AddXY(time[i], measuringsQ[i]);
                        Series[0].Points.Last().IsEmpty = true;
                        Series[1].Points.AddXY(time[i - 1], measuringsD[i - 1]);
                        Series[1].Points.Last().IsEmpty = true;
                        Series[1].Points.AddXY(time[i], measuringsD[i]);
                        Series[1].Points.Last().IsEmpty = true;
                        Series[2].Points.AddXY(time[i - 1], measuringsR[i - 1]);
                        Series[2].Points.Last().IsEmpty = true;
                        Series[2].Points.AddXY(time[i], measuringsR[i]);
                        Series[2].Points.Last().IsEmpty = true;
                    }
                }
                Series[0].Points.AddXY(time[i], measuringsQ[i]);
                Series[1].Points.AddXY(time[i], measuringsD[i]);
                Series[2].Points.AddXY(time[i], measuringsR[i]);
            }
            DateTime dt = time.First<DateTime>().Date;

            for (; dt < time.Last<DateTime>(); dt = dt.AddDays(1))
            {

                CustomLabel label = new CustomLabel();
                label.FromPosition = dt.ToOADate();
                label.ToPosition = dt.AddDays(1).ToOADate();
                label.Text = dt.ToString("dd");
                label.LabelMark = LabelMarkStyle.LineSideMark;
                label.RowIndex = 1;
                ChartAreas[0].AxisX.CustomLabels.Add(label);
            }

            this.Invalidate();

        }
        /// <summary>
        /// Each flag decides whether its series is filled at all; a series whose flag is false
        /// stays empty after Reset. Arrays whose flag is false are never read.
        /// </summary>
        public void SetData(DateTime[] time, double[] measuringsQ, double[] measuringsD, double[] measuringsR, bool siQ, bool siD, bool siR)
        {
            Reset();
            for (int i = 0; i < time.Length; i++)
            {
                if (i > 0)
                {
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
            DateTime dt = time.First<DateTime>().Date;

            for (; dt < time.Last<DateTime>(); dt = dt.AddDays(1))
            {

                CustomLabel label = new CustomLabel();
                label.FromPosition = dt.ToOADate();
                label.ToPosition = dt.AddDays(1).ToOADate();
                label.Text = dt.ToString("dd");
                label.LabelMark = LabelMarkStyle.LineSideMark;
                label.RowIndex = 1;
                ChartAreas[0].AxisX.CustomLabels.Add(label);
            }

            this.Invalidate();

        }
        /// <summary>
        /// Each channel goes into the series chosen by its number. Instead of empty points, a time
        /// gap starts a new series, and no day labels are built, so the X axis shows none after
        /// Reset.
        /// </summary>
        public void SetData(IEnumerable<Channel> channels)
        {
            Reset();
            foreach (var chan in channels)
            {
                var ser = ChooseSeries(chan.Number);
                var times = chan.GetTimes();
                // The first time is the starting reference, so the first point never opens a new
                // series.
                DateTime dt = times.First();
                foreach (DateTime d in times)
                {
                    TimeSpan t = d - dt;
                    // The gap limit here is five minutes, wider than the one-minute limit in the
                    // array overloads.
                    if (t.TotalMinutes > new TimeSpan(0,5,0).TotalMinutes)
                    {
                        // The new series copies colour, chart type and X value type, so the split
                        // pieces look like one line; SetSeriaVisibility finds them again by that
                        // colour, and Reset removes them because they sit after the first nine.
                        ser=new Series { ChartArea = "ChartArea1", Color = ser.Color, ChartType = ser.ChartType, XValueType = ser.XValueType };
                        Series.Add(ser);
                    }
                    ser.Points.AddXY(d, chan.GetValue(d));
                    dt = d;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Channel numbers count from 1: number 1 selects Series[0], and 0 or a number above the
        /// series count throws.
        /// </summary>
        Series ChooseSeries(int number)
        {
            return Series[number-1];
        }
        /// <summary>
        /// The eight-channel form of the flagged overload, filling series 0 to 7; series 8 is
        /// cleared by Reset but never filled here.
        /// </summary>
        public void SetData(DateTime[] time, double[] measuringsQ, double[] measuringsD, double[] measuringsR, double[] measuringsS, double[] measuringsB, double[] measuringsQk, double[] measuringsQet, double[] measuringsX, bool siQ, bool siD, bool siR, bool siS, bool siB, bool siQk, bool siQet, bool siX)
        {
            Reset();
            for (int i = 0; i < time.Length; i++)
            {
                if (i > 0)
                {
                    // Each enabled series gets its own pair of empty points at a gap, so the
                    // breaks line up across all enabled series.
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
                        if (siS)
                        {
                            Series[3].Points.AddXY(time[i - 1], measuringsS[i - 1]);
                            Series[3].Points.Last().IsEmpty = true;
                            Series[3].Points.AddXY(time[i], measuringsS[i]);
                            Series[3].Points.Last().IsEmpty = true;
                        }
                        if (siB)
                        {
                            Series[4].Points.AddXY(time[i - 1], measuringsB[i - 1]);
                            Series[4].Points.Last().IsEmpty = true;
                            Series[4].Points.AddXY(time[i], measuringsB[i]);
                            Series[4].Points.Last().IsEmpty = true;
                        }
                        if (siQk)
                        {
                            Series[5].Points.AddXY(time[i - 1], measuringsQk[i - 1]);
                            Series[5].Points.Last().IsEmpty = true;
                            Series[5].Points.AddXY(time[i], measuringsQk[i]);
                            Series[5].Points.Last().IsEmpty = true;
                        }
                        if (siQet)
                        {
                            Series[6].Points.AddXY(time[i - 1], measuringsQet[i - 1]);
                            Series[6].Points.Last().IsEmpty = true;
                            Series[6].Points.AddXY(time[i], measuringsQet[i]);
                            Series[6].Points.Last().IsEmpty = true;
                        }
                        if (siX)
                        {
                            Series[7].Points.AddXY(time[i - 1], measuringsX[i - 1]);
                            Series[7].Points.Last().IsEmpty = true;
                            Series[7].Points.AddXY(time[i], measuringsX[i]);
                            Series[7].Points.Last().IsEmpty = true;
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
                if (siS)
                {
                    Series[3].Points.AddXY(time[i], measuringsS[i]);
                }
                if (siB)
                {
                    Series[4].Points.AddXY(time[i], measuringsB[i]);
                }
                if (siQk)
                {
                    Series[5].Points.AddXY(time[i], measuringsQk[i]);
                }
                if (siQet)
                {
                    Series[6].Points.AddXY(time[i], measuringsQet[i]);
                }
                if (siX)
                {
                    Series[7].Points.AddXY(time[i], measuringsX[i]);
                } 
            }
            // Labels are built from time alone, so they appear even when every flag is false and
            // no points were added.
            DateTime dt = time.First<DateTime>().Date;

            for (; dt < time.Last<DateTime>(); dt = dt.AddDays(1))
            {

                CustomLabel label = new CustomLabel();
                label.FromPosition = dt.ToOADate();
                label.ToPosition = dt.AddDays(1).ToOADate();
                label.Text = dt.ToString("dd");
                label.LabelMark = LabelMarkStyle.LineSideMark;
                label.RowIndex = 1;
                ChartAreas[0].AxisX.CustomLabels.Add(label);
            }

            this.Invalidate();

        }

        /// <summary>
        /// All series whose colour matches Series[index] are switched together. This includes pieces
        /// split off by the channel overload of SetData. Any other channel given the same colour
        /// would be switched as well.
        /// </summary>
        internal void SetSeriaVisibility(bool visible, int index)
        {
            // The colour of Series[index] is read again for each series tested, and that series
            // itself always matches, so it is switched too.
            foreach(var x in this.Series.Where(x=>x.Color==this.Series[index].Color))
            {
                x.Enabled = visible;
            }
        }
    }
}
