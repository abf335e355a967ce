/*
 * Starts the application on an STA thread with visual styles enabled and runs DAC01View as the
 * main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace CYVENIA.Meteo.DAC01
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
            Application.Run(new DAC01View());
        }
    }
}
