// Stand-in for the Blend SDK Arc shape: draws the ring segment from StartAngle to EndAngle
// (degrees, 0 at the top, clockwise) inside its bounds, ArcThickness wide in pixels or as a
// fraction of the radius.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Expression.Drawing.Core
{
    public enum UnitType
    {
        Pixel,
        Percent
    }

    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register("ArcThickness", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register("ArcThicknessUnit", typeof(UnitType), typeof(Arc),
            new FrameworkPropertyMetadata(UnitType.Pixel, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle { get => (double)GetValue(StartAngleProperty); set => SetValue(StartAngleProperty, value); }
        public double EndAngle { get => (double)GetValue(EndAngleProperty); set => SetValue(EndAngleProperty, value); }
        public double ArcThickness { get => (double)GetValue(ArcThicknessProperty); set => SetValue(ArcThicknessProperty, value); }
        public UnitType ArcThicknessUnit { get => (UnitType)GetValue(ArcThicknessUnitProperty); set => SetValue(ArcThicknessUnitProperty, value); }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width, double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double rx = RenderSize.Width / 2, ry = RenderSize.Height / 2;
                double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * Math.Min(rx, ry) : ArcThickness;
                thickness = Math.Max(0, Math.Min(thickness, Math.Min(rx, ry)));
                List<Point> outer = ArcPoints(rx, ry, 0);
                var figure = new PathFigure { StartPoint = outer[0] };
                figure.Segments.Add(new PolyLineSegment(outer, true));
                if (thickness > 0)
                {
                    List<Point> inner = ArcPoints(rx, ry, thickness);
                    inner.Reverse();
                    figure.Segments.Add(new PolyLineSegment(inner, true));
                    figure.IsClosed = true;
                }
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private List<Point> ArcPoints(double rx, double ry, double inset)
        {
            var points = new List<Point>();
            int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(EndAngle - StartAngle) / 2));
            for (int i = 0; i <= steps; i++)
            {
                double a = (StartAngle + (EndAngle - StartAngle) * i / steps) * Math.PI / 180;
                points.Add(new Point(rx + (rx - inset) * Math.Sin(a), ry - (ry - inset) * Math.Cos(a)));
            }
            return points;
        }
    }
}
