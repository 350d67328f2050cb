/*
 * Admin chat commands for Chat Logger. ChatLog is an empty parent command, and its chatlog-enable
 * subcommand sets the enabled flag, saves the config file and reports the new status to the admin
 * who typed it.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.Loggers
{
    [ChatCommandHandler]
    public class ChatLogCommands
    {
        [ChatCommand("ChatLog", "WelbetoToolbox: Chat Logger related commands.")]
        public static void ChatLog() { }

        [ChatSubCommand("ChatLog", "Enables or disables Chat Logger.", "chatlog-enable", ChatAuthorizationLevel.Admin)]
        public static void ChatLogEnable(User user, bool enable)
        {
            // The shared lock makes concurrent toggles set and save the flag one after another, so
            // the saved file matches the last value set.
            lock (ChatLogDirector.configSaveLock)
            {
                // Relies on Config having been loaded by ChatLogDirector's constructor.
                ChatLogDirector.Config.ChatLogEnabled = enable;
                ChatLogRelays.SaveConfig();
                Chat.SendPlayerConfModuleStatus(user, ChatLogConfig.moduleName, enable);
            }
        }

    }
}
