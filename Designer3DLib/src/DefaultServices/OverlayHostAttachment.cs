/*
 * Attaches a gizmo to an overlay host. It first forwards to any IOverlayHostGizmoAttachment
 * service attached to the gizmo, then records the host on the gizmo.
 */
using Designer3DLib.Services;

namespace Designer3DLib.DefaultServices
{
    public class OverlayHostAttachment : IOverlayHostGizmoAttachment
    {
         public void AttachGizmo(IOverlayHost host, IGizmo gizmo)
        {
             var dependencyGizmo = gizmo as System.Windows.DependencyObject;

             if (gizmo == null)
                 return;

             var attachment = AttachedServicesLib.AttachedServices.GetService<IOverlayHostGizmoAttachment>(gizmo);

             if (attachment != null)
                 attachment.AttachGizmo(host, gizmo);

             OverlayServices.SetHost(dependencyGizmo, host);
        }
    }
}
