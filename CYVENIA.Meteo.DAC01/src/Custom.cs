/*
 * Parses a byte from a string or the first element of a string array, using the shared en-GB
 * culture and Number style, and falls back to a default on failure.
 */
namespace CYVENIA.Meteo.DAC01
{
    using System;
    using System.Windows.Forms;
    using CYVENIA.Meteo.Service;
    using System.Globalization;

    static class Custom
    {


        public static CultureInfo Culture = CultureInfo.CreateSpecificCulture("en-GB");
        public static System.Globalization.NumberStyles style=System.Globalization.NumberStyles.Number;

        #region ByteTryParse
        public static byte ByteTryParse(object sdata, byte defaultdata = Byte.MaxValue)
        {
            byte result = defaultdata;
            string s = "";
            // Dispatches on the runtime type name, so a null argument throws here rather than
            // returning the default.
            switch (sdata.GetType().Name)
            {
                case "String":
                    s = (string)sdata;
                    break;
                case "String[]":
                    s = ((string[])sdata)[0];
                    break;
                // Any other type leaves s empty, which fails to parse, so the default is returned.
                default:
                    break;
            }
            // TryParse sets result to 0 on failure, hence the reset; for example "300" overflows a
            // byte and yields the default, 255 if none is given.
            if (!Byte.TryParse(s, style , Culture, out result))
            {
                result = defaultdata;
            }
            return result;
        }
        public static byte ByteTryParse(string sdata, byte defaultdata)
        {
            byte result = 0;
            if (!Byte.TryParse(sdata, style, Custom.Culture, out result))
            {
                result = defaultdata;
            }
            return result;
        }
        #endregion
    }
}
