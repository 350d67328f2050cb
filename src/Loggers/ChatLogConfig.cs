/*
 * Holds the Chat Logger settings that are serialized to ChatLogger.json in the configs folder. It
 * also holds the static paths for that file and for the chat log files. It takes part in group
 * permissions under a fixed identifier.
 */
using Eco.EM.Framework.Groups;
using System;
using System.IO;

namespace Eco.Welbeto.Loggers
{
    public class ChatLogConfig : IGroupAuthorizable
    {
        public const string moduleName = "Chat Logger";

        /// <summary>
        /// Consts are compile-time values, so configFileName and configFileType can be used here
        /// though they are declared further down; the result is "ChatLogger.json".
        /// </summary>
        public static readonly string configFullName = configFileName + configFileType;
        public static readonly string configFullNamePath = Defaults.configsPath + Path.DirectorySeparatorChar + configFullName;
        public const string chatLogDestNameFolder = "ChatLog";
        public static readonly string chatLogDestFolder = Path.Combine(Defaults.logsPath, chatLogDestNameFolder);
        /// <summary>
        /// The date is read once, when the class's statics are first initialized. Every chat line
        /// from then on goes into that one dd-MM-yyyy file, even after midnight.
        /// </summary>
        public static readonly string logFilename = DateTime.Now.ToString("dd-MM-yyyy") + ".log";
        public static readonly string logFullFileNamePath = Path.Combine(Defaults.logsPath, chatLogDestNameFolder, logFilename);

        public const string configFileName = "ChatLogger";
        public const string configFileType = ".json";

        #region Permission
        public string Identifier => "WelbetoToolbox-ChatLogger";

        public bool BlackListed { get; set; }

        /// <summary>
        /// Returns true for every user, so this check never blocks anyone.
        /// </summary>
        public bool Permit(SimpleGroupUser user) => true;
        #endregion

        public string Info { get; set; } = "WelbetoToolbox Light: Chat Logger settings.";

        /// <summary>
        /// Stays on unless a saved config turns it off.
        /// </summary>
        public bool ChatLogEnabled { get; set; } = true;
    }
}
