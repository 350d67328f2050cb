/*
 * Holds the IP logger's settings, which IPLoggerDirector stores as IPLogger.json in the configs
 * folder, along with the folder and file names the other logger classes build their paths from.
 * The director loads and saves an instance of it, and the helper and relay classes read its flags
 * and allow-lists at run time. The static inProgressEvents list is shared state that sits beside
 * the per-instance settings.
 */
using System.Collections.Generic;
using Eco.EM.Framework.Groups;

namespace Eco.Welbeto.Loggers
{
    public class IPLoggerConfig : IGroupAuthorizable
    {
        #region Constants
        public const string moduleName = "IP Logger";

        public const string ipLogDestFolderName = "IPLogger";

        // warning. This constant represents log file name in config folder. It is not log file name.
        public const string configFileName = "IPLogger";

        // warning. This constant represents log file extension in config folder. It is not log file extension.
        public const string configFileType = ".json";

        public static readonly string configFullName = configFileName + configFileType;

        /// <summary>
        /// IPLoggerDirector's constructor checks this path to decide whether to write a first
        /// config file.
        /// </summary>
        public static readonly string configFullNamePath = Defaults.configsPath + System.IO.Path.DirectorySeparatorChar + configFullName;

        public static readonly string ipLogDestination = System.IO.Path.Combine(Defaults.logsPath, ipLogDestFolderName);
        #endregion

        #region Enumerators

        // available log types
        internal enum LogFileType
        {
            log,

            csv,
        }
        #endregion

        #region Properties
        public string Info1 { get; set; } = "WelbetoToolbox Light: IP Logger settings.";

        public bool IPLoggerEnabled { get; set; } = true;

        public bool LogLogouts { get; set; } = true;

        public bool PerUserLogFiles { get; set; } = true;

        public bool GlobalLogFiles { get; set; } = true;

        public bool MakeCSVFile { get; set; } = false;

        public List<string> AllowedIPAddresses { get; set; } = new List<string>() { };

        /// <summary>
        /// User ids that RemoveAllowedSameIPs removes from the list of users compared for shared
        /// addresses.
        /// </summary>
        public List<int> AllowedSameIPs { get; set; } = new List<int>() { };

        public bool NotifySameIPs { get; set; } = false;

        public bool ReportInConsole { get; set; } = true;
        public bool ReportInGameLog { get; set; } = true;

        /// <summary>
        /// Pairs of user id and event type shared across the logger. Duplicates are allowed, and
        /// InitializeInProgressEventsMonitor replaces the list with an empty one.
        /// </summary>
        public static List<KeyValuePair<int, CoreConfig.LogEventType>>? inProgressEvents;

        public string Identifier => "WelbetoToolbox-IPLogger";

        public bool BlackListed { get; set; }

        /// <summary>
        /// Returns true for any user.
        /// </summary>
        public bool Permit(SimpleGroupUser user)
        {
            return true;
        }
        #endregion
    }
}
