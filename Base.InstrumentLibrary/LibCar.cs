using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Base.InstrumentLibrary
{
    /// <summary>
    /// A vehicle outline drawn with plain shapes and rotated about its centre by one angle in
    /// degrees.
    /// </summary>
    public abstract class LibCarView : UserControl
    {
        private readonly RotateTransform rotation = new RotateTransform();

        protected LibCarView(string outline, string detail)
        {
            var canvas = new Grid { Width = 100, Height = 100, RenderTransformOrigin = new Point(0.5, 0.5), RenderTransform = rotation };
            canvas.Children.Add(new Path { Data = Geometry.Parse(outline), Stroke = Brushes.White, StrokeThickness = 2, Fill = Brushes.SteelBlue });
            canvas.Children.Add(new Path { Data = Geometry.Parse(detail), Stroke = Brushes.White, StrokeThickness = 2 });
            Content = new Viewbox { Child = canvas };
        }

        protected double Angle
        {
            get { return rotation.Angle; }
            set { rotation.Angle = value; }
        }
    }

    /// <summary>
    /// Seen from the side; nose up is a positive pitch.
    /// </summary>
    public class LibCarSide : LibCarView
    {
        public LibCarSide() : base("M 5,60 L 5,45 L 25,42 L 38,30 L 70,30 L 85,44 L 95,46 L 95,60 Z",
            "M 15,66 A 8,8 0 1 1 31,66 A 8,8 0 1 1 15,66 M 69,66 A 8,8 0 1 1 85,66 A 8,8 0 1 1 69,66") { }

        public double Pitch { get => -Angle; set => Angle = -value; }
    }

    /// <summary>
    /// Seen from above, nose towards the top; rotated clockwise by the heading.
    /// </summary>
    public class LibCarTop : LibCarView
    {
        public LibCarTop() : base("M 35,10 Q 50,2 65,10 L 68,90 L 32,90 Z",
            "M 36,32 L 64,32 M 36,70 L 64,70") { }

        public double Yaw { get => Angle; set => Angle = value; }
    }

    /// <summary>
    /// Seen from behind; rotated by the roll.
    /// </summary>
    public class LibCarBack : LibCarView
    {
        public LibCarBack() : base("M 15,75 L 15,45 L 28,25 L 72,25 L 85,45 L 85,75 Z",
            "M 18,75 L 18,85 L 30,85 L 30,75 M 70,75 L 70,85 L 82,85 L 82,75 M 30,33 L 70,33 L 78,45 L 22,45 Z") { }

        public double Roll { get => Angle; set => Angle = value; }
    }
}
