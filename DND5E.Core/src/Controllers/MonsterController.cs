/*
 * Keeps the combatant currently chosen as the monster in one instance, which is created on the
 * first GetInstance call.
 */
using DND5E.Core.Models;

namespace DND5E.Core.Controllers
{
    public class MonsterController
    {
        private static MonsterController _instance;

        public Combatant CurrentMonster;

        public static MonsterController GetInstance()
        {
            return _instance ?? (_instance = new MonsterController());
        }
    }
}
