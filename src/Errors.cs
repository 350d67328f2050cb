/*
 * Formats error messages for the server console and for a player. Every console helper goes
 * through ErrorConsole, which drops blank parts and puts a localized "Error:" in front. Every
 * player helper goes through Error, which messages the user and names the subcommand that failed.
 * Helpers that take an exception pass on only its Message, not the stack trace.
 */
using Eco.Gameplay.Players;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto
{
    public class Errors
    {
        #region Console
        /// <summary>
        /// One line on the console: the message, then the detail and the exception message when given.
        /// </summary>
        public static void ErrorConsole(string message, string detail = null, string exceptionMessage = null)
        {
            // Null or whitespace parts are dropped before joining, so ErrorConsole("Save failed",
            // null, "Disk full") prints "Error: Save failed Disk full" with single spaces and no
            // gap for the missing detail.
            var parts = new[] { message, detail, exceptionMessage }.Where(p => !string.IsNullOrWhiteSpace(p));
            Textual.WriteLine(localizedMessage: true, Textual.LocalizeStr("Error:") + " " + string.Join(" ", parts), consoleOnly: true);
        }

        public static void ErrorConsoleLoadingData(string fileName, Exception ex)
        => ErrorConsole(Textual.LocalizeFormat("Unable to load data from {0}.", fileName), null, ex.Message);

        public static void ErrorConsoleSavingData(string fileName, Exception ex)
        => ErrorConsole(Textual.LocalizeFormat("Unable to save data to {0}.", fileName), null, ex.Message);

        /// <summary>
        /// No exception is involved here, so only the formatted message follows "Error:".
        /// </summary>
        public static void ErrorConsoleUserDataMissing(CoreConfig.LogEventType eventId)
        => ErrorConsole(Textual.LocalizeFormat("User data is missing for the {0} event.", eventId));

        public static void ErrorConsoleUnableReportLog(Exception ex)
        => ErrorConsole(Textual.Localize("Unable to report the log event."), null, ex.Message);
        #endregion

        #region Player
        /// <summary>
        /// Tells the user who typed the subcommand what went wrong; null messages are left out.
        /// </summary>
        public static void Error(User user, string subcommand, params string[] messages)
        => user.Msg(Textual.LocalizeFormat("Error in /{0}: {1}", subcommand, string.Join(" ", messages.Where(m => m != null))));

        /// <summary>
        /// The enable flag picks the verb: true with module "Chat Logger" gives "Unable to enable
        /// Chat Logger." followed by the exception message.
        /// </summary>
        public static void ErrorUnableModule(User user, string subcommand, bool enable, string module, Exception ex)
        => Error(user, subcommand, Textual.LocalizeFormat("Unable to {0} {1}.", enable ? "enable" : "disable", module), ex.Message);
        #endregion
    }
}
