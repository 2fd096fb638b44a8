/*
 * Declares two attachment contracts: one returns a camera for a given source camera and clears a
 * camera, the other applies a selection and its selected state onto a dependency object.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace Designer3DLib.Services
{
	#region ICameraAttachmentProvider

	public interface ICameraAttachmentProvider
	{
		Camera GetAttachedCamera(Camera sourceCamera);
		void ClearAttachedCamera(Camera destCamera);
	}

	#endregion

	#region ISelectionAttachment
	public interface ISelectionAttachment
	{
		void AttachSelection(DependencyObject onto, object selection, bool selected);
	}
	#endregion
}
