/*
 * Describes a model rotation as an angle about an axis, edited through a custom type converter;
 * IsEmpty is true when the angle is zero or the axis is the origin.
 */
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace XamlEditor
{
	[System.ComponentModel.TypeConverter(typeof(ModelRotationConverter))]
	public class ModelRotation
	{
		public double Angle {get; set;}
		public Point3D Axis {get; set;}

		[System.ComponentModel.Browsable(false)]
		[XmlIgnore]
		public bool IsEmpty
		{
			get
			{
				return (Angle == 0 || Axis == default(Point3D));
			}
		}

		public ModelRotation()
		{

		}

	}
}
