using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GMap.NET.WindowsPresentation;

namespace QuaneRo.GIS.CustomMarkers
{
    /// <summary>
    /// A round dot for a past track point, with its title as the tooltip.
    /// </summary>
    public class MarkerDot : UserControl
    {
        private readonly Ellipse dot = new Ellipse();
        private int pointSize = 3;
        private string pointColor = "#FF0000";

        public MarkerDot()
        {
            Content = dot;
            PointSize = pointSize;
            PointColor = pointColor;
        }

        public MarkerDot(Map map, GMapMarker marker, string name, string title, int pointSize, string pointColor) : this()
        {
            Tag = name;
            ToolTip = title;
            PointSize = pointSize;
            PointColor = pointColor;
        }

        public int PointSize
        {
            get { return pointSize; }
            set
            {
                pointSize = value;
                dot.Width = dot.Height = value;
                // The marker's position is its top-left corner, so the dot is centred on it.
                Margin = new System.Windows.Thickness(-value / 2.0, -value / 2.0, 0, 0);
            }
        }

        /// <summary>
        /// A colour name or #hex text; an unreadable one keeps the previous colour.
        /// </summary>
        public string PointColor
        {
            get { return pointColor; }
            set
            {
                try
                {
                    dot.Fill = (Brush)new BrushConverter().ConvertFromString(value);
                    pointColor = value;
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
