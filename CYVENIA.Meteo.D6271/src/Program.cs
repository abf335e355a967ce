/*
 * Entry point that turns on visual styles, turns off compatible text rendering, and runs a
 * D6271Report form as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace CYVENIA.Meteo.D6271
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new D6271Report());
        }
    }
}
