// Stand-in for the game server's users: the known users with their client connection, the login
// and logout events, and the chat links and messages that reach a user. The example host
// (example/Program.cs) adds the users, connects them and fires the events.
using System.Net;
using Eco.Shared.Utils;

namespace Eco.Shared.Utils
{
    /// <summary>A list of handlers that the server calls together when its event happens.</summary>
    public class ActionList<T>
    {
        private readonly List<Action<T>> actions = new();

        public void Add(Action<T> action)
        {
            lock (actions) actions.Add(action);
        }

        public void Invoke(T value)
        {
            Action<T>[] current;
            lock (actions) current = actions.ToArray();
            foreach (var action in current) action(value);
        }
    }
}

namespace Eco.Gameplay.Players
{
    /// <summary>A user's connection to the server.</summary>
    public class Client
    {
        public Client(IPAddress remoteAddress) => RemoteAddress = remoteAddress;

        public IPAddress RemoteAddress { get; }
    }

    public class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string SlgId { get; set; }
        public string SteamId { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsOnline { get; set; }

        /// <summary>The connection of the user's last login; null until the user connects.</summary>
        public Client Client { get; set; }

        /// <summary>Delivers a chat message to this user: prints it as the user would see it.</summary>
        public void Msg(string message) => Console.WriteLine($"[chat to {Name}] {message}");
    }

    public static class UserManager
    {
        public static List<User> Users { get; } = new();

        public static ActionList<User> OnUserLoggedIn { get; } = new();
        public static ActionList<User> OnUserLoggedOut { get; } = new();

        public static List<User> OnlineUsers => Users.Where(u => u.IsOnline).ToList();

        /// <summary>Every admin, online or not.</summary>
        public static IEnumerable<User> Admins => Users.Where(u => u.IsAdmin);

        public static User FindUserByID(int id) => Users.FirstOrDefault(u => u.Id == id);
    }
}

namespace Eco.Gameplay.Systems.TextLinks
{
    using Eco.Gameplay.Players;

    public static class TextLinkExtensions
    {
        public static string UILink(this User user) => $"<link=\"User:{user.Id}\">{user.Name}</link>";
    }
}
