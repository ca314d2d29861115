// Stand-in for ScottPlot.Plottable.SignalPlot (ScottPlot 4.1): an evenly spaced series with its
// label, colour and the last index to show.
namespace ScottPlot.Plottable
{
    public class SignalPlot
    {
        public double[] Ys { get; }

        public int MaxRenderIndex { get; set; }

        public string Label { get; set; }

        public System.Drawing.Color Color { get; set; }

        public SignalPlot(double[] ys)
        {
            Ys = ys;
            MaxRenderIndex = ys.Length - 1;
        }
    }
}
