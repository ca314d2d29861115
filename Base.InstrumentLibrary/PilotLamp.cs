/*
 * A grey round lamp with a dim-grey one-pixel rim that fills the control; no member changes its
 * colour.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Base.InstrumentLibrary
{
    /// <summary>
    /// A small round status lamp.
    /// </summary>
    public class PilotLamp : UserControl
    {
        public PilotLamp()
        {
            Content = new Ellipse { Fill = Brushes.Gray, Stroke = Brushes.DimGray, StrokeThickness = 1 };
        }
    }
}
