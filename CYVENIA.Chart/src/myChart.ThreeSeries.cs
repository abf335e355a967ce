/*
 * Fills the chart's second series from parallel time and value arrays, adds breaks where readings
 * are more than a minute apart, then redraws.
 */
using System;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace CYVENIA.Chart
{
    /// <summary>
    /// The overload with three time arrays; the rest of myChart (wheel zoom, right-button panning)
    /// is in myChart.cs.
    /// </summary>
    partial class myChart : System.Windows.Forms.DataVisualization.Charting.Chart
    {
        public void SetData(DateTime[] time1, double[] measurings1, DateTime[] time2, double[] measurings2, DateTime[] time3, double[] measurings3, bool check3)
        {
            Reset();
            // measurings2 must have at least as many items as time2, or the indexing throws.
            for (int i = 0; i < time2.Length; ++i)
            {
                if (i > 0)
                {
                    // For a gap such as 10:00 followed by 10:05, both end points are first added
                    // as empty points and then 10:05 is added normally, so the span between them
                    // is covered by empty points rather than plotted data.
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
    }
}
