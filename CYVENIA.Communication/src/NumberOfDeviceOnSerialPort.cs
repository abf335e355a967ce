using System;

namespace CYVENIA.Communication
{
    /// <summary>
    /// Whether one or several devices share a serial port.
    /// </summary>
    public enum NumberOfDeviceOnSerialPort
    {
        Single = 0,
        Multiple = 1,
        /// <summary>A device that polls the port with its own timer.</summary>
        FirstDevice = 2,
        /// <summary>A device that only waits a full period for its reply.</summary>
        LastDevice = 3,
        /// <summary>A device inside the container's virtual block, polled by the block's timer.</summary>
        FirstExtended = 4,
        /// <summary>A radiometer alone on a port: it polls the port itself.</summary>
        NotExtended = FirstDevice,
        /// <summary>One device on a channel of the virtual block.</summary>
        One = FirstExtended,

    }
}
