/*
 * Formats one chat message as a timestamped line and appends it to the day's log file, after
 * ensuring the log folder.
 */
using Eco.Gameplay.GameActions;
using Eco.Welbeto.Helpers;
using System;
using System.IO;

namespace Eco.Welbeto.Loggers
{
    public class ChatLogger
    {
        private static readonly object chatLoggerLockWriter = new();

        public static void LogChat(ChatSent chatSent)
        {
            var user = $"[{chatSent.Citizen.Name}]:";

            var date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            // A line reads "dd/MM/yyyy HH:mm:ss [Name]: message", with the speaker's name in
            // brackets.
            var log = $"{date} {user} {chatSent.Message}";

            var filePath = ChatLogConfig.logFullFileNamePath;
            _ = IO.ModuleDirectoryExistsCreate(ChatLogConfig.chatLogDestFolder, ChatLogConfig.moduleName);

            // The lock makes appends from concurrent chat actions happen one at a time so lines
            // don't interleave; the writer opens in append mode and is disposed after each line,
            // which flushes it.
            lock (chatLoggerLockWriter)
                using (var sw = new StreamWriter(filePath, true))
                    sw.WriteLine(log);
        }
    }
}
