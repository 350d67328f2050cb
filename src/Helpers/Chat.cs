using Eco.Gameplay.Players;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Confirmations sent to the user who typed a command.
    /// </summary>
    public static class Chat
    {
        public static void SendPlayerConfModuleStatus(User user, string module, bool enabled)
        => SendPlayerConf(user, Textual.LocalizeFormat("{0} has been {1}.", module, Status(enabled)));

        public static void SendPlayerConfProperty(User user, string property, bool enabled)
        => SendPlayerConf(user, Textual.LocalizeFormat("{0}: {1}.", property, Status(enabled)));

        public static void SendPlayerConf(User user, params string[] parts) => SendPlayerConf(false, user, parts);

        /// <summary>
        /// With warning true the message is marked as a warning, as WarnSameIP's is.
        /// </summary>
        public static void SendPlayerConf(bool warning, User user, params string[] parts)
        => user.Msg((warning ? Textual.LocalizeStr("Warning:") + " " : "") + string.Concat(parts));

        private static string Status(bool enabled) => Textual.LocalizeStr(enabled ? "enabled" : "disabled");
    }
}
