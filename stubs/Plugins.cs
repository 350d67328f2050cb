// Stand-in for the game server's plugin system: the plugin interfaces it loads mods by, and the
// list of loaded plugins with the calls that run once all of them are initialized. The example
// host (example/Program.cs) does the server's part: it fills Plugins and calls FireInitialized.
using Eco.Core.Plugins.Interfaces;

namespace Eco.Core.Plugins.Interfaces
{
    public interface IServerPlugin { }

    public interface IModKitPlugin
    {
        string GetStatus();
        string GetCategory();
    }

    public interface IInitializablePlugin
    {
        void Initialize(Eco.Core.Utils.TimedTask timer);
    }
}

namespace Eco.Core.Utils
{
    /// <summary>What the server hands a plugin while initializing it.</summary>
    public class TimedTask { }

    public class LazyResult
    {
        public static readonly LazyResult FailedNoMessage = new();
    }
}

namespace Eco.Core
{
    public static class PluginManager
    {
        private static readonly List<Action> whenInitialized = new();
        private static bool initialized;

        /// <summary>Every plugin the server has created, in load order.</summary>
        public static List<IServerPlugin> Plugins { get; } = new();

        /// <summary>Runs the action once all plugins are initialized, or now if they already are.</summary>
        public static void RunWhenInitialized(Action action)
        {
            if (initialized) action();
            else whenInitialized.Add(action);
        }

        /// <summary>Called by the server after Initialize has run on every plugin.</summary>
        public static void FireInitialized()
        {
            initialized = true;
            whenInitialized.ForEach(action => action());
            whenInitialized.Clear();
        }
    }
}
