/*
 * Names the three units a value can be given in: Watt, KiloWatt and MegaJoule.
 */
namespace CYVENIA.Meteo.Service
{
    public enum ActinometryUnitMeasure
    {
        Watt,
        KiloWatt,
        MegaJoule
    }
}
