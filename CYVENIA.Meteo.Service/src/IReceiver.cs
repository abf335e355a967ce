/*
 * Declares one call that takes a packet as a byte array.
 */
namespace CYVENIA.Meteo.Service
{
    public interface IReceiver
    {
        void Readin(byte[] packet);
    }

}
