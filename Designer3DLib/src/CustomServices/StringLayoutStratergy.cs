/*
 * Lays out a string from the centre of startRect to the nearest point of endRect by clamping each
 * axis to endRect's extent. For example, a start centre of (5,5) and an end rect with Left 20, Top
 * 0 and Bottom 30 give X = 20 and Y = 5 (inside the vertical range). A centre inside endRect gives
 * an end point equal to the start.
 */
using System.Windows;
using Designer3DLib.Gizmos;
using Designer3DLib.Services;

namespace Designer3DLib.CustomServices
{
    public class StringLayoutStratergy : DependencyObject, IStringLayoutStrategy
    {
        public LinePoints GetPoints(Rect startRect, Rect endRect)
        {
            LinePoints layoutData = new LinePoints();
            layoutData.StartPoint = new Point(startRect.X + startRect.Width / 2, startRect.Y + startRect.Height / 2);
            if (endRect.Left > layoutData.StartPoint.X)
                layoutData.EndPoint.X = endRect.Left;
            else
                if (endRect.Right < layoutData.StartPoint.X)
                    layoutData.EndPoint.X = endRect.Right;
                else
                    layoutData.EndPoint.X = layoutData.StartPoint.X;
            if (endRect.Top > layoutData.StartPoint.Y)
                layoutData.EndPoint.Y = endRect.Top;
            else
                if (endRect.Bottom < layoutData.StartPoint.Y)
                    layoutData.EndPoint.Y = endRect.Bottom;
                else
                    layoutData.EndPoint.Y = layoutData.StartPoint.Y;
            return layoutData;
        }
    }
}
