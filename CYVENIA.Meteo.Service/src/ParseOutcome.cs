namespace CYVENIA.Meteo.Service
{
    /// <summary>
    /// Абстрактный класс разбора данных
    /// </summary>
    public abstract class ParseOutcome
    {
        protected ParseOutcome()
        { }
    }
}
