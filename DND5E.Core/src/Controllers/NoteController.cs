/*
 * Exposes one lazily created NoteController through GetInstance; the class declares no other
 * members.
 */
using DND5E.Core.Helpers;

namespace DND5E.Core.Controllers
{
    class NoteController
    {
        private static NoteController _instance;

        public static NoteController GetInstance()
        {
            return _instance ?? (_instance = new NoteController());
        }
    }
}
