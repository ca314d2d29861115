// Stand-in for ScottPlot.WpfPlot (ScottPlot 4.1): a control that owns one Plot, maps the mouse to
// plot units and raises AxesChanged when the plot's limits change while that event is enabled.
// It draws nothing.
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ScottPlot
{
    public class Configuration
    {
        public bool AxesChangedEventEnabled { get; set; } = true;
    }

    public class WpfPlot : UserControl
    {
        public Plot Plot { get; }

        public Configuration Configuration { get; } = new Configuration();

        public event EventHandler AxesChanged;

        public WpfPlot()
        {
            Plot = new Plot(() => ActualWidth, () => ActualHeight);
            Plot.LimitsChanged += () =>
            {
                if (Configuration.AxesChangedEventEnabled)
                {
                    AxesChanged?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public void Refresh(bool lowQuality = false)
        {
        }

        public (double x, double y) GetMouseCoordinates()
        {
            var position = Mouse.GetPosition(this);
            return (Plot.GetCoordinateX(position.X), Plot.GetCoordinateY(position.Y));
        }
    }
}
