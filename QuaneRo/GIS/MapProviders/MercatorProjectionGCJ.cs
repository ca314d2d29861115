/*
 * Converts between WGS-84 positions and pixel coordinates on a square Mercator map. It shifts
 * positions into and out of GCJ-02 so that WGS-84 fixes land on the right spot of the offset
 * tiles. FromLatLngToPixel applies WgsToGcj before projecting. FromPixelToLatLng unprojects and
 * then calls GcjToWgs, which inverts WgsToGcj by iteration because there is no closed form. The
 * offset comes from two fixed polynomial-and-sine series scaled onto the ellipsoid, and it is
 * skipped outside a rough latitude/longitude box.
 */
using System;
using GMap.NET;

namespace QuaneRo.GIS.MapProviders
{
    /// <summary>
    /// Mercator projection onto 256-pixel tiles whose positions are WGS-84. On the way to pixels a
    /// position inside China is moved by the GCJ-02 offset that the AMap tiles carry; on the way
    /// back the offset is removed again.
    /// </summary>
    public class MercatorProjectionGCJ : PureProjection
    {
        public static readonly MercatorProjectionGCJ Instance = new MercatorProjectionGCJ();

        private const int TileSize = 256;
        /// <summary>
        /// The latitude at which Mercator y reaches the map edge, which keeps the projected world
        /// square.
        /// </summary>
        private const double MinLatitude = -85.05112878;
        private const double MaxLatitude = 85.05112878;
        private const double MinLongitude = -180;
        private const double MaxLongitude = 180;
        // Krasovsky 1940 ellipsoid, which GCJ-02 is defined on.
        private const double SemiMajorAxis = 6378245.0;
        private const double EccentricitySquared = 0.00669342162296594323;

        public override GPoint FromLatLngToPixel(double lat, double lng, int zoom)
        {
            PointLatLng gcj = WgsToGcj(lat, lng);
            // Longitude becomes a 0..1 fraction across the map: -180 gives 0 and 0 gives 0.5.
            double x = (Clip(gcj.Lng, MinLongitude, MaxLongitude) + 180) / 360;
            double sinLatitude = Math.Sin(Clip(gcj.Lat, MinLatitude, MaxLatitude) * Math.PI / 180);
            // Mercator y as a 0..1 fraction from the top: latitude 0 gives ln(1) = 0 and so 0.5.
            double y = 0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI);
            // World width in pixels: 256 at zoom 0 and 2048 at zoom 3.
            long mapSize = (long)TileSize << zoom;
            // Adding 0.5 before truncating rounds to the nearest pixel, so (0, 0) at zoom 0 gives
            // 128.5 and pixel (128, 128); clipping keeps the result inside the map.
            return new GPoint((long)Clip(x * mapSize + 0.5, 0, mapSize - 1), (long)Clip(y * mapSize + 0.5, 0, mapSize - 1));
        }

        public override PointLatLng FromPixelToLatLng(long x, long y, int zoom)
        {
            double mapSize = (long)TileSize << zoom;
            double xx = Clip(x, 0, mapSize - 1) / mapSize - 0.5;
            double yy = 0.5 - Clip(y, 0, mapSize - 1) / mapSize;
            // Inverse Mercator: yy of 0 gives 90 - 360·atan(1)/π = 0 degrees.
            double lat = 90 - 360 * Math.Atan(Math.Exp(-yy * 2 * Math.PI)) / Math.PI;
            double lng = 360 * xx;
            return GcjToWgs(lat, lng);
        }

        /// <summary>
        /// WGS-84 to GCJ-02; a position outside China is returned unchanged.
        /// </summary>
        public static PointLatLng WgsToGcj(double lat, double lng)
        {
            if (OutOfChina(lat, lng))
            {
                return new PointLatLng(lat, lng);
            }
            double dLat = TransformLat(lng - 105.0, lat - 35.0);
            double dLng = TransformLng(lng - 105.0, lat - 35.0);
            double radLat = lat / 180.0 * Math.PI;
            double magic = 1 - EccentricitySquared * Math.Sin(radLat) * Math.Sin(radLat);
            double sqrtMagic = Math.Sqrt(magic);
            // Treats the series value as metres and turns it into degrees by the meridian radius
            // of curvature; the next line uses the parallel radius for longitude.
            dLat = dLat * 180.0 / (SemiMajorAxis * (1 - EccentricitySquared) / (magic * sqrtMagic) * Math.PI);
            dLng = dLng * 180.0 / (SemiMajorAxis / sqrtMagic * Math.Cos(radLat) * Math.PI);
            return new PointLatLng(lat + dLat, lng + dLng);
        }

        /// <summary>
        /// GCJ-02 back to WGS-84 by fixed-point iteration on WgsToGcj.
        /// </summary>
        public static PointLatLng GcjToWgs(double lat, double lng)
        {
            double wgsLat = lat, wgsLng = lng;
            // Each pass subtracts the forward error from the current guess. It stops once both
            // errors are below 1e-10 degrees, or after 30 passes.
            for (int i = 0; i < 30; i++)
            {
                PointLatLng gcj = WgsToGcj(wgsLat, wgsLng);
                double errLat = gcj.Lat - lat, errLng = gcj.Lng - lng;
                wgsLat -= errLat;
                wgsLng -= errLng;
                if (Math.Abs(errLat) < 1e-10 && Math.Abs(errLng) < 1e-10)
                {
                    break;
                }
            }
            return new PointLatLng(wgsLat, wgsLng);
        }

        private static bool OutOfChina(double lat, double lng)
        {
            // A plain latitude/longitude rectangle rather than a border outline.
            return lng < 72.004 || lng > 137.8347 || lat < 0.8293 || lat > 55.8271;
        }

        private static double TransformLat(double x, double y)
        {
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        private static double TransformLng(double x, double y)
        {
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }

        private static double Clip(double n, double minValue, double maxValue)
        {
            return Math.Min(Math.Max(n, minValue), maxValue);
        }
    }
}
