/*
 * Holds one user's view state for a project: the camera, the window size, which kinds of scene
 * items are shown and which view is current. XmlSerializer leaves out properties marked
 * DefaultValue when they equal that value. The simulation and input-device flags are marked
 * XmlIgnore, so they are runtime-only and come back false after loading.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace XamlEditor
{
    [Serializable]
	public class ProjectUser
	{
		#region Constructors

		/// <summary>
		/// XmlSerializer runs this constructor before it reads, so a value left out because it
		/// matched its DefaultValue keeps what is set here. The constructor values and the
		/// DefaultValue attributes must therefore agree.
		/// </summary>
		public ProjectUser()
		{
			// set default camera
			this.Camera = new UserCamera(Designer3DLib.Designer3D.DefaultPosition, Designer3DLib.Designer3D.DefaultLookDirection, Designer3DLib.Designer3D.DefaultUpDirection);

			this.ShowGizmos = true;
			this.ShowBodies = true;
			this.ShowJoints = true;
			this.ShowNames = true;
			this.ShowLocators = true;
		    this.ShowCollisionGeometry = true;
			this.CurrentView = CurrentView.Source;
		}

		#endregion

		private CurrentView m_currentView = CurrentView.Source;
		private bool m_Modified = false;
		private bool m_ShowLocators = true;
		private bool m_ShowNames = true;
		private bool m_ShowJoints = true;
		private bool m_ShowBodies = true;
		private bool m_ShowGizmos = true;
		/// <summary>
		/// Stays null until the constructor assigns the default camera.
		/// </summary>
		private UserCamera m_Camera = null;
		private Size m_WindowSize = new Size();
		private bool m_SimulateEnabled = false;
		private bool m_InputDeviceEnabled = false;
        private bool m_ShowCollisionGeometry = true;

		[DefaultValue(CurrentView.Source)]
		public CurrentView CurrentView
		{
			get { return this.m_currentView; }
			set { this.m_currentView = value; }
		}

		/// <summary>
		/// Has neither DefaultValue nor XmlIgnore, so it is written on every save.
		/// </summary>
		public bool Modified
		{
			get { return this.m_Modified; }
			set { this.m_Modified = value; }
		}

		[DefaultValue(true)]
		public bool ShowLocators
		{
			get { return this.m_ShowLocators; }
			set { this.m_ShowLocators = value; }
		}

		[DefaultValue(true)]
		public bool ShowNames
		{
			get { return this.m_ShowNames; }
			set { this.m_ShowNames = value; }
		}

		[DefaultValue(true)]
		public bool ShowJoints
		{
			get { return this.m_ShowJoints; }
			set { this.m_ShowJoints = value; }
		}

		[DefaultValue(true)]
		public bool ShowBodies
		{
			get { return this.m_ShowBodies; }
			set { this.m_ShowBodies = value; }
		}

		[DefaultValue(true)]
		public bool ShowGizmos
		{
			get { return this.m_ShowGizmos; }
			set { this.m_ShowGizmos = value; }
		}

		/// <summary>
		/// Browsable(false) keeps the camera and the window size out of a property grid, while they
		/// are still serialized.
		/// </summary>
		[Browsable(false)]
		public UserCamera Camera
		{
			get { return this.m_Camera; }
			set { this.m_Camera = value; }
		}

		[Browsable(false)]
		public Size WindowSize
		{
			get { return this.m_WindowSize; }
			set { this.m_WindowSize = value; }
		}

		[XmlIgnore]
		public bool SimulateEnabled
		{
			get { return this.m_SimulateEnabled; }
			set { this.m_SimulateEnabled = value; }
		}

		[XmlIgnore]
		public bool InputDeviceEnabled
		{
			get { return this.m_InputDeviceEnabled; }
			set { this.m_InputDeviceEnabled = value; }
		}


        [DefaultValue(true)]
        public bool ShowCollisionGeometry
        {
            get { return this.m_ShowCollisionGeometry; }
            set { this.m_ShowCollisionGeometry = value; }
        }

	}
}
