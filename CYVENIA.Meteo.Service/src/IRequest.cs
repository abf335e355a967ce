/*
 * Describes a device request: timeout and period values, a hub flag, a device byte, a read-only
 * coefficient and byte arrays keyed by string.
 */
using System.Collections.Generic;

namespace CYVENIA.Meteo.Service
{
    public interface IRequest
    {
        int TimeOut { get; set; }
        int Period { get; set; }
        bool IsHub { get; set; }
        Dictionary<string, byte[]> Request { get; }
        double Coefficient { get; }
        byte IdDev { get; set; }
        
    }
}
