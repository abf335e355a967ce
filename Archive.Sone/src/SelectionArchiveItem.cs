/*
 * Holds one selection as strings: folder name, start and end year and month, and channel name.
 */
namespace Archive.Sone
{
	public class SelectionArchiveItem
	{
		public string FolderName { get; set; }
		public string StartYear { get; set; }
		public string StartMonth { get; set; }
		public string EndYear { get; set; }
		public string EndMonth { get; set; }
		public string ChannelName { get; set; }
	}
}
