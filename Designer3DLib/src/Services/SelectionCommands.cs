/*
 * Declares the routed commands for requesting a selection and announcing one.
 */
using System.Windows.Input;
using System.Windows;

namespace Designer3DLib.Services
{
	public static class SelectionCommands
	{
		public static readonly RoutedCommand SelectItem = new RoutedCommand("SelectItem", typeof(SelectionCommands));
		public static readonly RoutedCommand ItemSelected = new RoutedCommand("ItemSelected", typeof(SelectionCommands));
	}
}
