namespace CYVENIA.Meteo.Service
{
    // определяем смещение устройства, порталов и террминалов по часовому поясу
    public enum GeographicalLongitude
    {
        /// <summary>
        /// There are only two values, so every device offset is either west or east.
        /// </summary>
        West, // к западу от Гринвича
        East  // к востоку от Гринвича
    }
}
