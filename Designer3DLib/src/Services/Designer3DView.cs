/*
 * Declares overlay hosts that hold gizmos and enumerate them, with add, remove, clear and update
 * calls; the 3D host also carries a viewport and narrows AddGizmo to 3D gizmos.
 */
using Designer3DLib.Services;
using System.Collections.Generic;
using WPFLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media.Effects;

namespace Designer3DLib.Services
{
	public interface IOverlayHost : IDesignerOverlay, IEnumerable<IGizmo>
	{
		T AddGizmo<T>(T gizmo, params object[] services)
			where T : IGizmo;

		void RemoveGizmo(IGizmo gizmo);

		void Clear();

		void Update();
	}

	public interface IOverlay2DHost : IOverlayHost
	{
	}

	public interface IOverlay3DHost : IViewport3DAttachment, IOverlayHost, IEnumerable<IGizmo3D>
	{
		new T AddGizmo<T>(T gizmo, params object[] services)
			where T : IGizmo3D;
	}
}
