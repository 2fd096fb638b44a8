/*
 * Swaps a gizmo for a string gizmo and back again. SplitOut turns off the gizmo's layout strategy
 * and adds the IStringGizmo service of this behaviour to the host. It links that string gizmo to
 * the gizmo through an attached property. While the two are linked, Update forwards rectangles to
 * the string gizmo. Restore removes the string gizmo, clears the link and turns the layout
 * strategy back on, and a mouse-down on the string gizmo also calls Restore.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using System.Windows;
using WPFLibrary;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
    public class StringSplitoutBehaviour : DependencyObject, ISplitoutBehaviour
    {
        /// <summary>
        /// Holds the string gizmo currently standing in for a gizmo. SplitOut sets it and Restore
        /// clears it, so null means the gizmo is not split out.
        /// </summary>
        public static readonly DependencyProperty StringGizmoProperty = DependencyProperty.RegisterAttached("StringGizmo", typeof(IStringGizmo), typeof(StringSplitoutBehaviour), null);
        public static IStringGizmo GetStringGizmo(DependencyObject obj)
        {
            return (IStringGizmo)obj.GetValue(StringGizmoProperty);
        }
        public static void SetStringGizmo(DependencyObject obj, IStringGizmo value)
        {
            obj.SetValue(StringGizmoProperty, value);
        }

        #region IGizmoOverlap Members
        public bool SplitOut(IOverlay2DHost host, IGizmo gizmo)
        {
            // Disable the lane mechanism
            OverlayServices.SetIsLayoutStratergyEnabled((DependencyObject)gizmo, false);

            // setup the string to appear over the interleaved gizmo
            IStringGizmo stringGizmo = AttachedServices.GetService<IStringGizmo>(this);
            // Without an IStringGizmo service, nothing is added and false is returned.
            if (stringGizmo != null)
            {
                // The string gizmo is marked as unable to split out itself, and a mouse-down on it
                // restores the original gizmo.
                CanvasOverlay2DHost.SetCanSplitout((DependencyObject)stringGizmo, false);
                ((UIElement)stringGizmo).MouseDown += (d, e) => Restore(gizmo);
                SetStringGizmo((DependencyObject)gizmo, stringGizmo);

                host.AddGizmo<IStringGizmo>(stringGizmo);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Restores when the centre of desiredRect falls inside gizmoRect. For example, a
        /// desiredRect of (0,0,10,20) has its centre at (5,10).
        /// </summary>
        public bool CanRestore(IGizmo gizmo, Rect desiredRect, Rect gizmoRect)
        {
            Point point = new Point(desiredRect.X + desiredRect.Width / 2.0, desiredRect.Y + desiredRect.Height / 2.0);
            return gizmoRect.Contains(point);
        }

        public void Restore(IGizmo gizmo)
        {
            IStringGizmo stringGizmo = GetStringGizmo((DependencyObject)gizmo);
            if (stringGizmo != null)
            {
                // The host is found from the gizmo's inherited overlay, so the same string gizmo
                // can be removed even when Restore is triggered by the mouse handler.
                IOverlay2DHost host = (IOverlay2DHost)OverlayServices.GetOverlayInherited((DependencyObject)gizmo);
                host.RemoveGizmo(stringGizmo);

                ((DependencyObject)gizmo).ClearValue(StringGizmoProperty);
            }
            // Runs even when no string gizmo was linked, so the layout strategy is always
            // re-enabled.
            OverlayServices.SetIsLayoutStratergyEnabled((DependencyObject)gizmo, true);
        }

        public void Update(IGizmo gizmo, Rect desiredRect, Rect gizmoRect)
        {
            IStringGizmo stringGizmo = GetStringGizmo((DependencyObject)gizmo);
            if (stringGizmo != null)
            {
                stringGizmo.Update(desiredRect, gizmoRect);
            }
        }
        #endregion
    }
}
