/*
 * Adds chat-logger console errors, each sending a fixed localized message and the exception text
 * to the shared ErrorConsole.
 */
using static Eco.Welbeto.Errors;

namespace Eco.Welbeto.Loggers
{
    public partial class Errors
    {
        /// <summary>
        /// The full name reaches the root Errors class, since inside this namespace "Errors" means
        /// this class.
        /// </summary>
        public static void ErrorConsoleUnableChatLog(System.Exception ex)
        => Eco.Welbeto.Errors.ErrorConsole(Helpers.Textual.Localize("Unable to log chat message."), null, ex.Message);

        public static void ErrorConsoleUnableChatListener(System.Exception ex)
        => Eco.Welbeto.Errors.ErrorConsole(Helpers.Textual.Localize("Unable to add chat log listener."), null, ex.Message);
    }
}
