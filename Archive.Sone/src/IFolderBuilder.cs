/*
 * A chainable builder: each step returns the builder, and Build produces an ArchiveFolder.
 */
namespace Archive.Sone
{
	public interface IFolderBuilder
	{
		IFolderBuilder CreateRootFolder();
		IFolderBuilder CreateFolderForHours();
		IFolderBuilder CreateFolderForMinutes();
		IFolderBuilder CreateFolderForSone();
		ArchiveFolder Build();
	}
}
