namespace CYVENIA.Meteo.Service
{
    /// <summary>
    /// Абстрактный класс данных, кроме мгновенных данных.
    /// Является базовым для измерений температуры(температура, максимальная, минимальная),
    /// а также для дождя(кол-во осадков и интенсивность).
    /// </summary>
    public abstract class Measuring : DataElement
    {
        protected Measuring()
        { }

        protected Measuring(System.DateTime time) : base(time)
        { }
    }
}
