/*
 * Declares the routed commands that begin and end a drag on an overlay.
 */
using System.Windows.Input;
using System.Windows;

namespace Designer3DLib.Services
{
	public static class OverlayCommands
	{
		public static readonly RoutedCommand BeginDrag = new RoutedCommand("BeginDrag", typeof(OverlayCommands));
		public static readonly RoutedCommand EndDrag = new RoutedCommand("EndDrag", typeof(OverlayCommands));
	}
}
