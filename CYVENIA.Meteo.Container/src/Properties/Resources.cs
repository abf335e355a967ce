namespace CYVENIA.Meteo.Container.Properties
{
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// Placeholders for the missing art: a short silent WAV (the embedded Warning.wav) and a blank
    /// image.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// A new stream on every call, since SoundPlayer reads it to its end.
        /// </summary>
        internal static Stream Warning
        {
            get { return typeof(Resources).Assembly.GetManifestResourceStream("Warning.wav"); }
        }

        internal static Bitmap Remove
        {
            get { return new Bitmap(12, 12); }
        }
    }
}
