/*
 * Supplies three GMap.NET tile providers for AMap road, satellite and hybrid views, each exposed
 * as a single static Instance with its own id and name. All of them build tile addresses through
 * one helper that combines a server family and a style query, then fetch the image over HTTP. The
 * hybrid view stacks the satellite provider under its own label tiles.
 */
using System;
using GMap.NET;
using GMap.NET.MapProviders;

namespace QuaneRo.GIS.MapProviders
{
    /// <summary>
    /// 高德地图 road map.
    /// </summary>
    public class AMapProvider : AMapProviderBase
    {
        public static readonly AMapProvider Instance = new AMapProvider();

        public override Guid Id { get; } = new Guid("5A1E4C7B-8F1D-4F3B-9A61-0D2C7A3B1E01");

        public override string Name { get; } = "AMap";

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            return GetTileImageUsingHttp(TileUrl("webrd", "lang=zh_cn&size=1&scale=1&style=8", pos, zoom));
        }

        /// <summary>
        /// Tile address on one of the four AMap tile servers of the given family.
        /// </summary>
        internal static string TileUrl(string server, string style, GPoint pos, int zoom)
        {
            // Tiles are spread over four hosts by (x + y) mod 4 + 1; x=3, y=6 gives 9 mod 4 + 1 =
            // 2, so the host is webrd02.
            return string.Format("http://{0}0{1}.is.autonavi.com/appmaptile?{2}&x={3}&y={4}&z={5}", server, (pos.X + pos.Y) % 4 + 1, style, pos.X, pos.Y, zoom);
        }
    }

    /// <summary>
    /// 高德地图 satellite imagery.
    /// </summary>
    public class AMapSateliteProvider : AMapProviderBase
    {
        public static readonly AMapSateliteProvider Instance = new AMapSateliteProvider();

        public override Guid Id { get; } = new Guid("5A1E4C7B-8F1D-4F3B-9A61-0D2C7A3B1E02");

        public override string Name { get; } = "AMapSatelite";

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            return GetTileImageUsingHttp(AMapProvider.TileUrl("webst", "style=6", pos, zoom));
        }
    }

    /// <summary>
    /// 高德地图 satellite imagery with the road-net label layer drawn over it.
    /// </summary>
    public class AMapHybirdProvider : AMapProviderBase
    {
        public static readonly AMapHybirdProvider Instance = new AMapHybirdProvider();

        private GMapProvider[] overlays;

        public override Guid Id { get; } = new Guid("5A1E4C7B-8F1D-4F3B-9A61-0D2C7A3B1E03");

        public override string Name { get; } = "AMapHybird";

        /// <summary>
        /// Built on first use, with the satellite provider first and this provider's label tiles
        /// second, so the labels come from GetTileImage below.
        /// </summary>
        public override GMapProvider[] Overlays => overlays ?? (overlays = new GMapProvider[] { AMapSateliteProvider.Instance, this });

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            return GetTileImageUsingHttp(AMapProvider.TileUrl("webst", "style=8", pos, zoom));
        }
    }
}
