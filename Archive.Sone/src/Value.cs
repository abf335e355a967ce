/*
 * Pairs a radiation reading and a voltage as strings.
 */
namespace Archive.Sone
{
	public struct Value
	{
		public string Radiation { get; set; }
		public string Voltage { get; set; }
	}
}
