using System;

namespace DND5E.Droid
{
	/// <summary>
	/// Arguments of ScreenChangedEventHandler, raised when the screen shown changes.
	/// </summary>
	public class ScreenChangedEventArgs : EventArgs
	{
	}
}
