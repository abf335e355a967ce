namespace Repa
{
    /// <summary>
    /// Parses a day's file: the file's lines in, 24 hourly values (as strings) out.
    /// </summary>
    internal delegate string[] РазборСуток(string[] text);
}
