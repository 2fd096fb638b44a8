/*
 * Converts ModelRotation values to and from text of the form "axis : angle". The axis is three
 * comma-separated numbers read by the Point3D converter, and the angle is a double. Deriving from
 * ExpandableObjectConverter lets a property grid also expand the rotation to show its own
 * properties beneath the text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media.Media3D;

namespace XamlEditor
{
    public class ModelRotationConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string strRotation = (value as string);
                // An empty string yields a new ModelRotation without any parsing.
                if (strRotation == "")
                    return new ModelRotation();

                // Only the first two parts are used. For "0,1,0 : 90" the axis text is "0,1,0 "
                // and the angle text is " 90". A blank part falls back to "0,0,0" or "0".
                string[] strValues = strRotation.Split(':');
                string strAxis = (strValues.Length >= 1 ? (strValues[0].Trim() != "" ? strValues[0] : "0,0,0") : "0,0,0");
                string strAngle = (strValues.Length >= 2 ? (strValues[1].Trim() != "" ? strValues[1] : "0") : "0");

                var axisConvert = TypeDescriptor.GetConverter(typeof(Point3D));
                Point3D axis = (Point3D) axisConvert.ConvertFromString(strAxis);

                ModelRotation rotation = new ModelRotation();
                rotation.Axis = axis;
                // double.Parse reads the angle with the current culture, not the culture argument,
                // and throws FormatException on text that is not a number.
                rotation.Angle = double.Parse(strAngle);

                return rotation;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }


        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A null rotation is written as an empty string, which ConvertFrom turns back into
                // a new ModelRotation.
                ModelRotation rotation = (ModelRotation)value;

                // The axis is written in the invariant culture, the one Point3D parses it back in.
                return (rotation != null ? rotation.Axis.ToString(CultureInfo.InvariantCulture) + " : " + rotation.Angle : "");
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
