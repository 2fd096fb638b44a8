/*
 * Designer3D is a WPF element that stacks named overlays over a Viewport3D it is attached to,
 * together with a Canvas and an InfoOverlay that holds an info bar, a property grid and an icon
 * strip. AttachToViewport hands the viewport to every overlay that accepts one, optionally adds
 * lights tied to the camera, and hooks CompositionTarget.Rendering so the element is invalidated
 * each frame; OnRender then updates every overlay host. ShowGizmos clears the two gizmo hosts and
 * walks the viewport's visual tree recursively, adding body, hull, joint, name and locator gizmos
 * according to the flags, so it needs AttachToViewport to have run first. Routed selection and
 * end-of-drag commands update the selection, the info bar and the property grid, and raise
 * SelectionChanged or ItemChanged. Static attached properties carry per-visual names, user data,
 * locator and interactive flags, and the property to report when a drag ends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Physics.RidgedBody.NewtonDynamics;
using WPFLibrary;
using Designer3DLib.Services;
using Designer3DLib.CustomServices;
using Designer3DLib.Gizmos;
using Designer3DLib.Gizmos3D;
using AttachedServicesLib;
using Designer3DLib.Resources;

namespace Designer3DLib
{
    public class Designer3D : FrameworkElement
    {
        #region public consts/statics...

        public const string XmlNodeDataName = "XmlNode";

        /// <summary>
        /// Default camera pose applied by ResetCamera: five units out on +Z, looking back along -Z
        /// toward the origin, with +Y as up.
        /// </summary>
        public static readonly Point3D DefaultPosition = new Point3D(0, 0, 5);
        public static readonly Vector3D DefaultLookDirection = new Vector3D(0, 0, -1);
        public static readonly Vector3D DefaultUpDirection = new Vector3D(0, 1, 0);

        public static readonly DependencyObject NullSceneElement = new DependencyObject();

        #endregion

        #region private vars...

        /// <summary>
        /// Set by AttachToViewport and cleared by DetachFromViewport; null means not attached,
        /// which ResetCamera checks but the public ShowGizmos does not.
        /// </summary>
        private Viewport3D _attachedViewport = null;
        /// <summary>
        /// Plain canvas layer, measured and arranged over the element's full bounds like the other
        /// two visual children.
        /// </summary>
        private readonly Canvas _overlay = null;
        /// <summary>
        /// Non-null only when AttachToViewport created default lighting; this marks the lights as
        /// owned here, and DetachFromViewport disposes only these, leaving lights the viewport
        /// already had.
        /// </summary>
        private ModelVisual3D _attachedDirectionalLight = null;
        private ModelVisual3D _attachedAmbientLight = null;
        /// <summary>
        /// Visual children in z-order: the overlay host at index 0 (bottom), then the canvas, then
        /// the info overlay on top; GetVisualChild indexes this list, so it must match the
        /// AddVisualChild calls.
        /// </summary>
        private readonly List<Visual> _elements = new List<Visual>();
        private readonly InfoOverlay _infoOverlay = null;
        /// <summary>
        /// Last requested visibility of the info bar and property grid, so a storyboard starts only
        /// when the state actually changes; both start false to match the zero opacities set in the
        /// constructor.
        /// </summary>
        private bool _showingInfoBar = false;
        private bool _showingPropertyGrid = false;
        /// <summary>
        /// Every overlay added by AddOverlay lives here; a Grid with no rows or columns puts all
        /// children in one cell, so each overlay covers the full bounds and later ones draw above
        /// earlier ones.
        /// </summary>
        private readonly Grid _overlayHost = null;

        #endregion

        #region public vars/properties...

        /// <summary>
        /// Backing field for SelectedItem.
        /// </summary>
        private object _selectedItem = null;

        #endregion

        #region events...

        /// <summary>
        /// Raised through RaiseItemChanged, for instance when a drag ends on an object whose proxy
        /// names the property to report.
        /// </summary>
        public event DesignerItemChangedEventHandler ItemChanged;
        /// <summary>
        /// Raised only when the selection command brings a parameter different from the current
        /// selection.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion

        #region Designer3DoverlayAccess...

        /// <summary>
        /// Returns the overlay with the given name, returns null if not found.
        /// </summary>
        /// <param name="overlayName">Name of the overlay to return.</param>
        /// <param name="mustExist">True to force an exception if not found, otherwise false.</param>
        /// <returns>The overlay reference.</returns>
        public IDesignerOverlay GetOverlay(string overlayName, bool mustExist)
        {
            // Linear search by Name where the first match wins, so a later overlay with a
            // duplicate name can't be reached. The foreach cast to IDesignerOverlay holds because
            // AddOverlay is the only code that adds to the host.
            foreach (IDesignerOverlay overlay in _overlayHost.Children)
                if (overlay.Name == overlayName)
                    return overlay;

            // With mustExist false a missing name yields null, which callers that cast the result
            // must handle.
            if (mustExist)
                throw new ArgumentOutOfRangeException("overlayName", string.Format(Exceptions.OverlayNotFound, overlayName));

            return null;
        }

        /// <summary>
        /// Returns the overlay with the given name, returns null if not found.
        /// </summary>
        /// <param name="overlayName">Name of the overlay to return.</param>
        /// <returns>The overlay reference.</returns>
        public IDesignerOverlay GetOverlay(string overlayName)
        {
            // Lenient form: returns null instead of throwing.
            return GetOverlay(overlayName, false);
        }

        /// <summary>
        /// Adds the given overlay to the Designer3D.
        /// </summary>
        /// <typeparam name="T">Type of the overlay to add, must derive from UIElement.</typeparam>
        /// <param name="overlayName">The name of the overlay to create.</param>
        /// <param name="overlay">The overlay to add to the Designer3D.</param>
        /// <param name="services">Any additional services to attach to the overlay.</param>
        /// <returns>The overlay, useful for chaning calls.</returns>
        public T AddOverlay<T>(string overlayName, T overlay, params object[] services) where T : class, IDesignerOverlay
        {
            // Null is rejected before the cast, so the message below always refers to a real type.
            if (overlay == null)
                throw new ArgumentNullException("overlay");

            // The generic constraint guarantees IDesignerOverlay but not UIElement, and the Grid
            // holds only UIElements, so this is checked at run time.
            UIElement element = overlay as UIElement;
            if (element == null)
                throw new ArgumentException(string.Format(Exceptions.OverlayMustBeUIElement, overlay.GetType()), "overlay");

            // Name and back reference are set before the overlay joins the host, so name lookups
            // and the overlay's own access to the designer work as soon as it is in the tree.
            overlay.Name = overlayName;
            overlay.Designer = this;

            // Appended last, so it draws above every overlay added before it.
            _overlayHost.Children.Add(element);

            //Add any services specified...
            AttachedServices.AddServices(overlay as DependencyObject, services);

            // Returns the same instance so creation and registration can be chained.
            return overlay;
        }

        #endregion

        #region UpdateGizmoOverlays...

        /// <summary>
        /// Called from OnRender each frame; overlays that don't implement IOverlayHost are skipped.
        /// </summary>
        protected void UpdateGizmoOverlays()
        {
            foreach (IDesignerOverlay overlay in _overlayHost.Children)
            {
                IOverlayHost host = overlay as IOverlayHost;
                if (host != null)
                    host.Update();
            }
        }

        #endregion

        #region GlobalResources...

        /// <summary>
        /// Loaded once by the static constructor and shared by every instance through its merged
        /// dictionaries.
        /// </summary>
        public static ResourceDictionary GlobalResources { get; private set; }

        /// <summary>
        /// Runs before any instance exists; the constructor's style lookups depend on
        /// GlobalResources being loaded here, and the style key override makes theme lookup use
        /// this type.
        /// </summary>
        static Designer3D()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Designer3D), new FrameworkPropertyMetadata(typeof(Designer3D)));

            //Load the default resources...
            AttachedServices.LoadResourceDictionary(new Uri("themes/Designer3D.Services.xaml", UriKind.Relative));
            // The theme file must have a ResourceDictionary root; any other root makes this cast
            // throw during type initialization.
            GlobalResources = (ResourceDictionary) AttachedServices.LoadXamlFile(new Uri("themes/Designer3D.Theme.xaml", UriKind.Relative));
        }

        #endregion

        public Designer3D()
        {
            // Merged first, because the overlay styles below are looked up by key in Resources.
            Resources.MergedDictionaries.Add(GlobalResources);
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.Focusable = true;
            this.SnapsToDevicePixels = true;

            _elements = new List<Visual>();

            //Create the initial overlay combination grid...
            _overlayHost = new Grid();
            // The overlay host is the first visual child, so it sits at index 0 at the bottom of
            // the z-order.
            AddVisualChild(_overlayHost);
            _elements.Add(_overlayHost);

            //Create the new overlay system...
            AddOverlay("ViewportOverlay", new ViewportOverlay { Style = (Style) Resources["ViewportOverlay"] });
            AddOverlay("Gizmos2D", new CanvasOverlay2DHost { Style = (Style) Resources["CanvasOverlay2DHost"] });
            AddOverlay("Gizmos3D", new CameraFollowerOverlay3DHost { Style = (Style) Resources["CameraFollowerOverlay3DHost"] });
            AddOverlay("Manipulators3D", new CameraFollowerOverlay3DHost { Style = (Style) Resources["OrthographicFollowerOverlay3DHost"] });
            AddOverlay("Debug", new CanvasOverlay2DHost { Style = (Style) Resources["CanvasOverlay2DHost"] });

            //Create the overlay...
            _overlay = new Canvas();

            //Create the information overlay...
            _infoOverlay = new InfoOverlay(this);
            // The overlay registers itself in its own name scope under this name, so named lookups
            // against it resolve.
            _infoOverlay.Name = "_infoOverlay";

            //Register the information overlay...
            _infoOverlay.RegisterName(_infoOverlay.Name, _infoOverlay);
            // Both panels start fully transparent; the Show/Hide storyboards fade them, matching
            // the false flags.
            _infoOverlay.InfoBar.Opacity = 0;
            _infoOverlay.PropertyGrid.Opacity = 0;

            //Create all the visuals...
            AddVisualChild(_overlay);
            // Added after the overlay host, so the canvas and then the info overlay draw above all
            // overlays.
            AddVisualChild(_infoOverlay);

            _elements.Add(_overlay);
            _elements.Add(_infoOverlay);

            //Add overlay command bindings...
            CommandBindings.Add(new CommandBinding(SelectionCommands.ItemSelected, OnItemSelectedExecuted));
            CommandBindings.Add(new CommandBinding(OverlayCommands.EndDrag, OnEndDragExecuted));
        }

        #region routed command logic...

        /// <summary>
        /// DetachFromViewport passes a null e to clear the selection quietly: that branch neither
        /// animates the info bar nor raises SelectionChanged. Otherwise the parameter is compared
        /// by reference, so re-selecting the same object does nothing, and a null parameter with
        /// something selected hides both panels and raises the event.
        /// </summary>
        protected void OnItemSelectedExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e == null)
            {
                _selectedItem = null;
                _infoOverlay.NameControl.SelectedItem = null;
            }
            else
            {
                if (e.Parameter != SelectedItem)
                {
                    SelectedItem = e.Parameter;
                    // The info bar shows only for a non-null item, and ShowInfoPanel always hides
                    // the grid first, so the previous item's panel never stays up.
                    ShowInfoBar(e.Parameter != null);
                    ShowInfoPanel(e.Parameter);

                    // Raised only after the selection and panels are updated, so handlers see the
                    // new state.
                    if (SelectionChanged != null)
                        SelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Follows a chain: the drag operation, then the effector's IPropertyProxy, whose
        /// UpdateXamlProperty names the changed property, then the effected object's "Object"
        /// proxy, whose Value is the changed object. Any missing link ends quietly with no event.
        /// </summary>
        protected void OnEndDragExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IDragOperation3DEffector op = e.Parameter as IDragOperation3DEffector;
            if (op != null)
            {
                IPropertyProxy prop = AttachedServices.GetService<IPropertyProxy>(op.Effector);
                if (prop != null)
                {
                    // The attached property's default is null, so an unset proxy still raises
                    // ItemChanged, but with a null property. The cast throws if the proxy is not a
                    // DependencyObject.
                    DependencyProperty updateProperty = GetUpdateXamlProperty((DependencyObject) prop);

                    IPropertyProxy item = AttachedServices.GetServiceByKey<IPropertyProxy>("Object", op.EffectedObject);
                    if (item != null)
                    {
                        // A Value that is neither null nor a DependencyObject makes this cast
                        // throw.
                        DependencyObject updateObject = (DependencyObject) item.Value;
                        if (updateObject != null)
                            RaiseItemChanged(updateObject, updateProperty);
                    }
                }
            }
        }

        #endregion

        #region 2D visual pipeline...

        /// <summary>
        /// While attached, OnRenderInvalidate invalidates the visual on every
        /// CompositionTarget.Rendering, so this runs once per rendered frame.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            //Update the overlays once per frame, specifically so that any 2D
            //overlays will get their measures and arranges called...
            UpdateGizmoOverlays();
        }

        /// <summary>
        /// The base result is ignored; all three children share one rectangle at (0,0) with the
        /// full arranged size.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            Rect bounds = new Rect(arrangeBounds);
            _overlay.Arrange(bounds);
            _infoOverlay.Arrange(bounds);
            _overlayHost.Arrange(bounds);

            return arrangeBounds;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            _overlay.Measure(availableSize);
            // Only the overlay host's desired size feeds the result. For example, an available
            // size of 800 by infinity with the host wanting 300 by 200 returns 800 by 200.
            _overlayHost.Measure(availableSize);

            // Takes all the room it is given; where the room is unbounded, the overlays' own size.
            return new Size(double.IsInfinity(availableSize.Width) ? _overlayHost.DesiredSize.Width : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? _overlayHost.DesiredSize.Height : availableSize.Height);
        }

        /// <summary>
        /// Index 0 is the overlay host, 1 the canvas and 2 the info overlay, as built in the
        /// constructor.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _elements[index];
        }

        protected override int VisualChildrenCount
        {
            get { return _elements.Count; }
        }

        /// <summary>
        /// Subscribed in AttachToViewport and removed in DetachFromViewport; its only job is
        /// forcing the per-frame OnRender.
        /// </summary>
        private void OnRenderInvalidate(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        #endregion

        #region AttachToViewport/DetachFromViewport...

        /// <summary>
        /// The viewport's camera must expose ProjectionCamera.LookDirection for the light bindings.
        /// An existing attachment is not detached first, so DetachFromViewport should run between
        /// two attachments.
        /// </summary>
        public void AttachToViewport(Viewport3D viewport, bool createDefaultLighting)
        {
            //Save off the viewport being attached to...
            _attachedViewport = viewport;

            //Create default lighting if need be...
            if (createDefaultLighting)
            {
                //Create the default directional light and bindings...
                Light light = new DirectionalLight();
                // Through BindingHelper, ties the light's Direction to the camera's LookDirection,
                // so the light always shines where the camera looks.
                BindingHelper.SetBinding(light, DirectionalLight.DirectionProperty, viewport.Camera, ProjectionCamera.LookDirectionProperty);

                //Attach it...
                _attachedDirectionalLight = new ModelVisual3D();
                // The light is wrapped in a ModelVisual3D held in a field, so detaching can remove
                // exactly what was added.
                _attachedDirectionalLight.Content = light;
                viewport.Children.Add(_attachedDirectionalLight);

                //Create the default ambient light and bindings...
                light = new AmbientLight(Color.FromRgb(40, 40, 40));

                //Attach it...
                _attachedAmbientLight = new ModelVisual3D();
                // Dim gray ambient light (40, 40, 40 out of 255 per channel) keeps faces turned
                // away from the directional light from going black.
                _attachedAmbientLight.Content = light;
                viewport.Children.Add(_attachedAmbientLight);
            }
            else
            {
                // Without default lighting, the directional lights already in the viewport get the
                // same camera tie and replace their own direction.
                IList<Viewport3DHelper.FindResult<DirectionalLight>> lights = Viewport3DHelper.FindAll<DirectionalLight>(viewport);
                foreach (Viewport3DHelper.FindResult<DirectionalLight> pair in lights)
                    BindingHelper.SetBinding(pair.Item, DirectionalLight.DirectionProperty, viewport.Camera, ProjectionCamera.LookDirectionProperty);
            }

            //Assign the viewports on all the 3D overlays...
            foreach (IDesignerOverlay overlay in _overlayHost.Children)
            {
                // Only overlays that implement IViewport3DAttachment receive the viewport; the
                // rest are left alone.
                IViewport3DAttachment viewportAttachment = overlay as IViewport3DAttachment;
                if (viewportAttachment != null)
                    viewportAttachment.Viewport = viewport;
            }

            //Hook into the composition target rendering event...
            CompositionTarget.Rendering += OnRenderInvalidate;
        }

        /// <summary>
        /// Unhooks the frame handler first, even when not attached; everything else runs only while
        /// a viewport is attached.
        /// </summary>
        public void DetachFromViewport()
        {
            //Unhook from the composition target rendering event...
            CompositionTarget.Rendering -= OnRenderInvalidate;

            //Remove all the gizmo overlays from the items and the viewport...
            if (_attachedViewport != null)
            {
                foreach (IDesignerOverlay overlay in _overlayHost.Children)
                {
                    // Overlays bound to the viewport are released; other overlay hosts have their
                    // gizmos cleared instead.
                    IViewport3DAttachment viewportAttachment = overlay as IViewport3DAttachment;
                    if (viewportAttachment != null)
                        viewportAttachment.Viewport = null;

                    //Clear all the gizmo overlays...
                    else
                    {
                        IOverlayHost host = overlay as IOverlayHost;
                        if (host != null)
                            host.Clear();
                    }

                    // Runs once per overlay; each call only nulls the selection and the name
                    // control's selected item, so repeating it leaves the same result.
                    OnItemSelectedExecuted(this, null);
                }

                //Dispose of any lighting that was created...
                if (_attachedDirectionalLight != null)
                {
                    // The field is nulled afterwards so a second detach won't touch the light
                    // again.
                    Viewport3DHelper.Dispose(_attachedDirectionalLight);
                    _attachedDirectionalLight = null;
                }

                if (_attachedAmbientLight != null)
                {
                    Viewport3DHelper.Dispose(_attachedAmbientLight);
                    _attachedAmbientLight = null;
                }

                _attachedViewport = null;
            }
        }

        #endregion

        #region IGizmo handling...

        /// <summary>
        /// Throws if the "Gizmos2D" or "Gizmos3D" overlay is missing. Mass, hull and joint gizmos
        /// appear only for a ModelVisual3D that has a physics Body and whose IsInteractive is true
        /// (the default). Name and locator gizmos follow, and the call ends by recursing into the
        /// item's children, so every descendant is visited.
        /// </summary>
        protected void ShowGizmo(DependencyObject item, DesignerGizmos gizmoTypes)
        {
            IOverlayHost overlay = (IOverlayHost) GetOverlay("Gizmos2D", true);
            IOverlayHost overlay3D = (IOverlayHost) GetOverlay("Gizmos3D", true);

            //Show Mass/Hull/Joint gizmos if possible...
            if (item is ModelVisual3D)
            {
                Body body = World.GetBody((ModelVisual3D) item);
                if (body != null)
                {
                    if (GetIsInteractive((ModelVisual3D) item))
                    {
                        List<ShowGizmoType> gizmos = new List<ShowGizmoType>();

                        // Each flag is tested separately; for example, Bodies|Joints adds the Mass
                        // and Joint entries but no Hull.
                        if ((gizmoTypes & DesignerGizmos.Bodies) > 0)
                            gizmos.Add(new ShowGizmoType { Key = "Mass", Item = body });
                        if ((gizmoTypes & DesignerGizmos.CollisionGeometry) > 0)
                            gizmos.Add(new ShowGizmoType { Key = "Hull", Item = body });
                        if ((gizmoTypes & DesignerGizmos.Joints) > 0)
                            gizmos.Add(new ShowGizmoType { Key = "Joint", Item = body.Joint });

                        foreach (ShowGizmoType gizmoInfo in gizmos)
                        {
                            if (gizmoInfo == null)
                                continue;

                            // Gizmos come from services registered under the key on the body or
                            // joint; where none is registered, that kind is skipped.
                            IGizmo gizmo = AttachedServices.GetServiceByKey<IGizmo>(gizmoInfo.Key, gizmoInfo.Item);
                            if (gizmo == null)
                                continue;

                            // Links the gizmo to the body or joint it represents.
                            AttachedServices.SetAttachedObject((DependencyObject) gizmo, gizmoInfo.Item);

                            // 3D gizmos go to the camera-following 3D host; all others go to the
                            // 2D canvas host.
                            if (gizmo is IGizmo3D)
                                overlay3D.AddGizmo(gizmo);
                            else
                                overlay.AddGizmo(gizmo);
                        }
                    }
                }
            }

            //Show the name gizmo if enabled...
            if ((gizmoTypes & DesignerGizmos.Names) > 0)
            {
                // The name gizmo casts the item to Visual3D, so a named 2D visual reached through
                // ShowGizmos gets none.
                string name = GetItemName(item);
                // Only the item's own ItemName counts, not an inherited one, so an unnamed child
                // of a named parent gets no label.
                if (name != null && item is Visual3D)
                    overlay.AddGizmo(new NameOverlayGizmo((Visual3D) item), new Overlay2DOnVisual3DStrategy((Visual3D) item));
            }

            //Show the locator gizmo if enabled...
            if ((gizmoTypes & DesignerGizmos.Locators) > 0)
            {
                ModelVisual3D visual = item as ModelVisual3D;
                if (visual != null)
                {
                    // IsLocator defaults to false, so only visuals explicitly marked get a
                    // locator.
                    if (GetIsLocator(visual))
                    {
                        // A locator marker is drawn only on a leaf visual, so a locator that has
                        // its own geometry under it is not covered.
                        // The gizmo is tied to the visual it marks, as body and joint gizmos are.
                        if (visual.Children.Count == 0)
                        {
                            LocatorGizmo locator = new LocatorGizmo();
                            AttachedServices.SetAttachedObject(locator, visual);
                            // The strategy places the locator in 3D on the visual it marks.
                            overlay3D.AddGizmo(locator, new Overlay3DOn3DStrategy(visual));
                        }
                    }
                }
            }

            //Show any sub-item gizmos...
            ShowGizmos(item, gizmoTypes);
        }

        #endregion

        #region Camera manipulation...

        /// <summary>
        /// Does nothing when unattached or when the camera is null; a camera that is not a
        /// ProjectionCamera makes the cast throw.
        /// </summary>
        public void ResetCamera()
        {
            if (_attachedViewport != null)
            {
                //Position and orient the camera so it looks very nice...
                ProjectionCamera camera = (ProjectionCamera) _attachedViewport.Camera;
                if (camera != null)
                {
                    camera.Position = DefaultPosition;
                    camera.LookDirection = DefaultLookDirection;
                    camera.UpDirection = DefaultUpDirection;
                }
            }
        }

        #endregion

        #region ShowGizmos handling...

        /// <summary>
        /// Visits children from last to first, e.g. indices 2, 1, 0 for three children. The count
        /// is read again each round, so an index that no longer exists after a child is removed
        /// during the walk is skipped.
        /// </summary>
        protected void ShowGizmos(DependencyObject item, DesignerGizmos gizmoTypes)
        {
            //Ignore NULL items...
            if (item == null)
                return;

            //Iterate the children gizmos...
            for (int i = VisualTreeHelper.GetChildrenCount(item) - 1; i >= 0; i--)
            {
                if (i < VisualTreeHelper.GetChildrenCount(item))
                {
                    Visual3D visual = VisualTreeHelper.GetChild(item, i) as Visual3D;
                    if (visual != null)
                        ShowGizmo(visual, gizmoTypes);

                    //Get the 2D version...
                    else
                    {
                        // Children that are not Visual3D are treated as 2D visuals; they get no
                        // body, name or locator gizmo but are still recursed into.
                        Visual visual2D = VisualTreeHelper.GetChild(item, i) as Visual;
                        ShowGizmo(visual2D, gizmoTypes);
                    }
                }
            }
        }

        /// <summary>
        /// Both gizmo hosts are always cleared first, so None simply removes all gizmos; the
        /// Manipulators3D and Debug hosts are not touched. Needs an attached viewport, because it
        /// walks its children.
        /// </summary>
        public void ShowGizmos(DesignerGizmos gizmoTypes)
        {
            IOverlayHost overlay = (IOverlayHost) GetOverlay("Gizmos2D", true);
            IOverlayHost overlay3D = (IOverlayHost) GetOverlay("Gizmos3D", true);

            overlay.Clear();
            overlay3D.Clear();

            if (gizmoTypes != DesignerGizmos.None)
            {
                foreach (Visual3D item in _attachedViewport.Children)
                {
                    ShowGizmo(item, gizmoTypes);
                }
            }
        }

        #endregion

        #region RaiseItemChanged...

        /// <summary>
        /// Public, so code outside the designer can report changes through the same event.
        /// </summary>
        public void RaiseItemChanged(DependencyObject obj, DependencyProperty property)
        {
            if (ItemChanged != null)
                ItemChanged(this, new DesignerItemChangedEventArgs(obj, property));
        }

        #endregion

        #region GetOverlayHosts...

        /// <summary>
        /// Lazy: host children are cast to IOverlayHost only as the sequence is enumerated, and
        /// non-hosts are skipped.
        /// </summary>
        public IEnumerable<IOverlayHost> GetOverlayHosts()
        {
            foreach (UIElement obj in _overlayHost.Children)
            {
                IOverlayHost overlay = obj as IOverlayHost;
                if (overlay != null)
                    yield return overlay;
            }

            yield break;
        }

        #endregion

        #region ShowInfoBar/ShowPropertyGrid...

        /// <summary>
        /// SnapshotAndReplace starts the new storyboard from the current animated opacity, so
        /// hiding partway through a show fades from where it is without jumping.
        /// </summary>
        public void ShowInfoBar(bool show)
        {
            if (_showingInfoBar != show)
            {
                _showingInfoBar = show;

                if (show)
                    _infoOverlay.BeginStoryboard((Storyboard)_infoOverlay.FindResource("ShowInfoBar"), HandoffBehavior.SnapshotAndReplace);
                else
                    _infoOverlay.BeginStoryboard((Storyboard)_infoOverlay.FindResource("HideInfoBar"), HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// The property grid shows the info panel of the gizmo that stands for the item, if that
        /// gizmo provides one; otherwise the grid is hidden.
        /// </summary>
        private void ShowInfoPanel(object item)
        {
            // Hiding first empties the panel stack, so it holds children only while the grid is
            // shown.
            ShowPropertyGrid(false);
            if (item == null)
                return;
            // Only gizmos in the 3D host are searched, and the first one whose "Object" proxy
            // refers to this same object and supplies a panel wins; a missing "Gizmos3D" overlay
            // makes this loop throw.
            foreach (IGizmo gizmo in (IOverlayHost)GetOverlay("Gizmos3D"))
            {
                IPropertyProxy proxy = AttachedServices.GetServiceByKey<IPropertyProxy>("Object", gizmo);
                // The gizmo is asked itself: through AttachedServices the new panel would take over
                // the gizmo's services provider and its proxies.
                IProviderService<IInfoPanel> provider = gizmo as IProviderService<IInfoPanel>;
                // Both the proxy match (by reference) and the provider are needed; without either,
                // the search moves to the next gizmo.
                IInfoPanel infoPanel = (provider != null && proxy != null && proxy.Value == item) ? provider.GetService(this) : null;
                if (infoPanel != null)
                {
                    ((StackPanel)_infoOverlay.PropertyGrid.Content).Children.Add((UIElement)infoPanel);
                    ShowPropertyGrid(true);
                    return;
                }
            }
        }

        /// <summary>
        /// On hide, the panel contents are removed before the fade-out starts, so the grid fades
        /// while already empty.
        /// </summary>
        private void ShowPropertyGrid(bool show)
        {
            if (_showingPropertyGrid != show)
            {
                _showingPropertyGrid = show;

                if (show)
                    _infoOverlay.BeginStoryboard((Storyboard)_infoOverlay.FindResource("ShowPropertyGrid"), HandoffBehavior.SnapshotAndReplace);
                else
                {
                    ((StackPanel)_infoOverlay.PropertyGrid.Content).Children.Clear();
                    _infoOverlay.BeginStoryboard((Storyboard)_infoOverlay.FindResource("HidePropertyGrid"), HandoffBehavior.SnapshotAndReplace);
                }
            }
        }

        #endregion

        #region icon handling...

        /// <summary>
        /// The image starts transparent and is sized to the bitmap's pixel dimensions; the
        /// "AddIcon" storyboard is begun on the image itself, and the image is returned so the
        /// caller can attach handlers or pass it to RemoveIcon.
        /// </summary>
        public Image AddIcon(string filename)
        {
            Image image = new Image();
            // RelativeOrAbsolute accepts both a plain relative path and a full URI.
            BitmapImage bitmapImage = new BitmapImage(new Uri(filename, UriKind.RelativeOrAbsolute));

            image.Source = bitmapImage;
            image.HorizontalAlignment = HorizontalAlignment.Left;
            image.Width = bitmapImage.PixelWidth;
            image.Height = bitmapImage.PixelHeight;
            image.Cursor = Cursors.Hand;
            // A 4-pixel right margin spaces the icons along the panel.
            image.Margin = new Thickness(0, 0, 4, 0);
            image.Opacity = 0;

            _infoOverlay.IconsPanel.Children.Add(image);

            ((Storyboard) _infoOverlay.FindResource("AddIcon")).Begin(image);

            return image;
        }

        public void RemoveIcon(Image image)
        {
            // The image leaves the panel only when the storyboard completes, so the removal
            // animation plays on the image first.
            Storyboard story = (Storyboard) _infoOverlay.FindResource("RemoveIcon");

            // A new Completed handler is attached on every call to the shared storyboard resource;
            // it takes itself off again when it runs, so handlers and images do not pile up.
            EventHandler completed = null;
            completed = delegate(object sender, EventArgs e)
                                {
                                    story.Completed -= completed;
                                    _infoOverlay.IconsPanel.Children.Remove(image);
                                };
            story.Completed += completed;

            // Begun with the image as target, so the shared storyboard animates only this icon.
            story.Begin(image);
        }

        #endregion

        #region Helper properties...

        public InfoOverlay InfoOverlay
        {
            get { return _infoOverlay; }
        }

        /// <summary>
        /// Setting this directly does not raise SelectionChanged or update the panels; the
        /// ItemSelected command path does both.
        /// </summary>
        public object SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; }
        }

        #endregion

        #region Attached property statics...

        /// <summary>
        /// Pairs a service key with the body or joint it is looked up on; ShowGizmo builds one per
        /// requested gizmo kind.
        /// </summary>
        private class ShowGizmoType
        {
            public object Key;
            public object Item;
        }

        /// <summary>
        /// Default null; a visual without its own name gets no name gizmo.
        /// </summary>
        public static readonly DependencyProperty ItemNameProperty = DependencyProperty.RegisterAttached("ItemName", typeof(string), typeof(Designer3D));

        public static void SetItemName(DependencyObject obj, string value)
        {
            obj.SetValue(ItemNameProperty, value);
        }

        public static string GetItemName(DependencyObject obj)
        {
            return (string) obj.GetValue(ItemNameProperty);
        }

        /// <summary>
        /// Walks up while the current object is a Visual3D and stops at the first non-null name.
        /// The first non-Visual3D ancestor is still checked once. For example, an unnamed cube
        /// under a group named "Arm" returns "Arm".
        /// </summary>
        public static string GetItemNameInherited(DependencyObject obj)
        {
            if (obj == null)
                return null;

            string name = GetItemName(obj);

            while (name == null && obj is Visual3D)
            {
                obj = VisualTreeHelper.GetParent(obj);
                name = obj != null ? GetItemName(obj) : null;
            }

            return name;
        }

        /// <summary>
        /// No metadata, so unset objects return null.
        /// </summary>
        public static readonly DependencyProperty UserDataProperty = DependencyProperty.RegisterAttached("UserData", typeof(DesignerUserData), typeof(Designer3D));

        public static void SetUserData(DependencyObject obj, DesignerUserData value)
        {
            obj.SetValue(UserDataProperty, value);
        }

        public static DesignerUserData GetUserData(DependencyObject obj)
        {
            return (DesignerUserData) obj.GetValue(UserDataProperty);
        }

        /// <summary>
        /// Registered without metadata, so unset visuals read false; the accessors accept only
        /// Visual3D and reject null.
        /// </summary>
        public static readonly DependencyProperty IsLocatorProperty = DependencyProperty.RegisterAttached("IsLocator", typeof(bool), typeof(Designer3D));

        public static void SetIsLocator(Visual3D visual, bool value)
        {
            if (visual == null)
                throw new ArgumentNullException("visual");

            visual.SetValue(IsLocatorProperty, value);
        }

        public static bool GetIsLocator(Visual3D visual)
        {
            if (visual == null)
                throw new ArgumentNullException("visual");

            return (bool) visual.GetValue(IsLocatorProperty);
        }

        /// <summary>
        /// Defaults to true, so visuals with bodies get body gizmos unless this is set to false
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty IsInteractiveProperty = DependencyProperty.RegisterAttached("IsInteractive", typeof(bool), typeof(Designer3D), new PropertyMetadata(true, OnIsInteractivePropertyChanged));

        public static void SetIsInteractive(Visual3D visual, bool value)
        {
            if (visual == null)
                throw new ArgumentNullException("visual");

            visual.SetValue(IsInteractiveProperty, value);
        }

        public static bool GetIsInteractive(Visual3D visual)
        {
            if (visual == null)
                throw new ArgumentNullException("visual");

            return (bool) visual.GetValue(IsInteractiveProperty);
        }

        /// <summary>
        /// The callback runs only when the value actually changes, so setting the default true on a
        /// non-Visual3D passes, while setting false on one throws.
        /// </summary>
        private static void OnIsInteractivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                throw new ArgumentNullException("d");

            Visual3D visual = d as Visual3D;
            if (visual == null)
                throw new InvalidOperationException("A IsInteractive Property can only be attached to a Visual3D.");
        }

        /// <summary>
        /// Default null; OnEndDragExecuted reads it from the effector's property proxy to name the
        /// property in ItemChanged.
        /// </summary>
        public static readonly DependencyProperty UpdateXamlPropertyProperty = DependencyProperty.RegisterAttached("UpdateXamlProperty", typeof(DependencyProperty), typeof(Designer3D), null);

        public static DependencyProperty GetUpdateXamlProperty(DependencyObject obj)
        {
            return (DependencyProperty) obj.GetValue(UpdateXamlPropertyProperty);
        }

        public static void SetUpdateXamlProperty(DependencyObject obj, DependencyProperty value)
        {
            obj.SetValue(UpdateXamlPropertyProperty, value);
        }

        #endregion
    }
}
