namespace CYVENIA.Meteo.Container
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Entry point that runs the main container window on an STA thread, as Windows Forms requires.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, or Windows Forms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Container());            
        }
    }
}
