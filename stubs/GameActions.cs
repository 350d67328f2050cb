// Stand-in for the game server's actions: what a player does (here, sending a chat message) is
// handed to every listener that mods add. The example host (example/Program.cs) performs them.
namespace Eco.Gameplay.GameActions
{
    using Eco.Core.Utils;
    using Eco.Gameplay.Aliases;
    using Eco.Gameplay.Players;
    using Eco.Gameplay.Property;

    public abstract class GameAction { }

    public class ChatSent : GameAction
    {
        public User Citizen { get; set; }
        public string Message { get; set; }
    }

    public interface IGameActionAware
    {
        void ActionPerformed(GameAction action);
    }

    public interface ICanOverrideAuth
    {
        LazyResult ShouldOverrideAuth(IAlias alias, IOwned property, GameAction action);
    }

    public static class ActionUtil
    {
        private static readonly List<IGameActionAware> listeners = new();

        public static void AddListener(IGameActionAware listener)
        {
            lock (listeners) listeners.Add(listener);
        }

        /// <summary>Called by the server when an action happens: every listener gets it.</summary>
        public static void PerformAction(GameAction action)
        {
            IGameActionAware[] current;
            lock (listeners) current = listeners.ToArray();
            foreach (var listener in current) listener.ActionPerformed(action);
        }
    }

    /// <summary>Marks a class that laws leave alone.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NoLawsAttribute : Attribute { }
}

namespace Eco.Stats
{
    /// <summary>Marks a class that the statistics leave alone.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NoStatsAttribute : Attribute { }
}

namespace Eco.Gameplay.Aliases
{
    public interface IAlias { }
}

namespace Eco.Gameplay.Property
{
    public interface IOwned { }
}
