/*
 * Once registered, receives game actions and writes each sent chat message to the log while the
 * module is enabled. Logging errors go to the console instead of being thrown back to the caller.
 */
using Eco.Core.Utils;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Property;
using Eco.Stats;
using System.ComponentModel;

namespace Eco.Welbeto.Loggers
{
    [NoStats, NoLaws]
    [Category("Hidden")]
    public class ChatLogListener : IGameActionAware, ICanOverrideAuth
    {
        public void ActionPerformed(GameAction action)
        {
            // The flag is read on each action, so a toggle from the chat command takes effect
            // without registering the listener again.
            if (ChatLogDirector.Config!.ChatLogEnabled && action is ChatSent chatSent)
            {
                try { ChatLogger.LogChat(chatSent); }
                catch (System.Exception e) { Errors.ErrorConsoleUnableChatLog(e); }
            }
        }

        /// <summary>
        /// Gives the same failed result, with no message, for every alias, property and action.
        /// </summary>
        public LazyResult ShouldOverrideAuth(IAlias alias, IOwned property, GameAction action) => LazyResult.FailedNoMessage;
    }
}
