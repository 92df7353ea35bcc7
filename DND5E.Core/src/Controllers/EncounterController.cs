/*
 * Provides a single lazily created EncounterController through GetInstance; the class declares no
 * other members.
 */
using System.Dynamic;

namespace DND5E.Core.Controllers
{
    class EncounterController
    {
        private static EncounterController _instance;

        public static EncounterController GetInstance()
        {
            return _instance ?? (_instance = new EncounterController());
        }


    }
}
