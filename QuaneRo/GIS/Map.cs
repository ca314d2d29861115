/*
 * Adds a public ElapsedMilliseconds field to the GMap.NET WPF map control.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace QuaneRo.GIS
{
    public class Map : GMapControl
    {
        public long ElapsedMilliseconds;
    }
}
