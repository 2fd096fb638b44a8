/*
 * An attached SelectedItem property whose change callback tells selection attachment services
 * about deselection and selection. On each change, the old item is detached before the new one is
 * attached. Each is reported both to the owner's ISelectionAttachment service and to one on the
 * item itself, if it is a DependencyObject.
 */
using System.Windows;
using AttachedServicesLib;
using System.Windows.Media.Media3D;
using WPFLibrary;

namespace Designer3DLib.Services
{
	public	static class	SelectionServices
	{
		#region | SelectedItem property |

		public	static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.RegisterAttached("SelectedItem", typeof(object), typeof(SelectionServices), 
										new PropertyMetadata(SelectedItemChanged));

		public	static object GetSelectedItem(DependencyObject obj)
		{
			return obj.GetValue(SelectedItemProperty);
		}

		public	static object GetSelectedItem(IGizmo gizmo)
		{
			return GetSelectedItem((DependencyObject)gizmo);
		}

		/// <summary>
		/// The cast throws if the stored item is not a T.
		/// </summary>
		public	static T GetSelectedItem<T>(DependencyObject item) where T : class
		{
			return (T)item.GetValue(SelectedItemProperty);
		}

		/// <summary>
		/// Null clears the local value instead of storing null, so an inherited or styled value can
		/// show through.
		/// </summary>
		public	static void SetSelectedItem(DependencyObject obj, object value)
		{
			if (value != null)
				obj.SetValue(SelectedItemProperty,	value);
			else
				obj.ClearValue(SelectedItemProperty);
		}

		static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Detach runs before attach, so an attachment sees the old item released before the
			// new one arrives.
			if (e.OldValue != null)
			{
				ISelectionAttachment	selectionAttachment	=	AttachedServices.GetService<ISelectionAttachment>(d);
				if (selectionAttachment != null)
					selectionAttachment.AttachSelection(d, e.OldValue, false);
				//
				//	If the target is a DO, and it supports IAttachable, then try to update that
				//
				DependencyObject	oldSelection	=	e.OldValue as DependencyObject;

				// The item's own service is only looked up for DependencyObject items, and it is
				// still told about the owner d.
				if (oldSelection != null)
				{
					selectionAttachment	=	AttachedServices.GetService<ISelectionAttachment>(e.OldValue);
					if (selectionAttachment != null)
						selectionAttachment.AttachSelection(d, e.OldValue, false);
				}
			}
			if (e.NewValue != null)
			{
				ISelectionAttachment	selectionAttachment	=	AttachedServices.GetService<ISelectionAttachment>(d);
				if (selectionAttachment != null)
					selectionAttachment.AttachSelection(d, e.NewValue, true);
				//
				//	If the target is a DO, and it supports IAttachable, then try to update that
				//
				DependencyObject	newSelection	=	e.NewValue as DependencyObject;

				if (newSelection != null)
				{
					selectionAttachment	=	AttachedServices.GetService<ISelectionAttachment>(e.NewValue);
					if (selectionAttachment != null)
						selectionAttachment.AttachSelection(d, e.NewValue, true);
				}
			}
		}
		#endregion

	}
}
