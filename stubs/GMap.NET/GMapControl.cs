// Stand-in for GMap.NET.WindowsPresentation: the map control keeps its provider, zoom, centre
// and markers and converts between positions and control pixels through the provider's
// projection; it downloads and draws no tiles.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GMap.NET.Internals;
using GMap.NET.MapProviders;

namespace GMap.NET.WindowsPresentation
{
    public delegate void MapZoomChanged();

    public class GMapMarker
    {
        public PointLatLng Position { get; set; }

        public UIElement Shape { get; set; }

        public object Tag { get; set; }

        public int ZIndex { get; set; }

        public GMapMarker(PointLatLng pos)
        {
            Position = pos;
        }
    }

    public class GMapRoute : GMapMarker
    {
        public List<PointLatLng> Points { get; }

        public GMapRoute(IEnumerable<PointLatLng> points) : base(default(PointLatLng))
        {
            Points = new List<PointLatLng>(points);
            if (Points.Count > 0)
            {
                Position = Points[0];
            }
        }
    }

    public class GMapControl : UserControl, IDisposable
    {
        private double zoom;

        public TileManager Manager { get; } = new TileManager();

        public string CacheLocation { get; set; }

        public GMapProvider MapProvider { get; set; } = GMapProviders.EmptyProvider;

        public int MinZoom { get; set; } = 2;

        public int MaxZoom { get; set; } = 17;

        public bool ShowCenter { get; set; } = true;

        public MouseButton DragButton { get; set; } = MouseButton.Right;

        public PointLatLng Position { get; set; }

        public ObservableCollection<GMapMarker> Markers { get; } = new ObservableCollection<GMapMarker>();

        public event MapZoomChanged OnMapZoomChanged;

        public double Zoom
        {
            get { return zoom; }
            set
            {
                double clamped = Math.Max(MinZoom, Math.Min(MaxZoom, value));
                if (clamped != zoom)
                {
                    zoom = clamped;
                    OnMapZoomChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Control pixel of a position: its map pixel less the map pixel of the centre, plus half
        /// the control's size.
        /// </summary>
        public GPoint FromLatLngToLocal(PointLatLng point)
        {
            PureProjection projection = MapProvider?.Projection;
            if (projection == null)
            {
                return new GPoint();
            }
            GPoint p = projection.FromLatLngToPixel(point.Lat, point.Lng, (int)Zoom);
            GPoint c = projection.FromLatLngToPixel(Position.Lat, Position.Lng, (int)Zoom);
            return new GPoint(p.X - c.X + (long)(ActualWidth / 2), p.Y - c.Y + (long)(ActualHeight / 2));
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            PureProjection projection = MapProvider?.Projection;
            if (projection == null)
            {
                return Position;
            }
            GPoint c = projection.FromLatLngToPixel(Position.Lat, Position.Lng, (int)Zoom);
            return projection.FromPixelToLatLng(c.X + x - (long)(ActualWidth / 2), c.Y + y - (long)(ActualHeight / 2), (int)Zoom);
        }

        public void Dispose()
        {
            // Only the markers are cleared; GMap.NET's control also stops its tile loading when
            // disposed.
            Markers.Clear();
        }
    }
}
