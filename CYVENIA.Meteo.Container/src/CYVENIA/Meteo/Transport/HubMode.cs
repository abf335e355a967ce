namespace CYVENIA.Meteo.Transport
{
    /// <summary>
    /// Values of the hub's Regim.
    /// </summary>
    enum HubMode : uint
    {
        /// <summary>
        /// The virtual block's polled mode: replies are routed to channels by their device number.
        /// </summary>
        AUTO = 1
    }
}
