/*
 * Keeps the combatant currently chosen as the player in one instance, which is created on the
 * first GetInstance call.
 */
using DND5E.Core.Models;

namespace DND5E.Core.Controllers
{
    public class PlayerController
    {
        private static PlayerController _instance;

        public Combatant CurrentPlayer { get; set; }

        public static PlayerController GetInstance()
        {
            return _instance ?? (_instance = new PlayerController());
        }
    }
}
