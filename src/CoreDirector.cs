using Eco.Core;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Welbeto.Interfaces;

namespace Eco.Welbeto
{
    /// <summary>
    /// The core's own plugin: it hands the server's start to the modules that ask for it.
    /// </summary>
    public class CoreDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin
    {
        public string GetStatus() => "Loaded.";
        public string GetCategory() => "Admin Tools";
        public override string ToString() => "WelbetoToolbox Core";

        public void Initialize(TimedTask timer)
        {
            foreach (var plugin in PluginManager.Plugins.OfType<IWelbetoPreInit>())
                plugin.OnPreInit();

            PluginManager.RunWhenInitialized(() =>
            {
                foreach (var plugin in PluginManager.Plugins.OfType<IWelbetoPostInit>())
                    plugin.OnPostInit();
            });
        }
    }
}
