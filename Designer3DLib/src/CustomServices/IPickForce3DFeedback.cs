/*
 * Exposes two 3D point providers and one 3D vector provider, all read-only.
 */
namespace Designer3DLib.CustomServices
{
	using Designer3DLib.Services;

	public interface IPickForce3DFeedback
	{
		PointProvider3D BodyAttachmentPosition { get; }
		PointProvider3D SourcePosition { get; }
		VectorProvider3D NormalVector { get; }
	}
}
