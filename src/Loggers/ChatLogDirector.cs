/*
 * Plugin entry point for Chat Logger. The constructor checks the core version, loads the config
 * into the shared Config property and writes a default file if none exists. Initialize then
 * registers the chat listener, and OnPostInit shows the welcome message while the module is
 * enabled.
 */
using Eco.Core;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
using System;

#nullable enable

namespace Eco.Welbeto.Loggers
{
    public class ChatLogDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin, IWelbetoPostInit
    {
        /// <summary>
        /// Shared with the chat command so that changing and saving the config happen one at a
        /// time.
        /// </summary>
        public static readonly object configSaveLock = new();

        public static ChatLogConfig? Config { get; private set; }

        public ChatLogDirector()
        {
            _ = General.CoreCorrectVersion(new Version(1, 7, 10));

            // Config is set before GenerateConfig because SaveConfig writes whatever
            // ChatLogDirector.Config holds; after a load error it stays null.
            Config = ChatLogRelays.LoadConfig();
            ChatLogRelays.GenerateConfig();
        }

        public string GetStatus() => "Loaded.";
        public string GetCategory() => "Admin Tools";
        public override string ToString() => "WelbetoToolbox Chat Logger";

        public void Initialize(TimedTask timer) => ChatLogRelays.RegisterListener();
        public void OnPostInit() => ChatLogRelays.OnPostInit();
    }
}
