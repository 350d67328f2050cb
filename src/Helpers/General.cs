namespace Eco.Welbeto.Helpers
{
    public static class General
    {
        public static readonly Version coreVersion = typeof(General).Assembly.GetName().Version;

        /// <summary>
        /// True when the core is at least the version asked for; else a console error and false.
        /// </summary>
        public static bool CoreCorrectVersion(Version required)
        {
            if (coreVersion >= required)
                return true;

            Errors.ErrorConsole(Textual.LocalizeFormat("This module needs WelbetoToolbox core {0} or newer, the core is {1}.", required, coreVersion));
            return false;
        }
    }
}
