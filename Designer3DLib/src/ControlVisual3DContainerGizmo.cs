/*
 * Holds a 3D visual of type T, normally taken from the template part PART_Visual3D. When attached
 * to an overlay host, it copies the attaching gizmo's selected item onto that visual and registers
 * the visual on the designer's "Manipulators3D" overlay. When detached, it undoes both steps.
 * AttachGizmo applies the template first, so Visual is filled before it is used.
 */
namespace Designer3DLib
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using System.Windows.Media;
    using Designer3DLib.Services;
    using Designer3DLib.CustomServices;
    using WPFLibrary;

    public class ControlVisual3DContainerGizmo<T> : Control, IGizmo, IOverlayHostGizmoAttachment where T : Visual3D
    {
        private T _visual = null;

        public ControlVisual3DContainerGizmo()
        {
        }

        public ControlVisual3DContainerGizmo(T visual)
        {
            Visual = visual;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UIVisual3DContainer container = GetTemplateChild("PART_Visual3D") as UIVisual3DContainer;
            // The part's Visual is cast to T, so a container holding another Visual3D type throws.
            // A missing part leaves Visual as it was, for example the value given to the
            // constructor.
            if (container != null) Visual = (T)container.Visual;
        }

        #region IGizmoAttachment Members

        public void AttachGizmo(IOverlayHost host, IGizmo gizmo)
        {
            ApplyTemplate();

            // The 3D overlay is found through the designer of the gizmo argument, not of this
            // control.
            IOverlayHost manipulatorOverlay3D = (IOverlayHost)OverlayServices.GetDesigner((DependencyObject)gizmo).GetOverlay("Manipulators3D");

            // A non-null host means attach and null means detach, which is how
            // CanvasOverlay2DHost.RemoveGizmoAt calls it.
            if (host != null)
            {
                object source = SelectionServices.GetSelectedItem(gizmo);
                if (source != null)
                {
                    SelectionServices.SetSelectedItem(Visual, source);
                    // Both Visual and the selected item are cast, so Visual must be an IGizmo and
                    // the selection a Visual3D.
                    manipulatorOverlay3D.AddGizmo((IGizmo)Visual, new Overlay3DOn3DStrategy((Visual3D)source, true));
                }
            }
            else
            {
                manipulatorOverlay3D.RemoveGizmo((IGizmo)Visual);
                SelectionServices.SetSelectedItem(Visual, null);
            }

        }

        #endregion

        public T Visual
        {
            get { return _visual; }
            set { _visual = value; }
        }



    }
}
