/*
 * Manages markers and route lines on the map held in MyMap, which callers usually reach through
 * one shared instance. Points become labelled markers with rising z-indices and a layer record.
 * AddRoute appends a position to drawingList, turns the previous head marker into a small dot, and
 * splits the list at lowerNum and upperNum into three polylines. ShowRoute draws these with
 * thickness, colour and dash pattern taken from SysConfig. Markers are found only by their Tag
 * string, so a name identifies every marker that carries it. Map calls are skipped while MyMap is
 * null.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;
using QuaneRo.GIS.CustomMarkers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Base.BLL;

namespace QuaneRo.GIS
{
    public class MarkerHelper
    {
        #region vars
        readonly DoubleCollection DefaultDashArray = new DoubleCollection() { 0.0, 1.0 };
        /// <summary>
        /// Highest z-index handed out so far; it starts at 10000 so new points stack above routes
        /// drawn at low z-indices.
        /// </summary>
        public int ZCount
        {
            get
            {
                return zcount;
            }
        }
        private int zcount = 10000;
        /// <summary>
        /// Shared configuration that supplies line thickness, colour and dash settings and dot size
        /// and colour.
        /// </summary>
        Base.BLL.SysConfig cfg = Base.BLL.SysConfig.GetInstence();

        /// <summary>
        /// Target map; may be null, in which case markers are built but never shown.
        /// </summary>
        public Map MyMap;
        int CurIdx = 1;
        public List<LayerManager> layerManagers = new List<LayerManager>();
        /// <summary>
        /// Route positions in drawing order; AddRoute reads index ranges of it to build the three
        /// lines.
        /// </summary>
        public List<PointLatLng> drawingList = new List<PointLatLng>();

        GMapRoute currentRoute;
        /// <summary>
        /// 临时图层
        /// </summary>
        public LayerManager currentLayer;

        /// <summary>
        /// Buffers for the segments below lowerNum, between the two limits and above upperNum;
        /// AddRoute clears and refills them on every call.
        /// </summary>
        private List<PointLatLng> LineData1 = new List<PointLatLng>();
        private List<PointLatLng> LineData2 = new List<PointLatLng>();
        private List<PointLatLng> LineData3 = new List<PointLatLng>();
        #endregion
        #region 方法
        public MarkerHelper()
        {
        }

        private static MarkerHelper _markerHelper = null;//单例方式
        /// <summary>
        /// Creates the instance on first call and returns that same object afterwards; the public
        /// constructor can still make separate instances.
        /// </summary>
        public static MarkerHelper GetInstence()
        {
            if (_markerHelper == null)
            {
                _markerHelper = new MarkerHelper();
            }
            return _markerHelper;
        }

        /// <summary>
        /// Removes every marker, routes included, and empties drawingList, but leaves layerManagers
        /// and zcount as they are.
        /// </summary>
        public void Clear()
        {
            if (MyMap != null)
                MyMap.Markers.Clear();
            drawingList.Clear();
        }

        #region 点操作
        /// <summary>
        /// Adds a labelled marker at the next z-index and makes a new LayerManager for it the
        /// current layer, which GetZIndex later reads.
        /// </summary>
        public void AddPoint(PointLatLng point, string name = "")
        {
            if (string.IsNullOrWhiteSpace(name)) name = GetPointName();
            var marker = CreatePoint(point, name);
            marker.ZIndex = GetNewZIndex();

            if (MyMap != null)
            {
                MyMap.Markers.Add(marker);
            }

            currentLayer = new LayerManager(layerManagers, new List<GMapMarker>() { marker }, EnumHelper.ShapeLayer.Point, "");
            currentLayer.Name = name;
        }

        /// <summary>
        /// 添加普通圆点，用于绘制路线
        /// </summary>
        /// <param name="point"></param>
        /// <param name="name"></param>
        public void AddDotPoint(PointLatLng point, string name = "")
        {
            if (string.IsNullOrWhiteSpace(name)) name = GetPointName();
            var marker = CreateDotPoint(point, name);
            marker.ZIndex = GetNewZIndex();

            if (MyMap != null)
            {
                MyMap.Markers.Add(marker);
            }
        }

        /// <summary>
        /// 添加作业点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="curIdx"></param>
        public void AddRoute(PointLatLng point, int curIdx = 0, int lowerNum = 0, int upperNum = 0)
        {
            try
            {
                const string pointStr = "Point";
                int delCnt = 0;
                if (curIdx == 0)
                {
                    curIdx = GetNewPointIndex();
                }
                // The index has already been chosen at this point, so a skipped 0,0 position still
                // used up a number.
                if (point.Lat == 0 && point.Lng == 0)
                {
                    return;
                }
                // The previous head "Point-(n-1)" is replaced by a dot at the last stored
                // position, so only the newest point keeps the full labelled marker.
                if (curIdx > 0 && drawingList.Count > 0)
                {
                    RemoveMarkerByName(pointStr + "-" + (curIdx - 1));
                    AddDotPoint(drawingList[drawingList.Count - 1], pointStr + "-" + (curIdx - 1));
                }
                // Positions are stored only while a map is attached.
                if (MyMap != null)
                {
                    drawingList.Add(point);
                }
                AddPoint(point, pointStr + "-" + curIdx);

                // delCnt counts point numbers that have no stored position. For example, curIdx 12
                // with 10 stored points gives delCnt 2, so point number k sits at list index k -
                // delCnt - 1.
                if (curIdx > drawingList.Count) delCnt = curIdx - drawingList.Count;

                LineData1.Clear();
                LineData2.Clear();
                LineData3.Clear();

                //下限
                if (delCnt <= lowerNum)
                {
                    // Line1 covers the first lowerNum points, or every point so far while fewer
                    // exist.
                    if (curIdx >= lowerNum)
                        LineData1.AddRange(drawingList.GetRange(0, lowerNum - delCnt));
                    else
                        LineData1.AddRange(drawingList.GetRange(0, (curIdx - delCnt)));
                }

                //上下限
                if (delCnt <= upperNum && curIdx >= lowerNum)
                {
                    // Line 2 starts at point lowerNum to join line 1, but not before the first
                    // point, and ends at point upperNum, where line 3 starts.
                    int start = Math.Max(lowerNum - delCnt - 1, 0);
                    // With lowerNum 3, upperNum 6, curIdx 8 and delCnt 0, start is 2 and
                    // GetRange(2, 4) takes indices 2 to 5. With curIdx 5, it takes indices 2 to 4.
                    if (curIdx >= upperNum)
                        LineData2.AddRange(drawingList.GetRange(start, upperNum - delCnt - start));
                    else if (delCnt > lowerNum)
                        LineData2.AddRange(drawingList.GetRange(0, curIdx - delCnt));
                    else
                        LineData2.AddRange(drawingList.GetRange(start, curIdx - delCnt - start));
                }

                //上限
                if (curIdx >= upperNum)
                {
                    // Line3 starts at the upperNum point, so neighbouring lines share an end
                    // point. For example, upperNum 6 and curIdx 8 take indices 5 to 7. With the
                    // default limits of 0, the whole route falls into Line3 and the other two
                    // lines are empty.
                    if (delCnt >= upperNum)
                        LineData3.AddRange(drawingList.GetRange(0, curIdx - delCnt));
                    else
                        LineData3.AddRange(drawingList.GetRange(upperNum - delCnt - 1, curIdx - upperNum + 1));
                }

                // ShowRoute replaces any existing route with the same name, so an empty list
                // removes that line from the map.
                ShowRoute(LineData1, "Line1");
                ShowRoute(LineData2, "Line2");
                ShowRoute(LineData3, "Line3");
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region 画线
        DoubleCollection GetDashStyle(int idx = 1)
        {
            DoubleCollection dash = new DoubleCollection();
            string strDashStyle = String.Empty;
            switch (idx)
            {
                case 1:
                    strDashStyle = cfg.MapLineDashStyle;
                    break;
                case 2:
                    strDashStyle = cfg.MapLineDashStyle2;
                    break;
                case 3:
                    strDashStyle = cfg.MapLineDashStyle3;
                    break;
                default:
                    strDashStyle = cfg.MapLineDashStyle;
                    break;
            }
            switch (strDashStyle)
            {
                case "0":
                    dash = new DoubleCollection() { 1.0, 0.0 };
                    break;
                case "1":
                    dash = new DoubleCollection() { 1, 3 };
                    break;
                case "2":
                    dash = new DoubleCollection() { 3.0, 3.0 };
                    break;
                case "3":
                    dash = new DoubleCollection() { 5, 2, 2, 2 };
                    break;
                case "4":
                    dash = new DoubleCollection() { 8, 4, 4, 4 };
                    break;
                case "5":
                    break;
                default:
                    dash = null;
                    break;
            }
            return dash;
        }
        /// <summary>
        /// Returns the ZIndex of the last entry in currentLayer's gMapMarkers. It returns 1 when
        /// there is no current layer, and 0 when that value is null or reading it throws.
        /// </summary>
        private int GetZIndex()
        {
            try
            {
                if (currentLayer == null)
                {
                    return 1;
                }
                var mak = currentLayer.gMapMarkers.Last();
                if (mak != null)
                {
                    return mak.ZIndex;
                }
            }
            catch (Exception ex)
            {
            }
            return 0;
        }
        /// <summary>
        /// 获取新的编号
        /// </summary>
        /// <returns></returns>
        private int GetNewZIndex(int zindex = 0)
        {
            if (zindex > 0) return zindex;
            zcount++;
            return zcount;
        }
        /// <summary>
        /// GetZIndex is read before the route is added, so the route either reuses the z-index of
        /// the latest point's layer or gets 1 when there is no layer.
        /// </summary>
        public void ShowRoute(List<PointLatLng> pList, string name)
        {
            var zIndex = GetZIndex();
            if (string.IsNullOrWhiteSpace(name)) name = GetLineName();
            RemoveMarkerByName(name);

            if (pList == null || pList.Count == 0) return;

            currentRoute = new GMapRoute(pList);
            currentRoute.Tag = name;
            currentRoute.ZIndex = GetNewZIndex(zIndex);

            int Thickness = 1;
            string HexColorStr = "";
            DoubleCollection DashStyle = new DoubleCollection();
            // The names "Line1" to "Line3" choose their own configured style; any other name uses
            // the line-1 settings.
            switch (name)
            {
                case "Line1":
                    Thickness = cfg.MapLineThickness;
                    HexColorStr = cfg.MapLineColor;
                    DashStyle = GetDashStyle(1);
                    break;
                case "Line2":
                    Thickness = cfg.MapLineThickness2;
                    HexColorStr = cfg.MapLineColor2;
                    DashStyle = GetDashStyle(2);
                    break;
                case "Line3":
                    Thickness = cfg.MapLineThickness3;
                    HexColorStr = cfg.MapLineColor3;
                    DashStyle = GetDashStyle(3);
                    break;
                default:
                    Thickness = cfg.MapLineThickness;
                    HexColorStr = cfg.MapLineColor;
                    DashStyle = GetDashStyle(1);
                    break;
            }

            // Red is used when no colour is configured or the string cannot be parsed as a brush.
            Brush brush = System.Windows.Media.Brushes.Red;
            if (!string.IsNullOrWhiteSpace(HexColorStr))
            {
                try
                {
                    brush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString(HexColorStr);
                }
                catch (Exception e) { }
            }

            currentRoute.Shape = new System.Windows.Shapes.Path()
            {
                StrokeThickness = Thickness,
                Stroke = brush,
                StrokeDashArray = DashStyle
            };
            if (MyMap != null)
            {
                MyMap.Markers.Add(currentRoute);
            }
        }
        #endregion
        #region 显示/隐藏点
        /// <summary>
        /// Hides every MarkerDot shape on the map. Other marker shapes keep their current
        /// visibility.
        /// </summary>
        public void HideGMapPoint()
        {
            if (MyMap == null) return;
            foreach (GMapMarker mak in MyMap.Markers.ToList())
            {
                if (mak != null && mak.Shape != null)
                {
                    if (mak.Shape.GetType() == typeof(MarkerDot))
                    {
                        mak.Shape.Visibility = System.Windows.Visibility.Hidden;
                    }
                    if (mak.Shape.GetType() == typeof(MarkerAuto))
                    {
                        MarkerAuto cm = (MarkerAuto)mak.Shape;
                    }
                }
            }
        }
        /// <summary>
        /// Hides all dots first, then shows or hides markers whose Tag equals TagName or contains
        /// TagName followed by a hyphen, so "Point" matches "Point-3". Returns true when at least
        /// one marker matched.
        /// </summary>
        public bool ShowMarker(string TagName, bool IsShow = true)
        {
            bool result = false;
            if (string.IsNullOrWhiteSpace(TagName)) return false;

            try
            {
                if (MyMap == null) return false;

                HideGMapPoint();

                foreach (GMapMarker mak in MyMap.Markers.ToList().Where(x => SafeStr(x.Tag) == TagName || SafeStr(x.Tag).Contains(TagName + "-")))
                {
                    System.Windows.UIElement cms = mak.Shape;
                    if (cms == null)
                    {
                        cms = new System.Windows.Shapes.Path();
                    }

                    if (mak.Shape.GetType() == typeof(MarkerAuto))
                    {
                        MarkerAuto cm = (MarkerAuto)mak.Shape;
                    }
                    if (IsShow)
                    {
                        cms.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        cms.Visibility = System.Windows.Visibility.Hidden;
                    }
                    result = true;
                }
            }
            catch (Exception e)
            {
                result = false;
            }
            return result;
        }
        #endregion

        #region 创建点、标签，线
        public GMapMarker CreatePoint(PointLatLng point, string name)
        {
            if (string.IsNullOrWhiteSpace(name)) name = GetPointName();
            GMapMarker mak = new GMapMarker(point);
            mak.Tag = name;
            // The label shows longitude with five decimals and latitude with six.
            mak.Shape = new MarkerAuto(MyMap, mak, name, point.Lng.ToString("0.00000") + ", " + point.Lat.ToString("0.000000"));
            return mak;
        }
        public GMapMarker CreateDotPoint(PointLatLng point, string name)
        {
            if (string.IsNullOrWhiteSpace(name)) name = GetPointName();
            GMapMarker mak = new GMapMarker(point);
            mak.Tag = name;
            // Dot size and colour come from the configuration, and the label shows longitude with
            // seven decimals.
            mak.Shape = new MarkerDot(MyMap, mak, name, point.Lng.ToString("0.0000000") + ", " + point.Lat.ToString("0.000000"), cfg.MapPointSize, cfg.MapPointColor);
            return mak;
        }
        #endregion
        #region 移除点、线
        /// <summary>
        /// Removes every marker tagged exactly with the name. The loop walks a ToList copy because
        /// it removes items from the live collection.
        /// </summary>
        public void RemoveMarkerByName(string name = "TempName")
        {
            try
            {
                if (MyMap == null || MyMap.Markers == null || MyMap.Markers.Count == 0) return;
                foreach (GMapMarker o in MyMap.Markers.ToList().Where(x => SafeStr(x.Tag) == name))
                {
                    MyMap.Markers.Remove(o);
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region 图层名
        /// <summary>
        /// 获取新点编号
        /// </summary>
        /// <returns></returns>
        public int GetNewPointIndex()
        {
            // Returns the number of point layers plus one, so it follows layer records rather than
            // markers drawn by AddDotPoint.
            return layerManagers.Where(o => o.shapeLayer == EnumHelper.ShapeLayer.Point).Count() + 1;
        }
        /// <summary>
        /// Tries the prefix followed by 0, 1 and so on up to the layer count, and returns the first
        /// name no layer uses as its Id. For example, with point layers "Point0" and "Point1", c is
        /// 2 and "Point2" is returned. If every candidate is taken, prefix plus the count is
        /// returned anyway.
        /// </summary>
        public string GetMarkerName(EnumHelper.ShapeLayer type, string pre = "")
        {
            int c = layerManagers.Where(o => o.shapeLayer == type).Count();
            if (string.IsNullOrWhiteSpace(pre)) pre = type.ToString();
            string name = string.Empty;
            for (int i = 0; i <= c; i++)
            {
                name = pre + i;
                if (layerManagers.Where(o => o.Id == name).Count() < 1)
                {
                    return name;
                }
            }
            return pre + c;
        }
        public string GetPointName(string pre = "")
        {
            return GetMarkerName(EnumHelper.ShapeLayer.Point, pre);
        }
        public string GetLineName(int idx = 0)
        {
            // A positive index returns the fixed names that ShowRoute styles individually.
            if (idx > 0) return "Line" + idx;
            return GetMarkerName(EnumHelper.ShapeLayer.Line);
        }
        #endregion

        /// <summary>
        /// Turns null, DBNull or a failing ToString into an empty string, so Tag comparisons never
        /// throw.
        /// </summary>
        string SafeStr(object obj)
        {
            try
            {
                if (obj != null && !(obj is System.DBNull))
                {
                    return obj.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "";
        }
        #endregion
    }


}
