/*
 * Prints a module's startup line, already formatted as localized text, to the console only and
 * never to the server log.
 */
namespace Eco.Welbeto.Helpers
{
    public static class Display
    {
        public static void ModuleWelcome(string module, string folder)
        => Textual.WriteLine(localizedMessage: true, Textual.LocalizeFormat("WelbetoToolbox {0} is active and writes to {1}", module, folder), consoleOnly: true);
    }
}
