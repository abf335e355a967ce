/*
 * Declares one call that takes an InstrimentInfo and returns nothing.
 */
namespace CYVENIA.Meteo.Service
{
    public interface IInstrument
    {
        void GetInstrumentData(InstrimentInfo info);
    }
}
