using System;

namespace CYVENIA.Communication
{
    /// <summary>
    /// Whether one or several devices share a serial port.
    /// </summary>
    public enum NumberOfDeviceOnSerialPort
    {
        Single,
        Multiple,

    }
}
