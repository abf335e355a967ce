namespace CYVENIA.Meteo.Service
{
    // интерфейс критерия для определения штормового сообщения
    public interface IStormsCriteria
    {
        /// <summary>
        /// Only null means no alert, so a result of zero still counts as a storm.
        /// </summary>
        double? Apply(double value, bool up); // если возвращается null, значит штормового сообщения нет
    }
}
