// Stand-in for ScottPlot.Plot (ScottPlot 4.1): holds the signals and the axis limits and maps
// between plot units and pixels of the owning control. It renders nothing.
using System;
using System.Collections.Generic;
using ScottPlot.Plottable;

namespace ScottPlot
{
    public struct AxisLimits
    {
        public double XMin, XMax, YMin, YMax;

        public AxisLimits(double xMin, double xMax, double yMin, double yMax)
        {
            XMin = xMin;
            XMax = xMax;
            YMin = yMin;
            YMax = yMax;
        }
    }

    public class Legend
    {
        public float FontSize { get; set; } = 12;
    }

    public class Plot
    {
        private readonly Func<double> width;
        private readonly Func<double> height;
        private readonly List<SignalPlot> signals = new List<SignalPlot>();
        private readonly Legend legend = new Legend();
        private AxisLimits limits = new AxisLimits(-10, 10, -10, 10);
        private string title = string.Empty;

        internal event Action LimitsChanged;

        internal Plot(Func<double> width, Func<double> height)
        {
            this.width = width;
            this.height = height;
        }

        public void Title(string label)
        {
            title = label;
        }

        public void Clear()
        {
            signals.Clear();
        }

        public SignalPlot AddSignal(double[] ys)
        {
            var signal = new SignalPlot(ys);
            signals.Add(signal);
            return signal;
        }

        public Legend Legend()
        {
            return legend;
        }

        /// <summary>
        /// Both axis indexes are ignored because this stub keeps a single pair of axes; ScottPlot
        /// returns the limits of the axes the indexes name.
        /// </summary>
        public AxisLimits GetAxisLimits(int xAxisIndex = 0, int yAxisIndex = 0)
        {
            return limits;
        }

        public void SetAxisLimits(double xMin, double xMax, double yMin, double yMax)
        {
            SetLimits(new AxisLimits(xMin, xMax, yMin, yMax));
        }

        public void SetAxisLimitsX(double xMin, double xMax)
        {
            SetLimits(new AxisLimits(xMin, xMax, limits.YMin, limits.YMax));
        }

        public void SetAxisLimitsY(double yMin, double yMax)
        {
            SetLimits(new AxisLimits(limits.XMin, limits.XMax, yMin, yMax));
        }

        /// <summary>
        /// Pixels here span the whole control, with no margins for axis labels, unlike ScottPlot,
        /// whose data area sits inside such margins.
        /// </summary>
        public double GetPixelX(double x)
        {
            return (x - limits.XMin) / Span(limits.XMin, limits.XMax) * width();
        }

        public double GetPixelY(double y)
        {
            return (limits.YMax - y) / Span(limits.YMin, limits.YMax) * height();
        }

        internal double GetCoordinateX(double pixelX)
        {
            return limits.XMin + pixelX / Math.Max(width(), 1) * Span(limits.XMin, limits.XMax);
        }

        internal double GetCoordinateY(double pixelY)
        {
            return limits.YMax - pixelY / Math.Max(height(), 1) * Span(limits.YMin, limits.YMax);
        }

        private void SetLimits(AxisLimits value)
        {
            bool changed = !value.Equals(limits);
            limits = value;
            if (changed)
            {
                LimitsChanged?.Invoke();
            }
        }

        private static double Span(double min, double max)
        {
            return max - min == 0 ? 1 : max - min;
        }
    }
}
