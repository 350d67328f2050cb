/*
 * Pairs an IP address with a user id; NameUILink looks that id up in UserManager on every read and
 * renders the user's chat link.
 */
using System.Net;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;

namespace Eco.Welbeto.Entities
{
    public class IpUser
    {
        public IPAddress IPAddress { get; set; }

        public int UserId { get; set; }

        public string NameUILink => UserManager.FindUserByID(UserId).UILink();
    }
}
