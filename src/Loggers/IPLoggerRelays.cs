/*
 * Connects the IP logger to server start-up. It resets the shared in-progress event list,
 * subscribes login and logout handlers on UserManager, prunes invalid allowed addresses and shows
 * the module welcome. IPLoggerDirector.Initialize calls the reset, the registration and the
 * pruning in that order after loading Config, and the post-init and file-moving entries forward to
 * Display and IPLoggerHelper.
 */
using Eco.Gameplay.Players;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Loggers;
using System;
using System.Linq;

namespace Eco.Welbeto.Loggers
{
    internal class IPLoggerRelays
    {
        #region OnPostInit

        internal static void OnPostInit()
        {
            if (IPLoggerDirector.Config.IPLoggerEnabled)
            {
                Display.ModuleWelcome(IPLoggerConfig.moduleName, IPLoggerConfig.ipLogDestination);
            }
        }
        #endregion

        #region Initilization

        public static void InitializeInProgressEventsMonitor()
        {
            // Replaces any existing list, so events registered before initialization are dropped.
            IPLoggerConfig.inProgressEvents = new();
        }
        public static void RegisterIPLogger()
        {
            try
            {
                // Each login is logged first and then checked for shared addresses. If one handler
                // fails to subscribe, the failure is reported and the other handler is still
                // added.
                UserManager.OnUserLoggedIn.Add(currentLoggingUser =>
                {
                    IPLogger.LogIP(currentLoggingUser, CoreConfig.LogEventType.Login);
                    IPLogger.WarnSameIP();
                });
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsole("Unable to register OnLogin IP logger.", ex.Message);
            }


            try
            {
                UserManager.OnUserLoggedOut.Add(currentLoggingUser =>
                {
                    // log IP of user loggin out
                    IPLogger.LogIP(currentLoggingUser, CoreConfig.LogEventType.Logout);
                });
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsole("Unable to register OnLogout IP logger.", ex.Message);
            }
        }

        public static void CheckAllowedAddressesValidity()
        {
            if (IPLoggerDirector.Config.AllowedIPAddresses != null && IPLoggerDirector.Config.AllowedIPAddresses.Any())
            {
                // Iterates a copy so that removing from the live list does not break the
                // enumeration; blank entries are kept. Initialize saves the config before this
                // runs, so that save still contains the invalid entries.
                foreach (string ip in IPLoggerDirector.Config.AllowedIPAddresses.ToList())
                {
                    if (!string.IsNullOrWhiteSpace(ip) && !IPLoggerHelper.IsValidIPAddress(ip))
                    {
                        IPLoggerDirector.Config.AllowedIPAddresses.Remove(ip);
                        Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("IP Address: {0} present in AllowedAddresses within your config file is not valid. It will be ignored.", ip));
                    }
                }
            }
        }

        internal static void MoveObsoloteLogFiles()
        {
            IPLoggerHelper.MoveObsoloteLogFiles();
        } 
            #endregion
        }
    }
