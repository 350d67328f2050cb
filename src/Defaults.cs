namespace Eco.Welbeto
{
    public static class Defaults
    {
        /// <summary>
        /// The server's own folders, under the folder it runs in.
        /// </summary>
        public static readonly string configsPath = Path.Combine(Directory.GetCurrentDirectory(), "Configs");
        public static readonly string logsPath = Path.Combine(Directory.GetCurrentDirectory(), "Logs");
    }
}
