// Stand-in for UniReport.exe, the report program of the suite that the device presenters start
// (CYVENIA.Meteo.Service DevicePresenter.RunReportViewer / SuperReportViewer) and that is not in
// this tree. It makes no report: it shows what it was handed (the record folder, the archive kind, the time type) and
// the record files found in that folder.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace UniReport
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Arguments: "<folder>" ["<archive kind>"] ["-t utc|local|solar"].
            string[] plain = args.Where(a => !a.StartsWith("-t ")).ToArray();
            string timeType = args.Where(a => a.StartsWith("-t ")).Select(a => a.Substring(3)).FirstOrDefault();
            string folder = plain.Length > 0 ? plain[0] : "";

            string text = string.Format("Папка: {0}\r\nВид архива: {1}\r\nТип времени: {2}\r\n\r\n",
                folder, plain.Length > 1 ? plain[1] : "не задан", timeType ?? "не задан");
            if (Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder, "*.YML").Select(Path.GetFileName).OrderBy(f => f).ToArray();
                text += string.Format("Файлы записей ({0}):\r\n{1}", files.Length, string.Join("\r\n", files));
            }
            else
            {
                text += "Папка не найдена.";
            }

            var form = new Form { Text = "UniReport (заглушка)", ClientSize = new Size(500, 300) };
            form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = text });
            Application.Run(form);
        }
    }
}
