/*
 * Exposes a Transform3D property in world space while the value is stored relative to Visual. The
 * stored transform belongs to an IPropertyProxy<Transform3D> registered as a service on this
 * proxy. SetValue composes the world transform with the world-to-visual matrix, and GetValue
 * composes the stored transform with the visual-to-world matrix.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using System.Windows;
using WPFLibrary;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
    public class WorldTransform3DPropertyProxy : PropertyProxy<Transform3D>, IWorldSpacePropertyProxy<Transform3D>
    {
        public static readonly DependencyProperty VisualProperty = DependencyProperty.Register("Visual", typeof(Visual3D), typeof(WorldTransform3DPropertyProxy), null);

        public Visual3D Visual
        {
            get { return (Visual3D)GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }

        public WorldTransform3DPropertyProxy()
        {
        }

        public WorldTransform3DPropertyProxy(Visual3D visual, params object[] services)
        {
            AttachedServices.AddServices(this, services);
            Visual = visual;
        }

        public void SetValue(Viewport3D sourceViewport, Transform3D worldValue)
        {
            // WPF matrices use row vectors, so the world transform is applied first and the result
            // is then mapped into Visual's space.
            Matrix3D matrix = worldValue.Value * MatrixHelper.GetWorldToVisualTransform(Visual);
            IPropertyProxy<Transform3D> localProxy = AttachedServices.GetService<IPropertyProxy<Transform3D>>(true, this);
            // A null stored transform counts as identity.
            Matrix3D old = (localProxy.Value ?? Transform3D.Identity).Value;
            // The stored value is replaced only when the matrix differs, so an unchanged matrix
            // leaves the existing transform object in place.
            if (matrix != old)
                localProxy.Value = new MatrixTransform3D(matrix);
        }

        public Transform3D GetValue(Viewport3D viewport)
        {
            IPropertyProxy<Transform3D> localProxy = AttachedServices.GetService<IPropertyProxy<Transform3D>>(true, this);
            // A null local value counts as identity here too. Each call returns a new
            // MatrixTransform3D.
            Matrix3D matrix = (localProxy.Value ?? Transform3D.Identity).Value * MatrixHelper.GetVisualToWorldTransform(Visual);
            return new MatrixTransform3D(matrix);
        }
    }
}
