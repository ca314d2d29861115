/*
 * Base for map tile providers that lifts the zoom limit, sets a fixed referer, uses itself as its
 * only overlay and projects through the GCJ-02 Mercator projection.
 */
using GMap.NET;
using GMap.NET.Internals;
using GMap.NET.MapProviders;

namespace QuaneRo.GIS.MapProviders
{
    /// <summary>
    /// 高德地图服务提供器 操作库 
    /// </summary>
    public abstract class AMapProviderBase : GMapProvider
    {
        /// <summary>
        /// Built lazily by Overlays and then reused.
        /// </summary>
        private GMapProvider[] overlays;
        public AMapProviderBase()
        {
            // A null MaxZoom puts no upper limit on zooming.
            MaxZoom = null;//不限制缩放

            RefererUrl = "http://www.amap.com/";
        }

        #region GMapProvider 成员
        public override GMapProvider[] Overlays
        {
            get
            {
                // The one-element array holding this provider is created on first access and
                // returned on every later call.
                if (overlays == null)
                {
                    overlays = new GMapProvider[] { this };
                }
                return overlays;
            }
        }

        public override PureProjection Projection
        {
            get
            {
                // Tiles use GCJ-02 coordinates; this projection moves WGS-84 positions onto them.
                return MercatorProjectionGCJ.Instance;
            }
        }
        #endregion
    }
}
