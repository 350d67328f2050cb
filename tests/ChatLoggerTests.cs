/*
 * Tests the chat logger end to end through Host. Each test starts the example host in a fresh
 * folder, optionally seeds Configs/ChatLogger.json first, feeds input lines and checks files and
 * output. Covered are a default settings file written when none exists, an existing one left
 * untouched, chat appended to a dated log only while enabled, and the admin toggle saving its
 * flag.
 */
using System.Text.RegularExpressions;

namespace Eco.Welbeto.Loggers.Tests
{
    public class ChatLoggerTests
    {
        private const string configFile = "Configs/ChatLogger.json";

        [Fact]
        public void Start_WritesMissingConfigWithDefaults_ReadsExistingOne()
        {
            using (var host = new Host())
            {
                Assert.Contains("\"ChatLogEnabled\": true", host.Read(configFile));
                Assert.Contains("Chat Logger is active", host.Startup);
            }

            const string existing = "{ \"Info\": \"edited by the admin\", \"ChatLogEnabled\": false }";
            using (var host = new Host(folder => Host.Write(folder, configFile, existing)))
            {
                Assert.Equal(existing, host.Read(configFile));
                // With ChatLogEnabled false the startup line is missing, and the seeded file is
                // kept byte for byte, including its extra Info field.
                Assert.DoesNotContain("Chat Logger is active", host.Startup);
            }
        }

        [Fact]
        public void Chat_IsAppendedToTodaysLogWhileEnabled_NotWhileDisabled()
        {
            // Today's log is named by the current date in day-month-year form.
            var logFile = Path.Combine("Logs", "ChatLog", DateTime.Now.ToString("dd-MM-yyyy") + ".log");
            using (var host = new Host())
            {
                host.Send("login ana 10.0.0.1\nsay ana hello  world\nsay ana again");
                var lines = host.Read(logFile).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, lines.Length);
                // Two say lines give exactly two log lines. The double space is already collapsed
                // by the host's split, so the text reads "hello world" after a date-and-time stamp
                // and the bracketed name.
                Assert.Matches(new Regex(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d \[ana\]: hello world$"), lines[0]);
            }

            using (var host = new Host(folder => Host.Write(folder, configFile, "{ \"ChatLogEnabled\": false }")))
            {
                host.Send("login ana 10.0.0.1\nsay ana hello");
                Assert.False(File.Exists(host.PathOf(logFile)));
            }
        }

        [Fact]
        public void ChatLogEnable_SetsTheFlag_SavesIt_TellsTheAdmin()
        {
            using var host = new Host();
            var output = host.Send("login ana 10.0.0.1 admin\nana /chatlog-enable false");
            Assert.Contains("\"ChatLogEnabled\": false", host.Read(configFile));
            Assert.Contains("[chat to ana] Chat Logger has been disabled.", output);
            host.Send("say ana not logged");
            // The ChatLog folder never appears, because this host logged no chat before the flag
            // was turned off.
            Assert.False(Directory.Exists(host.PathOf("Logs", "ChatLog")));
        }
    }
}
