using System;
using System.Collections.Generic;

namespace CYVENIA.Meteo.D627103
{
    /// <summary>
    /// What an IRadiometerPresenter hands its view (the coefficient and offset, each reading, the
    /// time and the status text) and the IRequest members it reads back to build a poll.
    /// </summary>
    interface RadiometerInterface
    {
        void SetData(double coefficient, double offset);
        void SetData(double? radiation, double? coefficient, DateTime dateTime, string status);
        void SetTime(string time);
        string Status { set; }
        bool IsHub { get; }
        byte IdDev { get; }
        Dictionary<string, byte[]> Request { get; }
    }
}
