/*
 * Turns login and logout events into report messages, file names and filtered user lists for the
 * IP logger, and tidies its log folder. A static list on IPLoggerConfig tracks events in progress
 * per user: RegisterInProgressEvent creates it on first use, and UnregisterInProgressEvent removes
 * every matching pair. ReportDestination picks the output from the two report flags, and
 * RemoveAllowedSameIPs strips exempt users and addresses before same-IP checks. The IP parsing
 * pair accepts strings with exactly three dots that also parse as an address. MoveObsoloteLogFiles
 * moves files whose names mention SrvId into a subfolder.
 */
using Eco.EM.Framework.Logging;
using Eco.Gameplay.Players;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Eco.Welbeto.Loggers
{
    internal class IPLoggerHelper
    {
        #region Events Notifications

        public static void RegisterInProgressEvent(CoreConfig.LogEventType eventId, int userId)
        {
            if (IPLoggerConfig.inProgressEvents == null)
            {
                IPLoggerConfig.inProgressEvents = new();
            }
            // Duplicate pairs are kept, so registering the same event twice adds two entries.
            IPLoggerConfig.inProgressEvents?.Add(new KeyValuePair<int, CoreConfig.LogEventType>(userId, eventId));
        }
        public static void UnregisterInProgressEvent(CoreConfig.LogEventType eventId, int userId)
        {
            if (IPLoggerConfig.inProgressEvents == null)
            {
                return;
            }

            if (IPLoggerConfig.inProgressEvents.Exists(kvp => kvp.Key == userId && kvp.Value == eventId))
            {
                // RemoveAll clears every duplicate of the pair, not just one.
                IPLoggerConfig.inProgressEvents.RemoveAll(r => r.Key == userId && r.Value == eventId);
            }
        }

        public static bool ContainsInProgressEvent(int userId, CoreConfig.LogEventType eventType)
        {
            return IPLoggerConfig.inProgressEvents.Exists(kvp => kvp.Key == userId && kvp.Value == eventType);
        }
        #endregion

        public static void ReportDestination(IPLoggerConfig config, CoreConfig.LogEventType eventId, User user, string ip)
        {
            string message = ActionDesc(user, eventId, ip);

            // The three conditions are exclusive. With both flags true, one call writes to both
            // the console and the game log; with one flag true, only its target gets the message;
            // with both false, nothing is written.
            if (config.ReportInConsole && config.ReportInGameLog)
            {
                Textual.WriteLine(message, true);
            }

            if (config.ReportInConsole && !config.ReportInGameLog)
            {
                Textual.WriteLine(localizedMessage: true, message, consoleOnly:true);
            }

            if (!config.ReportInConsole && config.ReportInGameLog)
            {
                Log.LogMe(message);
            }
        }

        /// <summary>
        /// Event types other than Login and Logout produce an empty string, which ReportDestination
        /// still passes on.
        /// </summary>
        public static string ActionDesc(User loggingUser, CoreConfig.LogEventType eventId, string ip)
        {
            return eventId switch
            {
                CoreConfig.LogEventType.Login => $"{loggingUser.Name} has logged in with IP {ip}",
                CoreConfig.LogEventType.Logout => $"{loggingUser.Name} has logged out.",
                _ => ""
            };
        }

        public static List<IpUser> RemoveAllowedSameIPs(List<IpUser> usersIps, List<int> allowedSameIps)
        {
            // invalidate allowed same IPs, if any
            if (usersIps != null && usersIps.Count > 0 && allowedSameIps != null && allowedSameIps.Count > 0 && allowedSameIps.Any(z => usersIps.Any(u => u.UserId.Equals(z))))
            {
                foreach (int userId in allowedSameIps)
                {
                    usersIps.RemoveAll(u => u.UserId.Equals(userId));
                }
            }
            // invalidate allowed IP, if any
            if (usersIps != null && usersIps.Any() && IPLoggerDirector.Config.AllowedIPAddresses != null && IPLoggerDirector.Config.AllowedIPAddresses.Any() && IPLoggerDirector.Config.AllowedIPAddresses.Any(z => usersIps.Any(u => !string.IsNullOrWhiteSpace(u.IPAddress.ToString()) && u.IPAddress.ToString() == z)))
            {
                foreach (string ip in IPLoggerDirector.Config.AllowedIPAddresses)
                {
                    if (IsValidIPAddress(ip) && StringToIP(ip) != null)
                    {
                        usersIps.RemoveAll(z => z.IPAddress != null && z.IPAddress.Equals(StringToIP(ip)));
                    }
                }
            }

            return usersIps;
        }

        public static bool IsValidIPAddress(string IpAddress)
        {
            try
            {
                // Requires exactly three dots as well as a successful parse, so a short form such
                // as 10.1, which IPAddress.TryParse accepts, is rejected.
                return IpAddress.Count(c => c == '.') == 3 && IPAddress.TryParse(IpAddress, out _);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("There was an error when parsing IP Address: {0}.", IpAddress), null, ex.Message);
                return false;
            }
        }

        public static IPAddress? StringToIP(string IpAddress)
        {
            // Returns null for any string IsValidIPAddress rejects.
            if (IsValidIPAddress(IpAddress) && IPAddress.TryParse(IpAddress, out IPAddress result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// The Steam id, or else the slg id, is appended because two players may share a display name, e.g.
        /// "Bob_12345.log".
        /// </summary>
        internal static string GetValidLogFileName(User user, IPLoggerConfig.LogFileType logType)
        {
            // valid log name  , regex retrieved from https://stackoverflow.com/questions/1969232/allowed-characters-in-file-names
            string fileName = user.Name.RemoveSpecialCharacters();

            // a pattern of characters to replace with '-' when fileName is blank or has at most 2 characters
            string pattern = @"[*'"",_&#^@]";
            // Characters are replaced only in names that are blank or at most two characters long.
            // Longer names keep their characters as RemoveSpecialCharacters returned them.
            if (string.IsNullOrWhiteSpace(fileName) || fileName.Length <= 2)
            {
                fileName = Regex.Replace(fileName, pattern, "-");
            }

            // just in case there are same username ingame
            if (user.HasSteamId())
            {
                fileName += "_" + user.SteamId;
            }
            else
            {
                fileName += "_" + user.SlgId;
            }

            // An unlisted enum value falls back to the .log extension.
            return logType switch
            {
                IPLoggerConfig.LogFileType.log => fileName + ".log",
                IPLoggerConfig.LogFileType.csv => fileName + ".csv",
                _ => fileName + ".log"
            };
        }

        internal static void MoveObsoloteLogFiles()
        {
            // base folder to check
            string logDestinationFolder = IPLoggerConfig.ipLogDestination;

            // exit if there is no folder to check obsolete in
            if (!System.IO.Path.Exists(logDestinationFolder))
            {
                return;
            }

            // last known log file locations
            string[] logFiles = System.IO.Directory.GetFiles(logDestinationFolder);

            // folder to move obsotote log folders to
            string obsoleteLogDestinationFolder = System.IO.Path.Combine(logDestinationFolder, "ObsoleteLogs");

            // The check runs on full paths and ignores case. If no file matches, the method
            // returns before it creates the subfolder or prints the summary.
            if (logFiles == null || logFiles.Length == 0 || !logFiles.Any(x => x.Contains("SrvId", System.StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            foreach (string logFile in logFiles)
            {
                // get log file name
                string? logFileName = System.IO.Path.GetFileName(logFile);

                // make destination log folder
                string? logFileDestination = System.IO.Path.Combine(obsoleteLogDestinationFolder, logFileName);

                // found an obsolote log file
                if (logFileName.Contains("SrvID", System.StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // CreateDirectory does nothing when the folder already exists, so calling
                        // it for each file is harmless. A failed move, for instance when a file of
                        // that name is already in ObsoleteLogs, is logged and the loop goes on.
                        System.IO.Directory.CreateDirectory(obsoleteLogDestinationFolder);
                        System.IO.File.Move(logFile, logFileDestination);
                    }
                    catch (Exception ex)
                    {
                        Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("Unable to move obsolote log file: {0}.", logFileName), null, ex.Message);
                    }
                }
            }
            // Printed once any matching file was seen, even if every move failed.
            Textual.WriteLine(Textual.LocalizeFormat("Obsolote IP Logger log files have been moved to {0}", obsoleteLogDestinationFolder), true);
        }
    }
}
