/*
 * Static helpers used by the director and the chat command: loading, saving and first-time
 * creation of the JSON config, registering the listener and the start-up welcome. Loading, saving
 * and registering catch their errors and log them to the console instead of throwing.
 */
using Eco.EM.Framework.FileManager;
using Eco.Gameplay.GameActions;
using Eco.Welbeto.Helpers;
using System;
using System.IO;
using static Eco.Welbeto.Errors;

namespace Eco.Welbeto.Loggers
{
    internal class ChatLogRelays
    {
        internal static void OnPostInit()
        {
            // The welcome is shown only while logging is enabled, and it names the chat log
            // folder.
            if (ChatLogDirector.Config!.ChatLogEnabled)
                Display.ModuleWelcome(ChatLogConfig.moduleName, ChatLogConfig.chatLogDestFolder);
        }

        internal static void RegisterListener()
        {
            try { ActionUtil.AddListener(new ChatLogListener()); }
            catch (Exception e) { Errors.ErrorConsoleUnableChatListener(e); }
        }

        internal static ChatLogConfig? LoadConfig()
        {
            // On any exception the caller gets null, so Config ends up unset.
            try { return FileManager<ChatLogConfig>.ReadTypeHandledFromFile(Defaults.configsPath, ChatLogConfig.configFileName); }
            catch (Exception e)
            {
                ErrorConsoleLoadingData(ChatLogConfig.configFullName, e);
                return null;
            }
        }

        internal static void SaveConfig()
        {
            // Writes the current ChatLogDirector.Config, so callers must update that object before
            // calling this.
            try { FileManager<ChatLogConfig>.WriteTypeHandledToFile(ChatLogDirector.Config, Defaults.configsPath, ChatLogConfig.configFileName); }
            catch (Exception e) { ErrorConsoleSavingData(ChatLogConfig.configFullName, e); }
        }

        internal static void GenerateConfig()
        {
            // Writes only when the file is absent, so an existing config on disk is left unchanged
            // at start-up.
            if (!File.Exists(ChatLogConfig.configFullNamePath))
                SaveConfig();
        }
    }
}
