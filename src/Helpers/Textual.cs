using System.Text.RegularExpressions;
using Eco.Shared.Logging;

namespace Eco.Welbeto.Helpers
{
    public static class Textual
    {
        #region Localization
        // no translations ship: the text is its own localized form
        public static string Localize(string text) => text;

        public static string LocalizeStr(string text) => Localize(text);

        public static string LocalizeFormat(string format, params object[] args) => string.Format(Localize(format), args);
        #endregion

        #region Output
        /// <summary>
        /// Writes to the console and the server log.
        /// </summary>
        public static void WriteLine(string message, bool localized = false, Log.LogType type = Log.LogType.Info)
        {
            string text = localized ? message : Localize(message);
            Console.WriteLine(text);
            Log.Write(type, text);
        }

        /// <summary>
        /// Writes to the console, and to the server log as well unless consoleOnly.
        /// </summary>
        public static void WriteLine(bool localizedMessage, string message, bool consoleOnly)
        {
            if (consoleOnly)
                Console.WriteLine(localizedMessage ? message : Localize(message));
            else
                WriteLine(message, localizedMessage);
        }
        #endregion

        /// <summary>
        /// Keeps letters, digits, '_' and '-', so the result is safe in a file name.
        /// </summary>
        public static string RemoveSpecialCharacters(this string text) => Regex.Replace(text, @"[^\w\-]", "");
    }
}
