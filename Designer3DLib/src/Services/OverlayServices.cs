/*
 * Attached properties and helpers that link objects to their designer overlay. GetOverlayInherited
 * climbs from an object until it finds an overlay. It moves through visual parents, or through the
 * object an attached service belongs to. GetDesigner uses that climb to reach the Designer3D. The
 * Overlay property also serves as the host of 2D and 3D gizmos.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media;

namespace Designer3DLib.Services
{
	public	static class	OverlayServices
	{
		#region | IsLayoutStratergyEnabled property |

		/// <summary>
		/// Defaults to true, so layout strategies apply unless turned off per object.
		/// </summary>
		public	static readonly DependencyProperty IsLayoutStratergyEnabledProperty =
			DependencyProperty.RegisterAttached("IsLayoutStratergyEnabled", typeof(bool), typeof(OverlayServices), new UIPropertyMetadata(true));

		public	static bool GetIsLayoutStratergyEnabled(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsLayoutStratergyEnabledProperty);
		}

		public	static void SetIsLayoutStratergyEnabled(DependencyObject obj, bool value)
		{
			obj.SetValue(IsLayoutStratergyEnabledProperty, value);
		}

		#endregion
		#region | Overlay property |

		public	static readonly DependencyProperty OverlayProperty =
			DependencyProperty.RegisterAttached("Overlay", typeof(IDesignerOverlay), typeof(OverlayServices));

		public	static IDesignerOverlay	GetOverlay(DependencyObject obj)
		{
			return obj != null ? (IDesignerOverlay)obj.GetValue(OverlayProperty) : null;
		}

		/// <summary>
		/// Each step checks the attached Overlay value, then whether the object is itself an
		/// overlay. It then moves to the visual parent or the owning object of an attached service.
		/// It returns null when the chain ends.
		/// </summary>
		public	static IDesignerOverlay	GetOverlayInherited(DependencyObject obj)
		{
			while (obj != null)
			{
				IDesignerOverlay	overlay	=	OverlayServices.GetOverlay(obj);
				if (overlay != null)
					return overlay;
				overlay	=	obj as IDesignerOverlay;
				if (overlay != null)
					return overlay;
				if (obj is Visual || obj is Visual3D)
					obj	=	VisualTreeHelper.GetParent(obj);
				else
					obj	=	AttachedServicesLib.AttachedServices.GetAttachedObject(obj) as System.Windows.DependencyObject;
			}
			return null;
		}

		/// <summary>
		/// The stored overlay is cast to IOverlayHost, so this throws if the overlay does not
		/// implement it. A null gizmo gives null.
		/// </summary>
		public	static IOverlayHost GetHost(IGizmo obj)
		{
			return obj != null ? (IOverlayHost)((DependencyObject)obj).GetValue(OverlayProperty) : null;
		}

		public	static IOverlay3DHost GetHost(this IGizmo3D obj)
		{
			return obj != null ? (IOverlay3DHost)((DependencyObject)obj).GetValue(OverlayProperty) : null;
		}

		/// <summary>
		/// Does nothing for a null object.
		/// </summary>
		public	static void SetHost(DependencyObject obj, IDesignerOverlay value)
		{
			if (obj != null)
				obj.SetValue(OverlayProperty, value);
		}
		#endregion

		public	static Designer3D GetDesigner(this DependencyObject obj)
		{
			IDesignerOverlay	overlay	=	OverlayServices.GetOverlayInherited(obj);
			// Null when no overlay is found up the chain.
			return overlay != null ? overlay.Designer : null;
		}
	}
}
