// Stand-in for the WPF helper library (assembly WPFLibrary): base of the simple 3D primitives, a
// ModelVisual3D that paints its geometry with Material and BackMaterial.
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFLibrary.Primitives3D
{
    /// <summary>
    /// Material paints the front faces of the geometry and BackMaterial the back faces. While
    /// CompoundVisual3D.MaterialShared is true (the default) both are bound two-way to the nearest
    /// CompoundVisual3D above, so the primitive and that compound share one material. Between
    /// BeginInit and EndInit material changes reach the geometry only at EndInit.
    /// </summary>
    public class PrimitiveVisual3D : ModelVisual3D, ISupportInitialize
    {
        public static readonly DependencyProperty MaterialProperty =
            DependencyProperty.Register("Material", typeof(Material), typeof(PrimitiveVisual3D), new PropertyMetadata(null, OnMaterialChanged));

        public static readonly DependencyProperty BackMaterialProperty =
            DependencyProperty.Register("BackMaterial", typeof(Material), typeof(PrimitiveVisual3D), new PropertyMetadata(null, OnMaterialChanged));

        private readonly GeometryModel3D _model = new GeometryModel3D();
        private CompoundVisual3D _materialSource;
        private bool _initialising;

        public Material Material
        {
            get { return (Material)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }
        }

        public Material BackMaterial
        {
            get { return (Material)GetValue(BackMaterialProperty); }
            set { SetValue(BackMaterialProperty, value); }
        }

        /// <summary>
        /// Shows the geometry as this visual's content, painted with the materials.
        /// </summary>
        protected void SetGeometry(Geometry3D geometry)
        {
            _model.Geometry = geometry;
            Content = _model;
        }

        private static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PrimitiveVisual3D primitive = d as PrimitiveVisual3D;
            if (primitive != null)
                primitive.UpdateModel();
        }

        private void UpdateModel()
        {
            if (_initialising)
                return;
            _model.Material = Material;
            _model.BackMaterial = BackMaterial;
        }

        public void BeginInit()
        {
            _initialising = true;
        }

        public void EndInit()
        {
            _initialising = false;
            UpdateModel();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            Viewport3DHelper.NofityParentChanged(this, VisualTreeHelper.GetParent(this) != null);
        }

        /// <summary>
        /// Binds the materials to the nearest CompoundVisual3D above this visual, looking no higher
        /// than top (no limit when top is null), or unbinds them when there is none or sharing is
        /// off.
        /// </summary>
        internal void ShareMaterial(Visual3D top)
        {
            CompoundVisual3D source = CompoundVisual3D.GetMaterialShared(this) ? FindCompoundAbove(top) : null;
            if (source == _materialSource)
                return;
            if (_materialSource != null)
            {
                BindingOperations.ClearBinding(this, MaterialProperty);
                BindingOperations.ClearBinding(this, BackMaterialProperty);
            }
            _materialSource = source;
            if (source != null)
            {
                this.SetBinding(MaterialProperty, source, MaterialProperty, BindingMode.TwoWay, null);
                this.SetBinding(BackMaterialProperty, source, BackMaterialProperty, BindingMode.TwoWay, null);
            }
        }

        private CompoundVisual3D FindCompoundAbove(Visual3D top)
        {
            Visual3D visual = this;
            while (visual != top && (visual = VisualTreeHelper.GetParent(visual) as Visual3D) != null)
            {
                CompoundVisual3D compound = visual as CompoundVisual3D;
                if (compound != null)
                    return compound;
            }
            return null;
        }
    }
}
