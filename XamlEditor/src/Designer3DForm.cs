/*
 * Hosts a WPF 3D designer inside a Windows Forms control and ties it to an XML scene document, the
 * user's view settings and a physics simulation. LoadDocument saves the merge document's XML to a
 * stream, loads it as a model, and either uses the viewport inside a loaded element or builds its
 * own Viewport3D around a bare 3D model. It then attaches the Designer3D, applies the user's saved
 * camera and creates a World over the viewport. Menu handlers flip flags on the user or project
 * and refresh the designer, while Application_Idle mirrors those flags into the menu checks.
 * Designer events flow back: edited properties are written into the merge document, and selections
 * are mapped to project items. UnLoadDocument undoes all of this and is run before each new load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Diagnostics;
using System.Xml;

using WPFLibrary;
using WPFLibrary.Primitives3D;

using Designer3DLib;

using System.Physics.RidgedBody.NewtonDynamics;

using Application = System.Windows.Forms.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace XamlEditor
{
	public partial class Designer3DForm : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The viewport the designer attaches to, either found in the loaded element or created
		/// here; null while nothing is loaded.
		/// </summary>
		private Viewport3D _viewport = null;
		private ElementHost _modelViewHost = null;
		/// <summary>
		/// Physics world whose Content is the viewport; its presence enables the Start/Stop menu
		/// item.
		/// </summary>
		private World _world = null;
		private Designer3D _designer = null;
		/// <summary>
		/// Ground plane added by SetTerrain; null whenever no terrain is shown.
		/// </summary>
		private PlaneVisual3D _Terrain = null;

		private Project _project = null;
		private ProjectUser _user = null;
		private XmlMergeDocument _mergeDoc = null;
		private XmlSceneDocumentHelper _sceneDoc = null;

		/// <summary>
		/// Root of the loaded document when that root is a UIElement; null for a bare 3D model.
		/// </summary>
		private UIElement _control = null;
		/// <summary>
		/// True when LoadDocument made the viewport itself, so unloading must take it out of the
		/// host grid.
		/// </summary>
		private bool _ownesViewport = false;
		/// <summary>
		/// Grid inside the ElementHost, created on the first load and kept; the model sits at child
		/// index 0, behind the designer.
		/// </summary>
		private Grid _host = null;

		/// <summary>
		/// Non-null exactly while the simulation is running; the icon doubles as the on/off state.
		/// </summary>
		private Image _simulatingImage = null;
		private Image _inputDeviceImage = null;

		/// <summary>
		/// With its owning flag: true means no keyboard source was found in the loaded control, so
		/// turning on the input device creates one and later removes it; false means an existing
		/// one is borrowed.
		/// </summary>
		private KeyboardEvents _keyboardEvents = null;
		private bool _ownesKeyboardEvents = false;
		private MouseEvents _mouseEvents = null;
		private bool _ownesMouseEvents = false;

		/// <summary>
		/// Raised with the project item behind the selected scene element, or with null when the
		/// selection is cleared.
		/// </summary>
		public event SelectionChangedEventHandler SelectionChanged;

		public Designer3DForm()
		{
			InitializeComponent();

			Application.Idle += new EventHandler(Application_Idle);
		}
		/// <summary>
		/// Recomputes every menu check from current state; with nothing loaded all checks are
		/// cleared and Start/Stop is disabled.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			menuDynamicsStartStopSimulation.Enabled = (_world != null);
			menuDynamicsStartStopSimulation.Checked = (_world != null && !_world.IsPaused);
			menuDynamicsInputDevice.Checked = (_inputDeviceImage != null);
			menuDynamicsTerrain.Checked = (_project != null && _project.HasTerrain);
			menuViewShowGizmos.Checked = (_user != null && _user.ShowGizmos);
			menuViewShowNames.Checked = (_user != null && _user.ShowNames);
			menuViewShowLocators.Checked = (_user != null && _user.ShowLocators);
			menuViewShowBodies.Checked = (_user != null && _user.ShowBodies);
			menuViewShowCollisionGeometry.Checked = (_user != null && _user.ShowCollisionGeometry);
			menuViewShowJoints.Checked = (_user != null && _user.ShowJoints);
		}

		/// <summary>
		/// View and Dynamics use MergeAction.MatchOnly, so their items join matching menus of
		/// mainMenu; the local strip is then hidden.
		/// </summary>
		public void MergeMenus(MenuStrip mainMenu)
		{
			System.Windows.Forms.ToolStripManager.Merge(this.menuStrip, mainMenu);
			menuStrip.Visible = false;
		}
		/// <summary>
		/// The local strip is left hidden after the merge is reverted.
		/// </summary>
		public void UnMergeMenus(MenuStrip mainMenu)
		{
			System.Windows.Forms.ToolStripManager.RevertMerge(mainMenu, this.menuStrip);
		}
		public void LoadDocument(Project project, ProjectUser user, XmlMergeDocument doc, string filename)
		{
			// Releases the previous document's world, viewport and handlers before the fields are
			// reassigned.
			UnLoadDocument();

			_project = project;
			_user = user;
			_mergeDoc = doc;
			_sceneDoc = new XmlSceneDocumentHelper(doc.Document);

			// The host and grid are created only on the first load and reused for later documents.
			if (_modelViewHost == null)
			{
				_modelViewHost = new ElementHost();
				_modelViewHost.Dock = DockStyle.Fill;
				_modelViewHost.Parent = this;

				_host = new Grid();
				_host.ColumnDefinitions.Add(new ColumnDefinition());
				_host.SnapsToDevicePixels = true;
				_host.Background = Brushes.DarkBlue;

				_modelViewHost.Child = _host;
			}

			MemoryStream stream = new MemoryStream();

			try
			{
				DependencyObject model = null;
				try
				{
					// The XML is saved and the stream rewound so LoadModel reads the whole
					// document from the start.
					doc.Document.Save(stream);
					stream.Position = 0;

					model = (DependencyObject)ModelHelper.LoadModel(stream, filename);
					_sceneDoc.ProcessDocument(model, doc.Document);
				}
				catch (Exception)
				{
					// The fields set above are already assigned, so a failed load clears them
					// before the exception is rethrown.
					UnLoadDocument();
					throw;
				}

				List<ModelVisual3D> visuals = new List<ModelVisual3D>();

				// Assumed owned until the model turns out to be an element with its own viewport.
				_ownesViewport = true;

				if (model is UIElement)
				{
					UnloadOwnedViewport();

					_ownesViewport = false;
					_control = ((UIElement)model);
					_viewport = GetViewport(model);
				}
				else if (model is ModelVisual3D)
				{
					visuals.Add((ModelVisual3D)model);
				}
				else if (model is Model3D)
				{
					// A bare Model3D is wrapped so it can be added to a viewport's children.
					visuals.Add(new ModelVisual3D() { Content = (Model3D)model });
				}

				// The designer is built once and kept, like the host grid.
				if (_designer == null)
				{
					_designer = new Designer3D();
					_designer.ItemChanged += new DesignerItemChangedEventHandler(_designer_ItemChanged);
					_designer.SelectionChanged += new EventHandler(_designer_SelectionChanged);

					_host.Children.Add(_designer);

					_designer.ShowInfoBar(true);
				}

				List<NamedElement> namedNodes = new List<NamedElement>();
				// A leading entry with no name and Designer3D.NullSceneElement comes before the
				// document's named nodes.
				namedNodes.Add(new NamedElement() { SceneElement = Designer3D.NullSceneElement });
				foreach (XmlSceneDocumentHelper.DocNamedElement node in _sceneDoc.NamedNodes)
				{
					namedNodes.Add(new NamedElement() { Name = node.Name, SceneElement = node.SceneElement });
				}
				_designer.InfoOverlay.NameControl.ItemsSource = namedNodes;

				// A viewport is created only for a bare 3D model; an element model must supply its
				// own, and any other model leaves visuals empty and reaches the exception below.
				if (_ownesViewport == true)
				{
					if (visuals.Count > 0)
					{
						if (_viewport == null)
						{
							_viewport = new Viewport3D();

							_host.Children.Insert(0, _viewport);
						}
					}
				}

				if (_control != null)
				{
					_control.SnapsToDevicePixels = true;
					// Index 0 puts the loaded control behind the designer in the grid's drawing
					// order.
					_host.Children.Insert(0, _control);
				}

				// A model that is neither a 3D model nor an element holding a viewport leaves no
				// viewport; it is torn down and reported like a model that fails to load.
				if (_viewport == null)
				{
					UnLoadDocument();
					throw new InvalidOperationException("The document holds no Viewport3D and no 3D model.");
				}

				// Only the model's own visuals are added.
				_viewport.BeginInit();
				foreach (ModelVisual3D visual in visuals)
				{
					_viewport.Children.Add(visual);
				}
				RenderOptions.SetEdgeMode(_viewport, EdgeMode.Aliased);
				_viewport.SnapsToDevicePixels = true;
				_viewport.EndInit();

				// Lights found in the scene are disposed on load, the same step the Disable Scene
				// Lights item performs.
				IList<Viewport3DHelper.FindResult<Light>> lights = Viewport3DHelper.FindAll<Light>(_viewport);

				foreach (Viewport3DHelper.FindResult<Light> light in lights)
				{
					Viewport3DHelper.Dispose(light.Visual);
				}

				// A frozen camera cannot be changed and a matrix camera has no position, so either is
				// replaced with a perspective camera before the user's saved camera is applied.
				if (_viewport.Camera.IsFrozen == true || !(_viewport.Camera is ProjectionCamera))
				{
					_viewport.Camera = new PerspectiveCamera();
					((PerspectiveCamera)_viewport.Camera).FarPlaneDistance = 200;
				}
				((ProjectionCamera)_viewport.Camera).Position = _user.Camera.Position;
				((ProjectionCamera)_viewport.Camera).LookDirection = _user.Camera.LookDirection;
				((ProjectionCamera)_viewport.Camera).UpDirection = _user.Camera.UpDirection;
				// Camera moves are copied into the user settings; this handler is removed again in
				// UnLoadDocument.
				_viewport.Camera.Changed += new EventHandler(_viewport_Camera_Changed);

				// Input sources already present in the control are borrowed; otherwise the owning
				// flag is set so the input device toggle creates them. With no control both stay
				// null and unowned.
				if (_control != null)
				{
					KeyboardEvents keyboardEvents = UIElementHelper.Find<KeyboardEvents>(_control);
					if (keyboardEvents != null)
					{
						_ownesKeyboardEvents = false;
						_keyboardEvents = keyboardEvents;
					}
					else _ownesKeyboardEvents = true;

					MouseEvents mouseEvents = UIElementHelper.Find<MouseEvents>(_control);
					if (mouseEvents != null)
					{
						_ownesMouseEvents = false;
						_mouseEvents = mouseEvents;
					}
					else _ownesMouseEvents = true;
				}

				_designer.AttachToViewport(_viewport, true);

				// Body setup errors are only reported; the document stays loaded without a working
				// simulation.
				_world = new World();
				_world.Content = _viewport;
				try
				{
					_world.InitialiseBodies();
					// When the project has terrain, SetTerrain adds the plane and initialises
					// bodies again to include it.
					SetTerrain(_project.HasTerrain);
				}
				catch (Exception exp)
				{
					MessageBox.Show("Error initialising the simulation:\n\n" + exp.Message);
				}

				if (_user.ShowGizmos) _designer.ShowGizmos(GetGizmoTypes());

				_designer.Focus();

				// These calls toggle the states with a null sender, so the saved flags are left as
				// they are.
				if (_user.SimulateEnabled == true) menuDynamicsStartStopSimulation_Click(null, null);
				if (_user.InputDeviceEnabled == true) menuDynamicsInputDevice_Click(null, null);
			}
			finally
			{
				stream.Dispose();
			}
		}
		/// <summary>
		/// Finds the named entry whose scene element is the selected object, reads the XmlNode
		/// stored on it, maps that to its source node and raises SelectionChanged with the project
		/// item; with no match or no source, nothing is raised.
		/// </summary>
		void _designer_SelectionChanged(object sender, EventArgs e)
		{
			if (_designer.SelectedItem != null)
			{
				XmlNode docNode = null;

				foreach (NamedElement item in _designer.InfoOverlay.NameControl.ItemsSource)
				{
					// The casts force a reference comparison.
					if ((object)item.SceneElement == (object)_designer.SelectedItem)
					{
						_designer.InfoOverlay.NameControl.SelectedItem = item;
						docNode = (XmlNode)DesignerUserData.GetValue(item.SceneElement, "XmlNode");
						break;
					}
				}

				if (docNode != null)
				{
					XmlNode sourceNode = _mergeDoc.FindSource(docNode);
					if (sourceNode != null)
					{
						if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs(_mergeDoc.GetProjectItem(sourceNode)));
					}
				}
			}
			else if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs(null));
		}
		/// <summary>
		/// Gives each visual and all its descendants the same name scope; each item is cast to
		/// ModelVisual3D by the foreach.
		/// </summary>
		private void SetNameScope(INameScope nameScope, IEnumerable<Visual3D> collection)
		{
			foreach (ModelVisual3D visual in collection)
			{
				NameScope.SetNameScope(visual, nameScope);
				SetNameScope(nameScope, visual.Children);
			}
		}
		/// <summary>
		/// Only components that differ are copied, and only then is the user marked modified, so an
		/// event that leaves all three values equal does not dirty the settings.
		/// </summary>
		private void _viewport_Camera_Changed(object sender, EventArgs e)
		{
			if (_user != null)
			{
				ProjectionCamera camera = (ProjectionCamera)sender;
				if (camera.Position != _user.Camera.Position)
				{
					_user.Camera.Position = camera.Position;
					_user.Modified = true;
				}
				if (camera.LookDirection != _user.Camera.LookDirection)
				{
					_user.Camera.LookDirection = camera.LookDirection;
					_user.Modified = true;
				}
				if (camera.UpDirection != _user.Camera.UpDirection)
				{
					_user.Camera.UpDirection = camera.UpDirection;
					_user.Modified = true;
				}
			}
		}
		private DesignerGizmos GetGizmoTypes()
		{
			DesignerGizmos types = DesignerGizmos.None;

			// Builds the flag set from the user's View options; Bodies is set twice, which
			// has no further effect.
			if (_user.ShowLocators) types |= DesignerGizmos.Locators;
			if (_user.ShowNames) types |= DesignerGizmos.Names;
			if (_user.ShowBodies) types |= DesignerGizmos.Bodies;
			if (_user.ShowJoints) types |= DesignerGizmos.Joints;
			if (_user.ShowCollisionGeometry) types |= DesignerGizmos.CollisionGeometry;
			if (_user.ShowBodies) types |= DesignerGizmos.Bodies;

			return types;
		}
		/// <summary>
		/// Writes the edited property's new value into the merge document by object type name and
		/// property name, passing the property's default value as well.
		/// </summary>
		void _designer_ItemChanged(Designer3D sender, DesignerItemChangedEventArgs e)
		{
			XmlSceneDocumentHelper.Set_Item_Property_Value(_mergeDoc, e.Object, e.Object.GetType().Name, e.Property.Name, e.NewValue, e.Property.DefaultMetadata.DefaultValue);
		}

		/// <summary>
		/// Order matters: the input device is switched off while its sources are still referenced,
		/// a running simulation is paused before the world is disposed, and terrain is removed
		/// before the viewport's children are disposed. Returns true only if a viewport was loaded;
		/// with nothing loaded it just returns false.
		/// </summary>
		public bool UnLoadDocument()
		{
			if (_inputDeviceImage != null)
				menuDynamicsInputDevice_Click(null, null);

			_keyboardEvents = null;
			_ownesKeyboardEvents = false;
			_mouseEvents = null;
			_ownesMouseEvents = false;

			if (_designer != null)
			{
				_designer.DetachFromViewport();
			}

			if (_world != null)
			{
				if (!_world.IsPaused) menuDynamicsStartStopSimulation_Click(null, null);
				_world.Dispose();
				_world = null;
			}

			bool disposing = false;
			if (_viewport != null)
			{
				disposing = true;

				if (_viewport.Children.Count > 0)
				{
					// The terrain's body is released through SetTerrain, then every child visual
					// is disposed.
					SetTerrain(false);
					_viewport.BeginInit();
					Viewport3DHelper.Dispose(_viewport.Children, true);
					_viewport.EndInit();
				}

				// A new delegate for the same target and method compares equal, so this removes
				// the handler added in LoadDocument.
				_viewport.Camera.Changed -= new EventHandler(_viewport_Camera_Changed);

				// A viewport this control created (LoadDocument put it in the host) is taken out here.
				if (_ownesViewport == true) UnloadOwnedViewport();
			}

			if (_control != null)
			{
				_host.Children.Remove(_control);
				_control = null;
			}

			_sceneDoc = null;
			_mergeDoc = null;
			_user = null;
			_project = null;

			_viewport = null;

			return disposing;
		}
		/// <summary>
		/// Removes the viewport from the host grid and clears the field; does nothing if no
		/// viewport is set.
		/// </summary>
		private void UnloadOwnedViewport()
		{
			if (_viewport != null)
			{
				_host.Children.Remove(_viewport);
				_viewport = null;
			}
		}
		/// <summary>
		/// Returns the element if it is a Viewport3D; a UserControl counts only when its direct
		/// Content is one; any other element has its visual children searched depth first. Returns
		/// null when nothing is found.
		/// </summary>
		private Viewport3D GetViewport(DependencyObject element)
		{
			if (element is Viewport3D)
			{
				return (Viewport3D)element;
			}
			else if (element is UserControl)
			{
				if (((UserControl)element).Content is Viewport3D) return (Viewport3D)((UserControl)element).Content;
			}
			else
			{
				// The visual children are searched depth first, so a viewport nested in panels is
				// found too.
				for (int i = 0, l = VisualTreeHelper.GetChildrenCount(element); i < l; ++i)
				{
					Viewport3D result = GetViewport(VisualTreeHelper.GetChild(element, i));
					if (result != null) return result;
				}
			}

			return null;
		}

		/// <summary>
		/// Toggles pausing and shows the running icon while unpaused; clicking the icon calls this
		/// same handler. Only calls with a sender, from the menu or the icon, store the new state
		/// in the user settings.
		/// </summary>
		private void menuDynamicsStartStopSimulation_Click(object sender, EventArgs e)
		{
			_world.IsPaused = !_world.IsPaused;

			if (_world.IsPaused)
			{
				if (_simulatingImage != null)
				{
					_simulatingImage.MouseDown -= new System.Windows.Input.MouseButtonEventHandler(menuDynamicsStartStopSimulation_Click);
					_designer.RemoveIcon(_simulatingImage);
					_simulatingImage = null;

					if (sender != null) _user.SimulateEnabled = false;
				}
			}
			else
			{
				if (_simulatingImage == null)
				{
					// The icon image is loaded from a Files folder next to the executable.
					_simulatingImage = _designer.AddIcon(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Files\\simulating-icon.png"));
					_simulatingImage.MouseDown += new System.Windows.Input.MouseButtonEventHandler(menuDynamicsStartStopSimulation_Click);

					if (sender != null) _user.SimulateEnabled = true;
				}
			}
		}
		/// <summary>
		/// Flips the master gizmo switch; the other View toggles below apply their flags whether or
		/// not this switch is on.
		/// </summary>
		private void menuViewShowGizmos_Click(object sender, EventArgs e)
		{
			_user.ShowGizmos = !_user.ShowGizmos;
			_user.Modified = true;

			if (_user.ShowGizmos) _designer.ShowGizmos(GetGizmoTypes());
			else _designer.ShowGizmos(DesignerGizmos.None);
		}
		private void menuViewResetCamera_Click(object sender, EventArgs e)
		{
			_designer.ResetCamera();
		}
		private void testToolStripMenuItem1_Click(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Terrain is a project setting, so the project, not the user, is marked modified.
		/// </summary>
		private void menuDynamicsTerrain_Click(object sender, EventArgs e)
		{
			_project.HasTerrain = !_project.HasTerrain;
			_project.Modified = true;

			SetTerrain(_project.HasTerrain);
		}
		/// <summary>
		/// Adding is skipped when a plane already exists, and removing when none does. The plane is
		/// scaled 1000 by 1000, rotated 90 degrees about the negative X axis, then moved to the
		/// lowest Y of the scene bounds, measured before the plane is added; for a scene whose
		/// bounds reach down to Y = -2 the plane lies at Y = -2.
		/// </summary>
		private void SetTerrain(bool hasTerrain)
		{
			if (hasTerrain)
			{
				if (_Terrain != null) return;

				BoundingBox bound = CollisionMaskHelper.GetBoundingBox(_viewport.Children);

				_Terrain = new PlaneVisual3D();
				_Terrain.BeginInit();
				_Terrain.EndInit();
				Designer3D.SetIsInteractive(_Terrain, false);

				MaterialGroup material = new MaterialGroup();
				Material diffuseMaterial = new DiffuseMaterial(Brushes.Black);
				Material emissiveMaterial = new EmissiveMaterial(new SolidColorBrush(Color.FromArgb(255, 100, 100, 100)));
				material.Children.Add(diffuseMaterial);
				material.Children.Add(emissiveMaterial);
				_Terrain.Material = material;
				// The back face gets a grey emissive brush with alpha 180, so it draws partly
				// transparent.
				emissiveMaterial = new EmissiveMaterial(new SolidColorBrush(Color.FromArgb(180, 100, 100, 100)));
				_Terrain.BackMaterial = emissiveMaterial;

				Transform3DGroup transform = new Transform3DGroup();
				RotateTransform3D rotateTransform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(-1, 0, 0), 90));
				ScaleTransform3D scaleTransform = new ScaleTransform3D(1000, 1000, 1);
				TranslateTransform3D translateTransform = new TranslateTransform3D(0, bound.Min.Y, 0);
				transform.Children.Add(scaleTransform);
				transform.Children.Add(rotateTransform);
				transform.Children.Add(translateTransform);
				_Terrain.Transform = transform;

				_viewport.Children.Add(_Terrain);

				Body terrainBody = new TerrainBody3D();
				World.SetBody(_Terrain, terrainBody);

				// Bodies are initialised again so the world picks up the new terrain body.
				_world.InitialiseBodies();
			}
			else
			{
				if (_Terrain != null)
				{
					_viewport.Children.Remove(_Terrain);
					World.DisposeBody(_Terrain);
					_Terrain = null;
				}
			}
		}
		private void menuViewShowNames_Click(object sender, EventArgs e)
		{
			_user.ShowNames = !_user.ShowNames;
			_user.Modified = true;

			_designer.ShowGizmos(GetGizmoTypes());
		}
		private void menuViewShowLocators_Click(object sender, EventArgs e)
		{
			_user.ShowLocators = !_user.ShowLocators;
			_user.Modified = true;

			_designer.ShowGizmos(GetGizmoTypes());
		}
		/// <summary>
		/// Disposes every light found in the viewport now; the item has no checked state.
		/// </summary>
		private void menuViewDissableSceneLights_Click(object sender, EventArgs e)
		{
			IList<Viewport3DHelper.FindResult<Light>> lights = Viewport3DHelper.FindAll<Light>(_viewport);

			foreach (Viewport3DHelper.FindResult<Light> light in lights)
			{
				Viewport3DHelper.Dispose(light.Visual);
			}
		}
		private void menuViewShowBodies_Click(object sender, EventArgs e)
		{
			_user.ShowBodies = !_user.ShowBodies;
			_user.Modified = true;

			_designer.ShowGizmos(GetGizmoTypes());
		}
		private void menuViewShowJoints_Click(object sender, EventArgs e)
		{
			_user.ShowJoints = !_user.ShowJoints;
			_user.Modified = true;

			_designer.ShowGizmos(GetGizmoTypes());
		}
		/// <summary>
		/// Off: detaches the designer's preview handlers, and removes and clears only the sources
		/// this control created, keeping borrowed ones. On: creates any missing source inside the
		/// control's Grid, hooks the designer, and shows an icon that toggles the device off when
		/// clicked.
		/// </summary>
		private void menuDynamicsInputDevice_Click(object sender, EventArgs e)
		{
			if (_inputDeviceImage != null)
			{
				if (_ownesKeyboardEvents == true)
				{
					((Grid)_control).Children.Remove(_keyboardEvents);
					_keyboardEvents.RemovePreviewHandler(_designer);
					_keyboardEvents = null;
				}
				else _keyboardEvents.RemovePreviewHandler(_designer);

				if (_ownesMouseEvents == true)
				{
					((Grid)_control).Children.Remove(_mouseEvents);
					_mouseEvents.RemovePreviewHandler(_designer);
					_mouseEvents = null;
				}
				else _mouseEvents.RemovePreviewHandler(_designer);

				_inputDeviceImage.MouseDown -= new System.Windows.Input.MouseButtonEventHandler(menuDynamicsInputDevice_Click);
				_designer.RemoveIcon(_inputDeviceImage);
				_inputDeviceImage = null;

				if (sender != null) _user.InputDeviceEnabled = false;
			}
			else
			{
				// A missing source is created in the loaded control, which must then be a Grid,
				// such as the one Wrap In Control makes; a plain 3D model has no control at all.
				if ((_keyboardEvents == null || _mouseEvents == null) && !(_control is Grid))
				{
					// The message appears only for a menu click; a restore from LoadDocument fails
					// silently.
					if (sender != null) MessageBox.Show("Can only route the input devices into a scene whose root is a \"Grid\".");
					return;
				}
				if (_keyboardEvents == null)
				{
					// A null source here should only happen when this control owns it, because
					// borrowed sources are assigned at load.
					Debug.Assert(_ownesKeyboardEvents == true, "Does not own Keyboard Device but \"_keyboardEvents\" null.");
					_keyboardEvents = new KeyboardEvents();
					((Grid)_control).Children.Add(_keyboardEvents);
				}
				_keyboardEvents.AddPreviewHandler(_designer);

				if (_mouseEvents == null)
				{
					Debug.Assert(_ownesMouseEvents == true, "Does not own Mouse Device but \"_mouseEvents\" null.");
					_mouseEvents = new MouseEvents();
					((Grid)_control).Children.Add(_mouseEvents);
				}
				_mouseEvents.AddPreviewHandler(_designer);

				_inputDeviceImage = _designer.AddIcon(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Files\\input_device-icon.png"));
				_inputDeviceImage.MouseDown += new System.Windows.Input.MouseButtonEventHandler(menuDynamicsInputDevice_Click);

				if (sender != null) _user.InputDeviceEnabled = true;
			}
		}
		private void menuViewShowCollisionGeometry_Click(object sender, EventArgs e)
		{
			_user.ShowCollisionGeometry = !_user.ShowCollisionGeometry;
			_user.Modified = true;

			_designer.ShowGizmos(GetGizmoTypes());
		}
	}
}
