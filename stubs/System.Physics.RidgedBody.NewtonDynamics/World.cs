// Stand-in for the dynamics engine: the world that holds the bodies of a scene. It does not step a
// simulation; IsPaused is only the state that Start/Stop Simulation flips.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace System.Physics.RidgedBody.NewtonDynamics
{
    public class World : IDisposable
    {
        /// <summary>
        /// Attached to a visual, from code or as &lt;World.Body&gt; in markup. A body learns its
        /// visual as soon as it is attached, so it can be asked for it before InitialiseBodies.
        /// </summary>
        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.RegisterAttached("Body", typeof(Body), typeof(World), new PropertyMetadata(null, OnBodyChanged));

        public static Body GetBody(Visual3D visual)
        {
            return (Body)visual.GetValue(BodyProperty);
        }

        public static void SetBody(Visual3D visual, Body body)
        {
            visual.SetValue(BodyProperty, body);
        }

        /// <summary>
        /// Takes the visual's body out of its world and off the visual.
        /// </summary>
        public static void DisposeBody(Visual3D visual)
        {
            Body body = GetBody(visual);
            if (body != null && body.World != null)
            {
                body.World._bodies.Remove(body);
                body.World = null;
            }
            visual.ClearValue(BodyProperty);
        }

        static void OnBodyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Visual3DBodyBase oldBody = e.OldValue as Visual3DBodyBase;
            if (oldBody != null)
                oldBody.Visual = null;

            Visual3DBodyBase newBody = e.NewValue as Visual3DBodyBase;
            if (newBody != null)
                newBody.Visual = (Visual3D)d;
        }

        readonly List<Body> _bodies = new List<Body>();

        public Viewport3D Content { get; set; }

        /// <summary>
        /// A new world starts paused.
        /// </summary>
        public bool IsPaused { get; set; } = true;

        /// <summary>
        /// Ties every body found on the visuals under Content, at any depth, to this world. Calling
        /// it again picks up bodies attached since.
        /// </summary>
        public void InitialiseBodies()
        {
            foreach (Visual3D visual in Content.Children)
                InitialiseBodies(visual);
        }

        void InitialiseBodies(Visual3D visual)
        {
            Body body = GetBody(visual);
            if (body != null && body.World != this)
            {
                body.World = this;
                _bodies.Add(body);
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
                InitialiseBodies((Visual3D)VisualTreeHelper.GetChild(visual, i));
        }

        /// <summary>
        /// Unties all bodies; they stay attached to their visuals.
        /// </summary>
        public void Dispose()
        {
            foreach (Body body in _bodies)
                body.World = null;
            _bodies.Clear();
        }
    }
}
