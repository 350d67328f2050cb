using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.EM.Framework.FileManager;
using Eco.EM.Framework.Logging;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
using System;

namespace Eco.Welbeto.Loggers
{
    public class IPLoggerDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin, IWelbetoPreInit, IWelbetoPostInit
    {
        #region ThreadSafe
        public static readonly object configSaveLock = new object();
        public static readonly object logSaveLock = new object();
        #endregion

        #region Properties

        /// <summary>
        /// Falls back to the defaults at start, and keeps its values on reload, when LoadConfig
        /// returns null because the file could not be read.
        /// </summary>
        public static IPLoggerConfig Config { get; private set; }

        #endregion

        #region Constructor and Initilization
        public IPLoggerDirector()
        {
            // Loads first so that a missing file is then written with the default property values.
            Config = LoadConfig() ?? new IPLoggerConfig();
            if (!System.IO.File.Exists(IPLoggerConfig.configFullNamePath))
            {
                SaveConfig();
            }
        }
        #endregion

        #region Initilization

        public string GetStatus()
        {
            return "Loaded.";
        }

        public string GetCategory()
        {
            return "Admin Tools";
        }

        public override string ToString()
        {
            return "WelbetoToolbox IP Logger";
        }


        /// <summary>
        /// The in-progress list must exist before the login and logout handlers are registered,
        /// since those handlers read it.
        /// </summary>
        public void Initialize(TimedTask timer)
        {
            IPLoggerRelays.InitializeInProgressEventsMonitor();
            IPLoggerRelays.RegisterIPLogger();

            // ensure new properties are also saved in config
            SaveConfig();

            // check whether allowed addresses values are valid. if there are invalid addresses, they will be removed from runtime list and user is alerted
            IPLoggerRelays.CheckAllowedAddressesValidity();
        }

        public void OnPreInit()
        {
            // The version-check result is discarded; pre-init goes on either way.
            General.CoreCorrectVersion(new Version(1, 7, 4));

            // to ensure there is no confusion between previous LogIp files and obsolote LogIP files (obsolote are LogIp_SrvID log files), move all obsolote to a different directory
            IPLoggerRelays.MoveObsoloteLogFiles();
        }

        public void OnPostInit()
        {
            IPLoggerRelays.OnPostInit();
        }
        #endregion

        #region Config Handlers

        /// <summary>
        /// Any read failure is reported to the console and gives null, so callers must allow for a
        /// null config.
        /// </summary>
        public static IPLoggerConfig LoadConfig()
        {
            try
            {
                return FileManager<IPLoggerConfig>.ReadTypeHandledFromFile(Defaults.configsPath, IPLoggerConfig.configFileName);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleLoadingData(IPLoggerConfig.configFullName, ex);
                return null;
            }
        }

        public static void ReLoadConfig()
        {
            try
            {
                Config = LoadConfig() ?? Config;
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleLoadingData(IPLoggerConfig.configFullName, ex);
            }
        }

        /// <summary>
        /// Writes the current runtime Config, including any entries CheckAllowedAddressesValidity
        /// has removed from memory.
        /// </summary>
        public static void SaveConfig()
        {
            try
            {
                FileManager<IPLoggerConfig>.WriteTypeHandledToFile(Config, Defaults.configsPath, IPLoggerConfig.configFileName);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleSavingData(IPLoggerConfig.configFullName, ex);
            }
        }
        #endregion
    }
}
