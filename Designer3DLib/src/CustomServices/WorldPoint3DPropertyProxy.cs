/*
 * Exposes a Point3D property in world space while the value is stored in the local space of
 * Visual. The stored value belongs to an IPropertyProxy<Point3D> registered as a service on this
 * proxy. SetValue maps world to local before writing, and GetValue maps local to world after
 * reading.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using System.Windows;
using WPFLibrary;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
    public class WorldPoint3DPropertyProxy : PropertyProxy<Point3D>, IWorldSpacePropertyProxy<Point3D>
    {
        public static readonly DependencyProperty VisualProperty = DependencyProperty.Register("Visual", typeof(Visual3D), typeof(WorldPoint3DPropertyProxy), null);

        public Visual3D Visual
        {
            get { return (Visual3D)GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }

        public WorldPoint3DPropertyProxy()
        {
        }

        /// <summary>
        /// The services should include the local IPropertyProxy&lt;Point3D&gt;, since both SetValue
        /// and GetValue look it up on this instance.
        /// </summary>
        public WorldPoint3DPropertyProxy(Visual3D visual, params object[] services)
        {
            AttachedServices.AddServices(this, services);
            Visual = visual;
        }

        public void SetValue(Viewport3D sourceViewport, Point3D worldValue)
        {
            // The world point is carried into Visual's local space before it is stored, so the
            // stored value stays relative to the visual.
            Matrix3D matrix = MatrixHelper.GetWorldToVisualTransform(Visual);
            IPropertyProxy<Point3D> localProxy = AttachedServices.GetService<IPropertyProxy<Point3D>>(true, this);
            localProxy.Value = matrix.Transform(worldValue);
        }

        public Point3D GetValue(Viewport3D viewport)
        {
            IPropertyProxy<Point3D> localProxy = AttachedServices.GetService<IPropertyProxy<Point3D>>(true, this);
            // Applies the inverse mapping to the one used in SetValue, turning the stored local
            // point back into world space.
            return MatrixHelper.GetVisualToWorldTransform(Visual).Transform(localProxy.Value);
        }
    }
}
