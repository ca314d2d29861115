/*
 * Builds the newest-point marker as a horizontal row: a 12-pixel orange-red dot with a white rim,
 * followed by the title on a mostly opaque white label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GMap.NET.WindowsPresentation;

namespace QuaneRo.GIS.CustomMarkers
{
    /// <summary>
    /// The marker of the newest track point: a pin with its title ("lng, lat") beside it.
    /// </summary>
    public class MarkerAuto : UserControl
    {
        public MarkerAuto(Map map, GMapMarker marker, string name, string title)
        {
            // The name is kept only in Tag.
            Tag = name;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new Ellipse { Width = 12, Height = 12, Fill = Brushes.OrangeRed, Stroke = Brushes.White, StrokeThickness = 2 });
            panel.Children.Add(new Border
            {
                Margin = new Thickness(4, 0, 0, 0),
                Padding = new Thickness(3, 1, 3, 1),
                Background = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255)),
                Child = new TextBlock { Text = title, FontSize = 11 }
            });
            Content = panel;
            // Shifting up and left by half the 12-pixel dot puts the dot's centre, not its
            // top-left corner, on the marker position.
            Margin = new Thickness(-6, -6, 0, 0);
        }
    }
}
