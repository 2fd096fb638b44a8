/*
 * Control that draws a string between two rectangles. Update gets an IStringLayoutStrategy
 * attached to the gizmo, with DefaultStringLayoutStratergy as the fallback type. It stores the
 * computed points in Points, then copies them into the template's start and end transforms and its
 * line. Parts are picked up in OnApplyTemplate, so before a template is applied Update only sets
 * Points, and any missing part is skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using AttachedServicesLib;
using Designer3DLib.DefaultServices;
using Designer3DLib.Services;

namespace Designer3DLib.Gizmos
{
    [TemplatePart(Name = "PART_Line", Type = typeof(Line))]
    [TemplatePart(Name = "PART_End", Type = typeof(TranslateTransform))]
    [TemplatePart(Name = "PART_Start", Type = typeof(TranslateTransform))]
    public class StringGizmo : Control, IStringGizmo
    {
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(LinePoints), typeof(StringGizmo), new PropertyMetadata(default(LinePoints)));
        TranslateTransform _PART_start;
        TranslateTransform _PART_end;
        Line _PART_line;

        static StringGizmo()
        {
            // Makes the control look up its default style keyed by StringGizmo's own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StringGizmo), new FrameworkPropertyMetadata(typeof(StringGizmo)));
        }

        public LinePoints Points
        {
            get { return (LinePoints)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A named part that is absent gives null and is skipped later; a part of another type
            // makes the cast throw.
            _PART_start = (TranslateTransform)GetTemplateChild("PART_Start");
            _PART_end = (TranslateTransform)GetTemplateChild("PART_End");
            _PART_line = (Line)GetTemplateChild("PART_Line");
        }

        public void Update(Rect desiredRect, Rect gizmoRect)
        {
            IStringLayoutStrategy layout = AttachedServices.GetService<IStringLayoutStrategy, DefaultStringLayoutStratergy>(this);
            Points = layout.GetPoints(desiredRect, gizmoRect);
            if (_PART_start != null)
            {
                _PART_start.X = Points.StartPoint.X;
                _PART_start.Y = Points.StartPoint.Y;
            }

            if (_PART_end != null)
            {
                _PART_end.X = Points.EndPoint.X;
                _PART_end.Y = Points.EndPoint.Y;
            }

            if (_PART_line != null)
            {
                _PART_line.X1 = Points.StartPoint.X;
                _PART_line.Y1 = Points.StartPoint.Y;
                _PART_line.X2 = Points.EndPoint.X;
                _PART_line.Y2 = Points.EndPoint.Y;
            }
        }
    }
}
