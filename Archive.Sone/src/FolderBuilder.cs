/*
 * Creates a month's output tree under a chosen folder: a root folder named from the index, year
 * and month, holding Hpel, MINpel and VODpel subfolders for hourly, minute and VOD files. Calls
 * are chained, with CreateRootFolder first since every subfolder path is built from the root path.
 * Build then returns the paths along with whether each subfolder was created.
 */
using System;
using System.IO;

namespace Archive.Sone
{
    public class FolderBuilder : IFolderBuilder
    {
        private readonly string _folderName;
        private readonly string _actinIndex;
        private readonly string _year;
        private readonly string _month;

        private readonly string _nameOfHoursFolder = "Hpel";
        private readonly string _nameOfMinutesFolder = "MINpel";
        private readonly string _nameOfSoneFolder = "VODpel";

        private string _rootPath;
        private string _folderForHoursPath;
        private string _folderForMinutesPath;
        private string _folderForSonePath;

        private bool _isRootFolderCreate = false;
        private bool _isFolderForHoursCreate = false;
        private bool _isFolderForMinutesCreate = false;
        private bool _isFolderForSoneCreate = false;

        public FolderBuilder(
            string folderName, 
            string actinIndex, 
            string year, 
            string month)
        {
            _folderName = folderName;
            _actinIndex = actinIndex;
            _year = year;
            _month = month;
        }

        public IFolderBuilder CreateRootFolder()
        {
            // Index "X", year "2021" and month "03" give "X202103pel".
            string rootFolderName = _actinIndex + _year + _month + "pel";

            _rootPath = GetPath(_folderName, rootFolderName);
            if (Directory.Exists(_rootPath))
            {
                // Any earlier output for the month is removed with all its contents, so files
                // appended later start empty; a failure here is not caught.
                Directory.Delete(_rootPath, true);
            }
            _isRootFolderCreate = CreateFolder(_rootPath);

            return this;
        }

        public IFolderBuilder CreateFolderForHours()
        {
            _folderForHoursPath = GetPath(_rootPath, _nameOfHoursFolder);

            _isFolderForHoursCreate = CreateFolder(_folderForHoursPath);

            return this;
        }

        public IFolderBuilder CreateFolderForMinutes()
        {
            _folderForMinutesPath = GetPath(_rootPath, _nameOfMinutesFolder);

            _isFolderForMinutesCreate = CreateFolder(_folderForMinutesPath);

            return this;
        }

        public IFolderBuilder CreateFolderForSone()
        {
            _folderForSonePath = GetPath(_rootPath, _nameOfSoneFolder);

            _isFolderForSoneCreate = CreateFolder(_folderForSonePath);

            return this;
        }

        public ArchiveFolder Build()
        {
            // Only the three subfolder flags are passed on; the root folder's flag stays inside
            // the builder.
            return new ArchiveFolder(
                _folderForHoursPath, 
                _folderForMinutesPath, 
                _folderForSonePath,
                _isFolderForHoursCreate,
                _isFolderForMinutesCreate,
                _isFolderForSoneCreate);
        }

        private string GetPath(params string[] paths)
        {
            return Path.Combine(paths);
        }

        private bool CreateFolder(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                // Any exception while creating the folder is reported as false rather than thrown.
                return false;
            }
        }
    }
}
