/*
 * Mutable value type holding the start and end points of a 2D line.
 */
namespace Designer3DLib.Services
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using WPFLibrary;

    public struct LinePoints
    {
        public Point StartPoint;
        public Point EndPoint;

        public LinePoints(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }
    }
}
