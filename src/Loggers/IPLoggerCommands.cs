/*
 * Chat commands under /IPLog let admins change the IP logger's settings and its same-address
 * whitelists while the server runs. Each setting command takes IPLoggerDirector.configSaveLock,
 * changes one field of IPLoggerDirector.Config, saves the config and confirms to the caller, so
 * the change applies to the next event LogIP or WarnSameIP handles. Whitelist commands check the
 * current list first and reply with an error when the request would add a duplicate or remove an
 * absent entry. The reload command checks that the files load before swapping in the new settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.Loggers
{
    #region IPLogger
    [ChatCommandHandler]
    public class IPLoggerCommands
    {
        /// <summary>
        /// The parent command has an empty body and is open to users. The subcommands below do the
        /// work, and each of them requires admin level.
        /// </summary>
        [ChatCommand("IPLog", "WelbetoToolbox: IP Logger related commands.", ChatAuthorizationLevel.User)]
        public static void IPLog()
        { }

        [ChatSubCommand("IPLog", "Enables or disables IP Logger.", "iplog-enable", ChatAuthorizationLevel.Admin)]
        public static void IPLogEnable(User user, bool enable)
        {
            // This is the only command that wraps the save in try, so an exception there is
            // reported to the admin with the subcommand name and the value they tried to set. The
            // new value stays in Config in memory even when the save throws.
            lock (IPLoggerDirector.configSaveLock) {
                IPLoggerDirector.Config.IPLoggerEnabled = enable;
                // SaveConfig reports a failed save on the console itself; the catch below tells the
                // admin of any other failure.
                try {
                    IPLoggerDirector.SaveConfig();
                    Chat.SendPlayerConfModuleStatus(user, IPLoggerConfig.moduleName, enable);
                    return;
                }
                catch (Exception e) {
                    Eco.Welbeto.Errors.ErrorUnableModule(user, "iplog-enable", enable, IPLoggerConfig.moduleName, e);
                    return;
                }
            }
        }

        [ChatSubCommand("IPLog", "Enables or disables logging of logout events.", "iplog-logouts", ChatAuthorizationLevel.Admin)]
        public static void IPLogLogouts(User user, bool enable)
        {
            // The change, save and confirmation all run inside the lock, so two admins toggling
            // settings at once are saved one after the other.
            lock (IPLoggerDirector.configSaveLock) {
                IPLoggerDirector.Config.LogLogouts = enable;
                IPLoggerDirector.SaveConfig();
                Chat.SendPlayerConfProperty(user, "registering logout events", enable);
            }
        }

        [ChatSubCommand("IPLog", "Enables or disables writing of login and logout events to the server console.", "iplog-console", ChatAuthorizationLevel.Admin)]
        public static void IPLogConsole(User user, bool enable)
        {
            lock (IPLoggerDirector.configSaveLock) {
                // LogIP's own file writes do not read this switch; it is passed along to the
                // reporting step with the rest of Config.
                IPLoggerDirector.Config.ReportInConsole = enable;
                IPLoggerDirector.SaveConfig();
                Chat.SendPlayerConfProperty(user, "log to server console", enable);
            }
        }

        [ChatSubCommand("IPLog", "Enables or disables writing of login and logout events to the server log.", "iplog-serverlog", ChatAuthorizationLevel.Admin)]
        public static void IPLogServerLog(User user, bool enable)
        {
            lock (IPLoggerDirector.configSaveLock) {
                IPLoggerDirector.Config.ReportInGameLog = enable;
                IPLoggerDirector.SaveConfig();
                Chat.SendPlayerConfProperty(user, "write IP events to server log", enable);
            }
        }

        [ChatSubCommand("IPLog", "Enables or disables creation of comma-delimited file.", "iplog-csv", ChatAuthorizationLevel.Admin)]
        public static void IPLogCsv(User user, bool enable)
        {
            lock (IPLoggerDirector.configSaveLock) {
                // MakeCSVFile applies to both the global and the per-user CSV files, and each of
                // these still needs its own GlobalLogFiles or PerUserLogFiles switch to be on.
                IPLoggerDirector.Config.MakeCSVFile = enable;
                IPLoggerDirector.SaveConfig();
                Chat.SendPlayerConfProperty(user, "create comma-delimited file", enable);
            }
        }

        [ChatSubCommand("IPLog", "Enables or disables same-IP players notifications.", "iplog-sameip", ChatAuthorizationLevel.Admin)]
        public static void SameIPNotify(User user, bool enable)
        {
            lock (IPLoggerDirector.configSaveLock) {
                // WarnSameIP is the method in this code that reads this switch, and it checks it
                // on each call.
                IPLoggerDirector.Config.NotifySameIPs = enable;
                IPLoggerDirector.SaveConfig();
                Chat.SendPlayerConfProperty(user, "notify about same IP.", enable);
            }
        }

        [ChatSubCommand("IPLog", "Adds player to the same IP whitelist", "iplog-AllowSameIpUser", ChatAuthorizationLevel.Admin)]
        public static void IPLogAllowSameIpUser(User user, User targetUser)
        {
            // This local only names the subcommand in the error messages.
            string ChatSubCommand = "iplog-AllowSameIpUser";
            // The duplicate check reads the list before the lock is taken; only the add and the
            // save run inside it.
            if (IPLoggerDirector.Config.AllowedSameIPs.Contains(targetUser.Id))
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, Textual.LocalizeStr("This player is already present on the same IP whitelist."));
            }
            else
            {
                lock (IPLoggerDirector.configSaveLock) {
                    // The id is added before the save, so the saved file already holds it.
                    IPLoggerDirector.Config.AllowedSameIPs.Add(targetUser.Id);
                    IPLoggerDirector.SaveConfig();
                    Chat.SendPlayerConf(user, Textual.LocalizeFormat("Added player {0}, to the Same IP Whitelist.", targetUser.Name));
                    return;
                }
            }
        }

        [ChatSubCommand("IPLog", "Adds IP Address to the same IP whitelist", "iplog-AllowSameAddress", ChatAuthorizationLevel.Admin)]
        public static void IPLogAllowSameIpAddress(User user, string IPAddress)
        {
            string ChatSubCommand = "iplog-AllowSameAddress";
            // The format is checked before the whitelist, so malformed input is reported as such.
            // A valid address is stored exactly as typed.
            if (!IPLoggerHelper.IsValidIPAddress(IPAddress))
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, Textual.LocalizeFormat("Given IP Address: {0}{1}{2} is not in the correct format!", "<color=yellow>", IPAddress, "</color>"));
            }
            else if (IPLoggerDirector.Config.AllowedIPAddresses.Contains(IPAddress))
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, Textual.LocalizeStr("This IP Address is already present on the same IP whitelist."));
            }
            else
            {
                lock (IPLoggerDirector.configSaveLock) {
                    IPLoggerDirector.Config.AllowedIPAddresses.Add(IPAddress);
                    IPLoggerDirector.SaveConfig();
                    Chat.SendPlayerConf(user, Textual.LocalizeFormat("Added IP Address {0}, to the Same IP Whitelist.", IPAddress));
                    return;
                }
            }
        }

        [ChatSubCommand("IPLog", "Removes player from the same IP whitelist", "iplog-RemoveSameIpUser", ChatAuthorizationLevel.Admin)]
        public static void IPLogRemoveSameIpUser(User user, User targetUser)
        {
            string ChatSubCommand = "iplog-RemoveSameIpUser";
            // Removal is refused with an error when the id is not on the list, so the save only
            // runs when the list changes.
            if (!IPLoggerDirector.Config.AllowedSameIPs.Contains(targetUser.Id))
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, Textual.LocalizeStr("This player is not present on the Same IP Whitelist. Nothing to remove."));
            }
            else {
                lock (IPLoggerDirector.configSaveLock)
                {
                    IPLoggerDirector.Config.AllowedSameIPs.Remove(targetUser.Id);
                    IPLoggerDirector.SaveConfig();
                    Chat.SendPlayerConf(user, Textual.LocalizeFormat("Removed player {0}, from the Same IP Whitelist.", targetUser.Name));
                    return;
                }
            }
        }

        [ChatSubCommand("IPLog", "Removes IP Address from the same IP whitelist", "iplog-RemoveSameAddress", ChatAuthorizationLevel.Admin)]
        public static void IPLogRemoveSameIpAddress(User user, string IPAddress)
        {
            string ChatSubCommand = "iplog-RemoveSameAddress";
            // The address must pass the same format check as in the add command. Removal then
            // matches it against the stored entries with Contains, so it must be typed the same
            // way it was added.
            if (!IPLoggerHelper.IsValidIPAddress(IPAddress))
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, Textual.LocalizeFormat("Given IP Address: {0}{1}{2} is not in the correct format!", "<color=yellow>", IPAddress, "</color>"));
            }
            else if(!IPLoggerDirector.Config.AllowedIPAddresses.Contains(IPAddress))
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, Textual.LocalizeStr("This IP Address is NOT present on the same IP whitelist."));
            }
            else 
            {
                lock (IPLoggerDirector.configSaveLock) {
                    IPLoggerDirector.Config.AllowedIPAddresses.Remove(IPAddress);
                    IPLoggerDirector.SaveConfig();
                    Chat.SendPlayerConf(user, Textual.LocalizeFormat("Removed IP Address {0}, to the Same IP Whitelist.", IPAddress));
                    return;
                }
            }
        }

        [ChatSubCommand("IPLog", "Lists all whitelisted IP Addresses.", "iplog-SameAddressList", ChatAuthorizationLevel.Admin)]
        public static void IPLogSameIpAddressWhitelist(User user)
        {
            string ChatSubCommand = "iplog-SameAddressList";
            // A null list is treated like an empty one and reported as an error rather than shown
            // as an empty listing.
            if (IPLoggerDirector.Config.AllowedIPAddresses == null ||
                !IPLoggerDirector.Config.AllowedIPAddresses.Any())
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, Textual.LocalizeStr("Same IP Address whitelist is empty."));
            }
            else
            {
                var allowedAddresses = new List<string>();
                // Each address is wrapped in yellow color tags, and the entries are joined with "
                // | ".
                IPLoggerDirector.Config.AllowedIPAddresses.ForEach(u => allowedAddresses.Add("<color=yellow>" + u + "</color>"));
                Chat.SendPlayerConf(user, Textual.LocalizeStr("IP Addresses whitelist:"), " ", string.Join(" | ", allowedAddresses));
            }
        }

        [ChatSubCommand("IPLog", "Lists all users who can share the same IP.", "iplog-SameIPUserWhitelist", ChatAuthorizationLevel.Admin)]
        public static void IPLogSameIPUserWhitelist(User user)
        {
            string ChatSubCommand = "iplog-SameIPUserWhitelist";
            if (IPLoggerDirector.Config.AllowedSameIPs == null ||
                !IPLoggerDirector.Config.AllowedSameIPs.Any())
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, Textual.LocalizeStr("Same IP users whitelist is empty."));
            }
            else
            {
                var allowedUsersUILinks = new List<string>();
                // Each stored id is looked up among the known users to build a chat link. An id
                // that no known user has is listed as the bare id.
                IPLoggerDirector.Config.AllowedSameIPs.ForEach(u => allowedUsersUILinks.Add(UserManager.FindUserByID(u)?.UILink() ?? u.ToString()));
                // Links are joined with single spaces, unlike the " | " used for the address list.
                Chat.SendPlayerConf(user, Textual.LocalizeStr("Users on the same IP whitelist:"), " ", string.Join(" ", allowedUsersUILinks));
            }
        }

        [ChatSubCommand("IPLog", "Enables or disables per user log files.", "iplog-peruser", ChatAuthorizationLevel.Admin)]
        public static void IPLogPeruser(User user, bool enable)
        {
            lock (IPLoggerDirector.configSaveLock) {
                // PerUserLogFiles and GlobalLogFiles are separate switches; with both off, LogIP
                // writes no files but still hands each event to the reporting step.
                IPLoggerDirector.Config.PerUserLogFiles = enable;
                IPLoggerDirector.SaveConfig();
                Chat.SendPlayerConfProperty(user, "create per user log file", enable);
            }
        }

        [ChatSubCommand("IPLog", "Enables or disables global log files.", "iplog-global", ChatAuthorizationLevel.Admin)]
        public static void IPLogGlobal(User user, bool enable)
        {
            lock (IPLoggerDirector.configSaveLock) {
                IPLoggerDirector.Config.GlobalLogFiles = enable;
                IPLoggerDirector.SaveConfig();
                Chat.SendPlayerConfProperty(user, "create global log file", enable);
            }
        }

        [ChatSubCommand("IPLog", "Reloads IP Logger configuration from the files.", "iplog-reload", ChatAuthorizationLevel.Admin)]
        public static void IPLogReload(User user)
        {
            string ChatSubCommand = "iplog-reload";
            // LoadConfig is called here only as a check, outside the lock. A null result is taken
            // to mean the files have errors, and the current settings are kept.
            if (IPLoggerDirector.LoadConfig() == null)
            {
                Eco.Welbeto.Errors.Error(user, ChatSubCommand, null, null, Textual.LocalizeStr("Your configuration file contains errors, reload aborted."));
            }
            else 
            {
                lock (IPLoggerDirector.configSaveLock) {
                    // The swap runs under the same lock as the setting commands, so it does not
                    // overlap with a save in progress.
                    IPLoggerDirector.ReLoadConfig();
                    Chat.SendPlayerConf(user, Textual.LocalizeStr("Configuration has been reloaded."));
                    return;
                }
            }
        }
    }
    #endregion    
}
