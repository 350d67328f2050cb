/*
 * Tests the IP logger end to end through Host, each test in a fresh server folder, with
 * Configs/IPLogger.json optionally seeded by Config before the host starts. Logins, logouts and
 * admin chat commands are sent as input lines, and the tests check the saved settings, the files
 * under Logs/IPLogger, the console output, Logs/Server.log and the chat each user receives.
 * Covered are startup clean-up, report targets, log formats, logout entries, same-IP warnings,
 * toggles, both whitelists and reloading.
 */
using System.Text.Json;

namespace Eco.Welbeto.Loggers.Tests
{
    public class IPLoggerTests
    {
        private const string configFile = "Configs/IPLogger.json";

        /// <summary>
        /// Returns a setup action, so a JSON text can be passed straight to Host's constructor,
        /// which writes it before the process starts.
        /// </summary>
        private static Action<string> Config(string json) => folder => Host.Write(folder, configFile, json);

        [Fact]
        public void Start_SavesConfig_MovesObsoleteLogs_DropsInvalidAddresses()
        {
            using var host = new Host(folder =>
            {
                Config("{ \"AllowedIPAddresses\": [ \"10.0.0.300\", \"10.0.0.9\" ] }")(folder);
                Host.Write(folder, "Logs/IPLogger/ana_SrvId3.log", "old");
                Host.Write(folder, "Logs/IPLogger/ana_42.log", "current");
            });

            Assert.Contains("\"LogLogouts\": true", host.Read(configFile));
            // The SrvId-named log is moved unchanged into ObsoleteLogs while ana_42.log stays put.
            // The invalid address is reported at startup and is missing from the list afterwards.
            Assert.Equal("old", host.Read("Logs", "IPLogger", "ObsoleteLogs", "ana_SrvId3.log"));
            Assert.True(File.Exists(host.PathOf("Logs", "IPLogger", "ana_42.log")));
            Assert.Contains("IP Logger is active", host.Startup);
            Assert.Contains("Error: IP Address: 10.0.0.300", host.Startup);

            // ana logs in as admin first, since the list command is expected to answer her.
            var list = host.Send("login ana 10.0.0.1 admin\nana /iplog-SameAddressList");
            Assert.Contains("10.0.0.9", list);
            Assert.DoesNotContain("10.0.0.300", list);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void Login_IsReportedWhereTheSettingsSay(bool console, bool serverLog)
        {
            // Each case sets only the two report flags; every other setting keeps its default.
            using var host = new Host(Config($"{{ \"ReportInConsole\": {console.ToString().ToLower()}, \"ReportInGameLog\": {serverLog.ToString().ToLower()} }}"));
            var output = host.Send("login ana 10.0.0.1");
            const string report = "ana has logged in with IP 10.0.0.1";
            // The report must appear in the host output exactly when ReportInConsole is true, and
            // in Logs/Server.log exactly when ReportInGameLog is true.
            Assert.Equal(console, output.Contains(report));
            Assert.Equal(serverLog, host.Read("Logs", "Server.log").Contains(report));
        }

        [Fact]
        public void Login_WritesGlobalAndPerUserLogs_AndCsvTwinsWhenOn()
        {
            using var host = new Host();
            // ana logs in before CSV is turned on and bob after it. So ana gets only a .log file,
            // while bob gets both a .log and a .csv.
            host.Send("login ana 10.0.0.1 admin steam=765\nana /iplog-csv true\nlogin bob 10.0.0.2 slg=b7");

            var global = host.Read("Logs", "IPLogger", "0-Global.log").Split(Environment.NewLine);
            Assert.StartsWith("Date          Hour        Event     IP Address      SteamID", global[0]);
            // Columns are event, IP, steam id or "none", slg id or "none", server id, then name.
            // The server id is the host's user Id: ana 1, bob 2.
            Assert.Contains("Login     10.0.0.1        765                   none          1             ana", global[1]);
            Assert.Contains("Login     10.0.0.2        none                  b7            2             bob", global[2]);
            // Per-user files are named after the user and whichever id they have: ana_765 from the
            // steam id, bob_b7 from the slg id.
            Assert.StartsWith("Date          Hour", host.Read("Logs", "IPLogger", "ana_765.log"));
            Assert.False(File.Exists(host.PathOf("Logs", "IPLogger", "ana_765.csv")));

            var csv = host.Read("Logs", "IPLogger", "bob_b7.csv").Split(Environment.NewLine);
            Assert.Equal("Date,Hour,Event,IP Address,SteamID,slg ID,Server ID,Character Name", csv[0]);
            Assert.EndsWith(",Login,10.0.0.2,none,b7,2,bob", csv[1]);
            // Only the last line of the global CSV is checked, and it is bob's login.
            Assert.EndsWith(",Login,10.0.0.2,none,b7,2,bob", host.Read("Logs", "IPLogger", "0-Global.csv").TrimEnd());

            // A write that fails once does not keep bob's later logins from being logged.
            File.Delete(host.PathOf("Logs", "IPLogger", "bob_b7.log"));
            // Putting a directory where bob's log file was makes the next write fail. Once it is
            // removed, the following login is written again.
            Directory.CreateDirectory(host.PathOf("Logs", "IPLogger", "bob_b7.log"));
            Assert.Contains("There was an Error writing to IP Logger file.", host.Send("login bob 10.0.0.2"));
            Directory.Delete(host.PathOf("Logs", "IPLogger", "bob_b7.log"));
            host.Send("login bob 10.0.0.2");
            Assert.Contains("Login     10.0.0.2", host.Read("Logs", "IPLogger", "bob_b7.log"));
        }

        [Fact]
        public void Logout_IsLoggedAsDisconnecting_UnlessTurnedOff()
        {
            using var host = new Host();
            host.Send("login ana 10.0.0.1 admin\nlogout ana");
            // A logout entry shows "disconnecting" in place of an address.
            Assert.Contains("Logout    disconnecting", host.Read("Logs", "IPLogger", "0-Global.log"));

            // ana logs in without "admin" here but stays admin because the host keeps the flag.
            // After /iplog-logouts false, the second logout is neither reported nor logged, so
            // "Logout" occurs exactly once in the file.
            var output = host.Send("login ana 10.0.0.1\nana /iplog-logouts false\nlogout ana");
            Assert.DoesNotContain("has logged out", output);
            Assert.Single(host.Read("Logs", "IPLogger", "0-Global.log").Split("Logout").Skip(1));
        }

        [Theory]
        [InlineData("{ \"NotifySameIPs\": true }", true)]
        [InlineData("{ \"NotifySameIPs\": true, \"AllowedSameIPs\": [ 3 ] }", false)]
        [InlineData("{ \"NotifySameIPs\": true, \"AllowedIPAddresses\": [ \"10.0.0.1\" ] }", false)]
        [InlineData("{ \"NotifySameIPs\": false }", false)]
        public void SameIp_WarnsOnlineAdmins_LeavesOutWhitelisted(string config, bool warned)
        {
            using var host = new Host(Config(config));
            var output = host.Send("login ana 10.0.0.2 admin\nlogin cy 10.0.0.3 admin\nlogout cy\nlogin bob 10.0.0.1\nlogin dan 10.0.0.1");
            Assert.Equal(warned, output.Contains("[chat to ana] Warning: There are users:<link=\"User:3\">bob</link>, <link=\"User:4\">dan</link> who are sharing same IP."));
            Assert.DoesNotContain("[chat to cy]", output);
            Assert.DoesNotContain("[chat to bob]", output);
        }

        [Fact]
        public void Toggles_AreSetAndSaved()
        {
            using var host = new Host();
            // Each toggle command is sent a bool, and each value is then read back from the saved
            // JSON by property name.
            var output = host.Send("login ana 10.0.0.1 admin\nana /iplog-enable false\nana /iplog-logouts false\nana /iplog-console false\nana /iplog-serverlog false\n" +
                "ana /iplog-csv true\nana /iplog-sameip true\nana /iplog-peruser false\nana /iplog-global false");
            using var saved = JsonDocument.Parse(host.Read(configFile));
            var expected = new Dictionary<string, bool>
            {
                ["IPLoggerEnabled"] = false, ["LogLogouts"] = false, ["ReportInConsole"] = false, ["ReportInGameLog"] = false,
                ["MakeCSVFile"] = true, ["NotifySameIPs"] = true, ["PerUserLogFiles"] = false, ["GlobalLogFiles"] = false,
            };
            foreach (var (property, value) in expected)
                Assert.Equal(value, saved.RootElement.GetProperty(property).GetBoolean());
            // Matches the "{0} has been {1}." form of Chat.SendPlayerConfModuleStatus.
            Assert.Contains("[chat to ana] IP Logger has been disabled.", output);
            // Matches the "{0}: {1}." form of Chat.SendPlayerConfProperty, with the property label
            // followed by enabled or disabled.
            Assert.Contains("[chat to ana] create global log file: disabled.", output);
        }

        [Fact]
        public void SameIpUserWhitelist_AddsRemovesLists_RefusesRepeats()
        {
            using var host = new Host();
            // bob is the second user and so has id 2. The whitelist stores that id, not the name.
            host.Send("login ana 10.0.0.1 admin\nlogin bob 10.0.0.2");
            // Adding bob twice refuses the second attempt, and the list shows bob as his chat
            // link.
            var added = host.Send("ana /iplog-AllowSameIpUser bob\nana /iplog-AllowSameIpUser bob\nana /iplog-SameIPUserWhitelist");
            Assert.Contains("[chat to ana] Added player bob, to the Same IP Whitelist.", added);
            Assert.Contains("[chat to ana] Error in /iplog-AllowSameIpUser: This player is already present", added);
            Assert.Contains("[chat to ana] Users on the same IP whitelist: <link=\"User:2\">bob</link>", added);
            Assert.Equal(2, JsonDocument.Parse(host.Read(configFile)).RootElement.GetProperty("AllowedSameIPs")[0].GetInt32());

            // The second removal is refused, and listing an empty whitelist is reported as an
            // error.
            var removed = host.Send("ana /iplog-RemoveSameIpUser bob\nana /iplog-RemoveSameIpUser bob\nana /iplog-SameIPUserWhitelist");
            Assert.Contains("[chat to ana] Removed player bob, from the Same IP Whitelist.", removed);
            Assert.Contains("[chat to ana] Error in /iplog-RemoveSameIpUser: This player is not present", removed);
            Assert.Contains("[chat to ana] Error in /iplog-SameIPUserWhitelist: Same IP users whitelist is empty.", removed);
        }

        [Fact]
        public void SameAddressWhitelist_AddsRemovesLists_RefusesWrongFormat()
        {
            using var host = new Host();
            var added = host.Send("login ana 10.0.0.1 admin\nana /iplog-AllowSameAddress 10.0.0.5\nana /iplog-AllowSameAddress 10.0.5\nana /iplog-SameAddressList");
            Assert.Contains("[chat to ana] Added IP Address 10.0.0.5, to the Same IP Whitelist.", added);
            Assert.Contains("[chat to ana] Error in /iplog-AllowSameAddress: Given IP Address: <color=yellow>10.0.5</color> is not in the correct format!", added);
            Assert.Contains("[chat to ana] IP Addresses whitelist: <color=yellow>10.0.0.5</color>", added);

            var removed = host.Send("ana /iplog-RemoveSameAddress 10.0.0.5\nana /iplog-RemoveSameAddress 10.0.0.5");
            Assert.Contains("[chat to ana] Removed IP Address 10.0.0.5", removed);
            Assert.Contains("[chat to ana] Error in /iplog-RemoveSameAddress: This IP Address is NOT present", removed);
            // After the removal, an empty array is saved.
            Assert.Contains("\"AllowedIPAddresses\": []", host.Read(configFile));
        }

        [Fact]
        public void Reload_TakesTheEditedFile_KeepsSettingsWhenMalformed_StartsOnDefaults()
        {
            using var host = new Host();
            host.Send("login ana 10.0.0.1 admin");
            // The saved file is edited on disk, swapping the empty address list for one address;
            // reload must pick this up.
            File.WriteAllText(host.PathOf(configFile), host.Read(configFile).Replace("\"AllowedIPAddresses\": []", "\"AllowedIPAddresses\": [ \"10.0.0.7\" ]"));
            var reloaded = host.Send("ana /iplog-reload\nana /iplog-SameAddressList");
            Assert.Contains("[chat to ana] Configuration has been reloaded.", reloaded);
            Assert.Contains("<color=yellow>10.0.0.7</color>", reloaded);

            File.WriteAllText(host.PathOf(configFile), "{ \"AllowedIPAddresses\": [ ");
            var aborted = host.Send("ana /iplog-reload\nana /iplog-SameAddressList");
            Assert.Contains("[chat to ana] Error in /iplog-reload: Your configuration file contains errors, reload aborted.", aborted);
            Assert.Contains("<color=yellow>10.0.0.7</color>", aborted);

            // A malformed file at start leaves the logger running on its defaults.
            using var broken = new Host(Config("{ \"AllowedIPAddresses\": [ "));
            // A malformed file at start prints an error, yet logins are still reported to the
            // console using the defaults.
            Assert.Contains("Error: Unable to load data from IPLogger.json.", broken.Startup);
            Assert.Contains("ana has logged in with IP 10.0.0.1", broken.Send("login ana 10.0.0.1"));
        }
    }
}
