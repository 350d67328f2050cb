// Stand-in for the game server's log: a file, Logs/Server.log under the folder the server runs
// in, apart from the console.
namespace Eco.Shared.Logging
{
    public static class Log
    {
        public enum LogType
        {
            Info,
            Error,
        }

        private static readonly object fileLock = new();

        private static string FilePath => Path.Combine(Directory.GetCurrentDirectory(), "Logs", "Server.log");

        public static void Write(LogType type, string message)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllText(FilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{type}] {message}{Environment.NewLine}");
            }
        }
    }
}
