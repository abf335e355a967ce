namespace Repa
{
    /// <summary>
    /// Разбор суточного файла: строки файла на входе, 24 часовых значения (строкой) на выходе.
    /// </summary>
    internal delegate string[] РазборСуток(string[] text);
}
