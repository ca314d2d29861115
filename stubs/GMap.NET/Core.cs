// Stand-in for GMap.NET's core types: positions, pixels, the access mode, the tile projection
// and the image a provider returns.
namespace GMap.NET
{
    public struct PointLatLng
    {
        public double Lat { get; set; }
        public double Lng { get; set; }

        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }
    }

    public struct GPoint
    {
        public long X { get; set; }
        public long Y { get; set; }

        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    public enum AccessMode
    {
        ServerOnly,
        ServerAndCache,
        CacheOnly
    }

    public enum LanguageType
    {
        ChineseSimplified,
        ChineseTraditional,
        English
    }

    /// <summary>
    /// Maps latitude/longitude to whole-map pixels at a zoom level and back.
    /// </summary>
    public abstract class PureProjection
    {
        public abstract GPoint FromLatLngToPixel(double lat, double lng, int zoom);

        public abstract PointLatLng FromPixelToLatLng(long x, long y, int zoom);
    }

    /// <summary>
    /// A tile image as a provider fetched it.
    /// </summary>
    public class PureImage
    {
        public byte[] Data { get; set; }
    }
}

namespace GMap.NET.Internals
{
    /// <summary>
    /// How a map control gets its tiles.
    /// </summary>
    public class TileManager
    {
        public AccessMode Mode { get; set; } = AccessMode.ServerAndCache;
    }
}
