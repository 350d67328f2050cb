// Stand-in for the game server's chat commands: the attributes that mark a mod's commands, which
// the server reads to dispatch what admins type. The example host (example/Program.cs) dispatches.
namespace Eco.Gameplay.Systems.Messaging.Chat.Commands
{
    public enum ChatAuthorizationLevel
    {
        User,
        Admin,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ChatCommandHandlerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ChatCommandAttribute : Attribute
    {
        public ChatCommandAttribute(string name, string description, ChatAuthorizationLevel level = ChatAuthorizationLevel.User)
        {
            Name = name;
            Description = description;
            Level = level;
        }

        public string Name { get; }
        public string Description { get; }
        public ChatAuthorizationLevel Level { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ChatSubCommandAttribute : Attribute
    {
        public ChatSubCommandAttribute(string parent, string description, string shortcut, ChatAuthorizationLevel level = ChatAuthorizationLevel.User)
        {
            Parent = parent;
            Description = description;
            Shortcut = shortcut;
            Level = level;
        }

        public string Parent { get; }
        public string Description { get; }
        public string Shortcut { get; }
        public ChatAuthorizationLevel Level { get; }
    }
}
