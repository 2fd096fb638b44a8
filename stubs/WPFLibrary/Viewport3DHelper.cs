// Stand-in for the WPF helper library (assembly WPFLibrary): searches, hit tests and clean-up over
// the Visual3D tree of a Viewport3D.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using WPFLibrary.Primitives3D;

namespace WPFLibrary
{
    public static class Viewport3DHelper
    {
        /// <summary>
        /// A model found in a viewport and the visual whose content it is.
        /// </summary>
        public class FindResult<T>
        {
            public FindResult(T item, Visual3D visual)
            {
                Item = item;
                Visual = visual;
            }

            public T Item { get; private set; }

            public Visual3D Visual { get; private set; }
        }

        /// <summary>
        /// Every ModelVisual3D in the viewport, at any depth, whose Content is a T.
        /// </summary>
        public static IList<FindResult<T>> FindAll<T>(Viewport3D viewport)
            where T : Model3D
        {
            List<FindResult<T>> results = new List<FindResult<T>>();
            foreach (Visual3D visual in viewport.Children)
                AddFound(visual, results);
            return results;
        }

        private static void AddFound<T>(Visual3D visual, List<FindResult<T>> results)
            where T : Model3D
        {
            ModelVisual3D modelVisual = visual as ModelVisual3D;
            T item = modelVisual == null ? null : modelVisual.Content as T;
            if (item != null)
                results.Add(new FindResult<T>(item, visual));
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(visual); i < count; i++)
            {
                Visual3D child = VisualTreeHelper.GetChild(visual, i) as Visual3D;
                if (child != null)
                    AddFound(child, results);
            }
        }

        /// <summary>
        /// Takes the visual out of its parent and, for a ModelVisual3D, disposes its children and
        /// drops its content. Null is ignored.
        /// </summary>
        public static void Dispose(Visual3D visual)
        {
            if (visual == null)
                return;
            Visual3DCollection siblings = GetChildren(VisualTreeHelper.GetParent(visual));
            if (siblings != null)
                siblings.Remove(visual);
            ModelVisual3D modelVisual = visual as ModelVisual3D;
            if (modelVisual != null)
            {
                Dispose(modelVisual.Children, true);
                modelVisual.Content = null;
            }
        }

        /// <summary>
        /// Empties the collection; with recursive each visual taken out is disposed as well.
        /// </summary>
        public static void Dispose(Visual3DCollection visuals, bool recursive)
        {
            Visual3D[] removed = visuals.ToArray();
            visuals.Clear();
            if (recursive)
            {
                foreach (Visual3D visual in removed)
                    Dispose(visual);
            }
        }

        private static Visual3DCollection GetChildren(DependencyObject parent)
        {
            if (parent is ModelVisual3D)
                return ((ModelVisual3D)parent).Children;
            if (parent is ContainerUIElement3D)
                return ((ContainerUIElement3D)parent).Children;
            if (parent is Viewport3DVisual)
                return ((Viewport3DVisual)parent).Children;
            return null;
        }

        /// <summary>
        /// The Viewport3D that the object is in (or is), found through its visual parents; null
        /// when there is none or the object is not a visual.
        /// </summary>
        public static Viewport3D GetViewport(this DependencyObject visual)
        {
            while (visual is Visual || visual is Visual3D)
            {
                Viewport3D viewport = visual as Viewport3D;
                if (viewport != null)
                    return viewport;
                visual = VisualTreeHelper.GetParent(visual);
            }
            return null;
        }

        /// <summary>
        /// Hit tests the visual's viewport at viewportPoint and returns the nearest T on the visual
        /// (with includeChildren, on the visual or anything inside it). Hits on other visuals in
        /// front of it are passed over. Null when nothing of the visual is under the point.
        /// </summary>
        public static T HitTest<T>(Visual3D visual, bool includeChildren, Point viewportPoint)
            where T : HitTestResult
        {
            Viewport3D viewport = visual.GetViewport();
            if (viewport == null)
                return null;
            T result = null;
            VisualTreeHelper.HitTest(viewport, null,
                hit =>
                {
                    T typedHit = hit as T;
                    if (typedHit != null)
                    {
                        Visual3D visualHit = typedHit.VisualHit as Visual3D;
                        if (includeChildren ? IsParent(visualHit, visual) != null : visualHit == visual)
                        {
                            result = typedHit;
                            return HitTestResultBehavior.Stop;
                        }
                    }
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(viewportPoint));
            return result;
        }

        /// <summary>
        /// The first of visual and its Visual3D ancestors, nearest first, that is one of parents;
        /// null when none is.
        /// </summary>
        public static Visual3D IsParent(Visual3D visual, params Visual3D[] parents)
        {
            for (Visual3D current = visual; current != null; current = VisualTreeHelper.GetParent(current) as Visual3D)
            {
                if (Array.IndexOf(parents, current) >= 0)
                    return current;
            }
            return null;
        }

        /// <summary>
        /// Tells the primitives in visual's subtree that visual has been added to a parent (true)
        /// or removed from it (false), so each takes up or drops the material of the nearest
        /// CompoundVisual3D above it (see CompoundVisual3D.MaterialShared). After a removal only
        /// the compounds inside the subtree, visual included, are looked at.
        /// </summary>
        public static void NofityParentChanged(Visual3D visual, bool added)
        {
            ShareMaterials(visual, added ? null : visual);
        }

        private static void ShareMaterials(Visual3D visual, Visual3D top)
        {
            PrimitiveVisual3D primitive = visual as PrimitiveVisual3D;
            if (primitive != null)
                primitive.ShareMaterial(top);
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(visual); i < count; i++)
            {
                Visual3D child = VisualTreeHelper.GetChild(visual, i) as Visual3D;
                if (child != null)
                    ShareMaterials(child, top);
            }
        }
    }
}
