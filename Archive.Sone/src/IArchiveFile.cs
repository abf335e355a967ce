/*
 * Describes an archive file by name, header, body lines and an emptiness check.
 */
using System.Collections.Generic;

namespace Archive.Sone
{
	public interface IArchiveFile
	{
		bool IsEmpty { get; }
		string Filename { get; }
		string GetHeader();
		List<string> GetLines();
	}
}
