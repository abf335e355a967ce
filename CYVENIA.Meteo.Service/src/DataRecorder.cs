using System.IO;
using System.Threading.Tasks;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Appends an instrument's readings, one YAML line each, to the day's file
	/// &lt;Path&gt;/&lt;date&gt;.YML.
	/// </summary>
	public class DataRecorder
	{
		static readonly object write_lock = new object();
		string path;

		public DataRecorder(string path)
		{
			this.path = path;
		}

		public string Path
		{
			get { return path; }
		}

		/// <summary>
		/// Moves the record folder with the device's new name.
		/// </summary>
		public void Rename(string path)
		{
			lock (write_lock)
			{
				if (Directory.Exists(this.path) && !Directory.Exists(path))
					Directory.Move(this.path, path);
				this.path = path;
			}
		}

		public Task RecordAsync(IInstrument instrument, IDateTime dateTime)
		{
			return Task.Run(() =>
			{
				var info = new InstrimentInfo(dateTime);
				instrument.GetInstrumentData(info);
				string line = info.Line;
				lock (write_lock)
				{
					Directory.CreateDirectory(path);
					File.AppendAllText(System.IO.Path.Combine(path, dateTime.GetDateForFileName() + ".YML"), line + "\r\n");
				}
			});
		}
	}
}
