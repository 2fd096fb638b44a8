// Stand-in for the WPF helper library (assembly WPFLibrary): converter between a direction and the
// rotation that turns +Z onto it.
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace WPFLibrary.Converters
{
    public class DirectionToZTransform3DConverter : IValueConverter
    {
        /// <summary>
        /// Vector3D direction to the Transform3D that turns +Z onto it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new RotateTransform3D(new QuaternionRotation3D(MatrixHelper.GetZRotation((Vector3D)value)));
        }

        /// <summary>
        /// Transform3D to the direction it turns +Z onto.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Transform3D)value).Value.Transform(MatrixHelper.ZAxis);
        }
    }
}
