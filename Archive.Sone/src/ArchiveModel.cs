/*
 * Pairs a month with the readers whose data make up that month's archive.
 */
namespace Archive.Sone
{
    public class ArchiveModel
    {
        public System.DateTime MonthDate { get; set; }

        public System.Collections.Generic.List<TelnerenMeteoArchiveReader> ArchiveReaders { get; set; }
    }
}
