// Stand-in for GMap.NET's map providers: a provider names its tiles, their projection and the
// overlays drawn over them. No network is reached here, so a tile download yields nothing.
using System;

namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
        public static LanguageType Language { get; set; } = LanguageType.ChineseSimplified;

        public int? MaxZoom { get; set; }

        public string RefererUrl { get; set; }

        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract PureProjection Projection { get; }

        public abstract GMapProvider[] Overlays { get; }

        public abstract PureImage GetTileImage(GPoint pos, int zoom);

        /// <summary>
        /// Would download the tile at url; there is no network here, so it returns null.
        /// </summary>
        protected PureImage GetTileImageUsingHttp(string url)
        {
            return null;
        }
    }

    public static class GMapProviders
    {
        public static readonly GMapProvider EmptyProvider = new EmptyProvider();
    }

    /// <summary>
    /// A provider with no tiles and no projection.
    /// </summary>
    public class EmptyProvider : GMapProvider
    {
        private GMapProvider[] overlays;

        public override Guid Id => Guid.Empty;

        public override string Name => "None";

        public override PureProjection Projection => null;

        public override GMapProvider[] Overlays => overlays ?? (overlays = new GMapProvider[] { this });

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            return null;
        }
    }
}
