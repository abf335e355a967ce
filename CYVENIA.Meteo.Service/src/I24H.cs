using System.Collections;

/// <summary>
/// A row of 24 hourly values of a month table and their sum (the month reports of CYVENIA.Meteo.D6271, CYVENIA.Meteo.D627103 and Repa).
/// </summary>
public interface I24H : IEnumerable
{
	double Sum { get; }
	double? this[int hour] { get; }
	int Count { get; }
}
