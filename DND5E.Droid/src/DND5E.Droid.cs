/*
 * Declares a linker-preserved delegate type for handlers that take a sender and
 * ScreenChangedEventArgs.
 */
using Android.Runtime;

namespace DND5E.Droid
{
    [Preserve]
    public delegate void ScreenChangedEventHandler(object sender, ScreenChangedEventArgs e);
}
