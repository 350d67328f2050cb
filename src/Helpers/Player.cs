/*
 * Extension methods over a user: the address comes from the Client of the user's latest login, an
 * id counts only when not null, empty or whitespace, and online means listed in
 * UserManager.OnlineUsers.
 */
using System.Net;
using Eco.Gameplay.Players;

namespace Eco.Welbeto.Helpers
{
    public static class Player
    {
        public static IPAddress ExtractIpRaw(this User user) => user.Client.RemoteAddress;

        public static string ExtractIp(this User user) => user.ExtractIpRaw().ToString();

        public static bool HasSlgId(this User user) => !string.IsNullOrWhiteSpace(user.SlgId);

        public static bool HasSteamId(this User user) => !string.IsNullOrWhiteSpace(user.SteamId);

        public static bool IsOnline(this User user) => UserManager.OnlineUsers.Contains(user);
    }
}
