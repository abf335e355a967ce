using System;

using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    /// <summary>
    /// What a RadiometerPresenter hands its view: the settings, each reading (value in the chosen
    /// unit, millivolts, status, time), the chart points and the status text.
    /// </summary>
    interface RadiometerInterface
    {
        void SetData(double coefficient, double offset, string measure);
        void SetData(double? value, double? millivolt, string status, IDateTime dateTime);
        void SetData(double? value, DateTime time);
        void ClearChart();
        string Status { set; }
    }
}
