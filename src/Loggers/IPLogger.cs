/*
 * Records each player login and logout to fixed-width .log files and comma-separated .csv files,
 * one row per event holding the address, Steam and slg ids, server id and name. It also warns
 * admins when online players share an address. LogIP checks the config switches and the user data
 * first, then marks the event in progress for that user through IPLoggerHelper. It then hands the
 * event to ReportDestination, appends a row to each enabled global and per-user file under
 * IPLoggerDirector.logSaveLock, and clears the mark. WarnSameIP reads the online users, drops
 * whitelisted ones and groups the rest by raw address. Both read IPLoggerDirector.Config on each
 * call, so a chat command change applies to the next event.
 */
#region Using Statements
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Entities;
using System.Net;
using System.Net.Sockets;
using System.IO;
using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using Eco.Shared.Logging;
using System.Collections.Concurrent;
using Player = Eco.Welbeto.Helpers.Player;

#endregion

namespace Eco.Welbeto.Loggers
{
    #region IPLogger
    public class IPLogger
    {
        /// <summary>
        /// Handles one Login or Logout event. Any other event value passes the checks and is
        /// dropped when the address switch below yields null. Failures while reporting or writing
        /// are printed to the console and are not thrown to the caller.
        /// </summary>
        public static void LogIP(User currentLoggingUser, CoreConfig.LogEventType eventId)
        { 
            // The master switch is checked first, so when it is off nothing is marked in progress
            // and no report or file is touched.
            if(IPLoggerDirector.Config.IPLoggerEnabled == false)
            {
                return;
            }
            else
            {
                if (eventId == CoreConfig.LogEventType.Login)
                {
                    // A login needs the user's client, because the address is read from it below.
                    // A missing user or client is reported on the console and the event is
                    // dropped.
                    if (currentLoggingUser == null ||
                        currentLoggingUser.Client == null)
                    {
                        Eco.Welbeto.Errors.ErrorConsoleUserDataMissing(eventId);
                        return;
                    }
                    else
                    {
                        // A second login for the same user, arriving while one is still being
                        // written, returns here without a message, so the overlapping pair yields
                        // one row.
                        if (IPLoggerHelper.ContainsInProgressEvent(currentLoggingUser.Id, eventId))
                        {
                            return;
                        }
                        else
                        {
                            // The mark set here is cleared in the finally block at the end of the
                            // method, after the file writes have run.
                            IPLoggerHelper.RegisterInProgressEvent(eventId, currentLoggingUser.Id);
                        }
                    }
                }

                if (eventId == CoreConfig.LogEventType.Logout)
                {
                    // Logouts have their own switch; with it off, a logout returns before being
                    // marked in progress.
                    if (IPLoggerDirector.Config.LogLogouts == false)
                    {
                        return;
                    }

                    // A logout checks the name instead of the client, since its row carries the
                    // fixed text "disconnecting" in place of an address while the name still goes
                    // into every row.
                    if (currentLoggingUser == null || currentLoggingUser.Name == null)
                    {
                        Eco.Welbeto.Errors.ErrorConsoleUserDataMissing(eventId);
                        return;
                    }
                    else
                    {
                        // Unlike the login case, a repeated logout prints a console line before
                        // returning.
                        if (IPLoggerHelper.ContainsInProgressEvent(currentLoggingUser.Id, eventId))
                        {
                            Textual.WriteLine(eventId.ToString() + " is already in progress.");
                            return;
                        }
                        else
                        {
                            IPLoggerHelper.RegisterInProgressEvent(eventId, currentLoggingUser.Id);
                        }
                    }
                }

                // If for some reason new event is added to the enum and
                // still not handled in the logger.
                var ipAddress = eventId switch
                {
                    CoreConfig.LogEventType.Login => Player.ExtractIp(currentLoggingUser),
                    CoreConfig.LogEventType.Logout => "disconnecting",
                    _ => null
                };

                // Return if for some reason $ipAdress is not assigned.
                if (ipAddress == null) return;

                // Reporting has its own try block, so a failure there is printed and the file
                // writes below still run.
                try
                {
                    IPLoggerHelper.ReportDestination(IPLoggerDirector.Config, eventId, currentLoggingUser, ipAddress);
                }
                catch (Exception e)
                {
                    Eco.Welbeto.Errors.ErrorConsoleUnableReportLog(e);
                }

                // The time is read once, so every file written for this event carries the same
                // date and time.
                var cdt = DateTime.Now;
                // Ids that cannot be found stay "none". The CSV name is changed only when needed:
                // Ann is written as is, while Ann "B", Jr becomes "Ann ""B"", Jr", with each inner
                // quote doubled and the whole field wrapped in quotes.
                string steamIdString = "none",
                    slgIdString = "none",
                    serverIdString = currentLoggingUser.Id.ToString(),
                    perUserlogFileName = IPLoggerHelper.GetValidLogFileName(currentLoggingUser, IPLoggerConfig.LogFileType.log),
                    perUserlogFilePath = Path.Combine(IPLoggerConfig.ipLogDestination, perUserlogFileName),
                    perUserCsvFileName = IPLoggerHelper.GetValidLogFileName(currentLoggingUser, IPLoggerConfig.LogFileType.csv),
                    perUserCsvFilePath = Path.Combine(IPLoggerConfig.ipLogDestination, perUserCsvFileName),
                    globalLogFileName = "0-Global.log",
                    globalLogFilePath = Path.Combine(IPLoggerConfig.ipLogDestination, globalLogFileName),
                    globalCsvFileName = "0-Global.csv",
                    globalCsvFilePath = Path.Combine(IPLoggerConfig.ipLogDestination, globalCsvFileName),
                    // A name holding a comma or quote is quoted for the CSV rows, so its columns stay in place.
                    csvCharacterName = currentLoggingUser.Name.IndexOfAny(new[] { ',', '"' }) < 0 ? currentLoggingUser.Name : "\"" + currentLoggingUser.Name.Replace("\"", "\"\"") + "\"";

                try
                {
                    // fetch optional id values, they stay "none" when missing
                    if (Player.HasSlgId(currentLoggingUser))
                    {
                        slgIdString = currentLoggingUser.SlgId;
                    }
                    if (Player.HasSteamId(currentLoggingUser))
                    {
                        steamIdString = currentLoggingUser.SteamId;
                    }

                    // The log folder is ensured before any file is opened below.
                    IO.ModuleDirectoryExistsCreate(IPLoggerConfig.ipLogDestination, IPLoggerConfig.moduleName);

                    if (IPLoggerDirector.Config.GlobalLogFiles) //Global file logging proccess
                    {
                            // Every file is written under logSaveLock, so two events at once
                            // never open the same file together.
                            lock (IPLoggerDirector.logSaveLock)
                            {
                                // A missing or empty file gets the header line before the first
                                // row; otherwise the row is appended. Each value is left-aligned
                                // and padded to its width, so "Login" fills 10 characters of the
                                // Event column. A value longer than its width is written in full
                                // and pushes the later columns right.
                                if (!File.Exists(globalLogFilePath) || new FileInfo(globalLogFilePath).Length == 0)
                                {
                                    using (StreamWriter sw = new StreamWriter(globalLogFilePath))
                                    {
                                        sw.WriteLine($"{"Date",-14}{"Hour",-12}{"Event",-10}{"IP Address",-16}{"SteamID",-22}{"slg ID",-14}{"Server ID",-14}{"Character Name",-14}");
                                        sw.WriteLine($"{cdt,-14:d}{cdt,-12:T}{eventId.ToString(),-10}{ipAddress,-16}{steamIdString,-22}{slgIdString,-14}{serverIdString,-14}{currentLoggingUser.Name,-14}");
                                    }
                                    // The console line is printed after the writer is closed, and
                                    // only when the file was started.
                                    Textual.WriteLine("Creating global log history file.");
                                }
                                else
                                {
                                    using (StreamWriter sw = new StreamWriter(globalLogFilePath, true))
                                    {
                                        sw.WriteLine($"{cdt,-14:d}{cdt,-12:T}{eventId.ToString(),-10}{ipAddress,-16}{steamIdString,-22}{slgIdString,-14}{serverIdString,-14}{currentLoggingUser.Name,-14}");
                                    }
                                }
                            }
                            
                            // This lock covers only the CSV block that follows, and it sits inside
                            // the global switch, so the global CSV file is written only when both
                            // GlobalLogFiles and MakeCSVFile are on.
                            lock (IPLoggerDirector.logSaveLock)
                            if (IPLoggerDirector.Config.MakeCSVFile)
                            {
                                // The same rule as the .log file applies: a new or empty file gets
                                // the header and the first row, otherwise one row is appended.
                                // Date and time use the "d" and "T" formats of the current
                                // culture, like the fixed-width file.
                                if (!File.Exists(globalCsvFilePath) || new FileInfo(globalCsvFilePath).Length == 0)
                                {
                                    using StreamWriter sw = new StreamWriter(globalCsvFilePath);
                                    sw.WriteLine("Date,Hour,Event,IP Address,SteamID,slg ID,Server ID,Character Name");
                                    // CSV fields are joined with plain commas; only the character
                                    // name can hold one, and it is quoted when it does.
                                    sw.WriteLine(cdt.ToString("d") + "," + cdt.ToString("T") + "," + eventId.ToString() + "," + ipAddress + "," + steamIdString + "," + slgIdString + "," + serverIdString + "," + csvCharacterName);
                                }
                                else
                                {
                                    using StreamWriter sw = new StreamWriter(globalCsvFilePath, true);
                                    sw.WriteLine(cdt.ToString("d") + "," + cdt.ToString("T") + "," + eventId.ToString() + "," + ipAddress + "," + steamIdString + "," + slgIdString + "," + serverIdString + "," + csvCharacterName);
                                }  
                            }
                        }

                        // The per-user files do not depend on the global switch; with both
                        // switches off, no file is written for the event.
                        lock (IPLoggerDirector.logSaveLock)
                        if (IPLoggerDirector.Config.PerUserLogFiles) //Per user file logging proccess
                        {
                            // File names come from GetValidLogFileName for this user, one per file
                            // type, so each user has a .log of their own and, when CSV is on, a
                            // .csv as well.
                            if (!File.Exists(perUserlogFilePath) || new FileInfo(perUserlogFilePath).Length == 0)
                            {
                                using (StreamWriter sw = new StreamWriter(perUserlogFilePath))
                                {
                                    sw.WriteLine($"{"Date",-14}{"Hour",-12}{"Event",-10}{"IP Address",-16}{"SteamID",-22}{"slg ID",-14}{"Server ID",-14}{"Character Name",-14}");
                                    sw.WriteLine($"{cdt,-14:d}{cdt,-12:T}{eventId.ToString(),-10}{ipAddress,-16}{steamIdString,-22}{slgIdString,-14}{serverIdString,-14}{currentLoggingUser.Name,-14}");
                                }
                                Textual.WriteLine("Creating IP Log history file for user " + currentLoggingUser.Name);
                            }
                            else
                            {
                                using (StreamWriter sw = new StreamWriter(perUserlogFilePath, true))
                                {
                                    sw.WriteLine($"{cdt,-14:d}{cdt,-12:T}{eventId.ToString(),-10}{ipAddress,-16}{steamIdString,-22}{slgIdString,-14}{serverIdString,-14}{currentLoggingUser.Name,-14}");
                                }
                            }

                            // The per-user CSV shares the lock taken for the per-user .log, so
                            // both rows are written before another event can write.
                            if (IPLoggerDirector.Config.MakeCSVFile)
                            {
                                if (!File.Exists(perUserCsvFilePath) || new FileInfo(perUserCsvFilePath).Length == 0)
                                {
                                    using StreamWriter sw = new StreamWriter(perUserCsvFilePath);
                                    sw.WriteLine("Date,Hour,Event,IP Address,SteamID,slg ID,Server ID,Character Name");
                                    sw.WriteLine(cdt.ToString("d") + "," + cdt.ToString("T") + "," + eventId.ToString() + "," + ipAddress + "," + steamIdString + "," + slgIdString + "," + serverIdString + "," + csvCharacterName);
                                }
                                else
                                {
                                    using StreamWriter sw = new StreamWriter(perUserCsvFilePath, true);
                                    sw.WriteLine(cdt.ToString("d") + "," + cdt.ToString("T") + "," + eventId.ToString() + "," + ipAddress + "," + steamIdString + "," + slgIdString + "," + serverIdString + "," + csvCharacterName);
                                }
                            }
                        }
                    }
                    
                    catch (Exception e)
                    {
                        // Any write failure is logged as an error with its message; rows already
                        // written for this event stay in their files.
                        Textual.WriteLine("There was an Error writing to IP Logger file. Check the message below for details.", true, Log.LogType.Error);
                        Textual.WriteLine("Message: " + e.Message, true, Log.LogType.Error);
                    }
                    finally
                    {
                        // The in-progress mark is cleared whether or not every write succeeded, so
                        // a failed write does not drop the user's later events.
                        IPLoggerHelper.UnregisterInProgressEvent(eventId, currentLoggingUser.Id);
                    }
                }
            }

        /// <summary>
        /// Warns every online admin when two or more online players share a raw IP, leaving out
        /// whitelisted players and addresses.
        /// </summary>
        public static void WarnSameIP()
        {
            // The switch is read on each call, so turning it off stops the warnings from the next
            // call on.
            if(IPLoggerDirector.Config.NotifySameIPs == false)
            {
                return;
            }

            // One entry is built per online user, holding the raw address and the user id that the
            // whitelist filter matches on.
            List<IpUser> usersIpsRaw = new List<IpUser>();

            UserManager.OnlineUsers.ForEach(u => usersIpsRaw.Add(new IpUser()
            {
                IPAddress = Player.ExtractIpRaw(u),
                UserId = u.Id
            }));

            // Players whose id is on AllowedSameIPs, or whose address is on AllowedIPAddresses,
            // are removed before grouping.
            var usersIpsRawFiltered = IPLoggerHelper.RemoveAllowedSameIPs(usersIpsRaw, IPLoggerDirector.Config.AllowedSameIPs);

            // Return if all players on server are set to the allowed same-ip whitelist.
            if (usersIpsRawFiltered.Count <= 0) return;

            // Check if there is users with same IP.
            if (usersIpsRawFiltered.GroupBy(
                l => l.IPAddress).
                Any(g => g.Count() > 1))
            {
                // Example: with A and B at address X and C at address Y, the groups are {A, B} and
                // {C}. Only groups of two or more are kept, so the list holds A and B and leaves C
                // out of the message.
                var usersWithSameIps = usersIpsRawFiltered.
                    GroupBy(l => l.IPAddress).
                    Where(g => g.Count() > 1).
                    SelectMany(group => group).ToList();

                if (usersWithSameIps != null && usersWithSameIps.Count > 0)
                {
                    List<string> formatted = new List<string>();
                    // Each entry supplies NameUILink, a chat link for the user, and these are
                    // joined with commas into one message.
                    usersWithSameIps.ForEach(u => formatted.Add(u.NameUILink));

                    var adminsList = UserManager.Admins.ToList();

                    string msgToSend = Textual.LocalizeStr("There are users:") + string.Join(", ", formatted) + " " + Textual.LocalizeStr("who are sharing same IP.") + "<br>" + Textual.LocalizeStr("Use /ip-list for details.");
                    foreach (var admin in adminsList)
                    {
                        // The admin list includes offline admins, so each one is checked and only
                        // those online get the message, which is built once before the loop.
                        if (Player.IsOnline(admin))
                        {
                            Chat.SendPlayerConf(true, admin, msgToSend);
                        }
                    }
                }
            }
        }
    }
    #endregion
}
