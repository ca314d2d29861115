/*
 * Groups GMap markers under a layer with a shape kind, and keeps that layer in a list the caller
 * owns. The constructor adds the layer to that list, and Delete later removes it from the same
 * list. The list is therefore the shared record of which layers exist, and a layer built with a
 * null list is never recorded there.
 */
using System;
using System.Collections.Generic;
using GMap.NET.WindowsPresentation;
using QuaneRo.Pages;

namespace QuaneRo.GIS
{
    public class LayerManager
    {
        /// <summary>
        /// 图层编号
        /// </summary>
        public string Id;

        /// <summary>
        /// 图层名字
        /// </summary>
        public string Name;

        /// <summary>
        /// 图形
        /// </summary>
        public EnumHelper.ShapeLayer shapeLayer { get; set; }

        /// <summary>
        /// markers表格
        /// </summary>
        public List<GMapMarker> gMapMarkers;

        /// <summary>
        /// 构建父
        /// </summary>
        private List<LayerManager> Parent { get; set; } = new List<LayerManager>();

        /// <summary>
        /// 构建一个图层
        /// </summary>
        /// <param name="parent">父图层</param>
        /// <param name="g">绘制图形点表格</param>
        /// <param name="s">图层图形</param>
        /// <param name="id">id</param>
        public LayerManager(List<LayerManager> parent, List<GMapMarker> g, EnumHelper.ShapeLayer s, string id = "")
        {
            // Only the reference is stored, so the layer and the caller work on one list object
            // and later changes by either side are seen by both.
            Parent = parent;
            gMapMarkers = g;
            shapeLayer = s;

            if (!string.IsNullOrWhiteSpace(id))
            {
                Id = id;
            }
            else
            {
                Id = Name;
            }

            // With a null parent the layer is never registered, and Delete then returns false.
            if (Parent != null)
            {
                Parent.Add(this);
            }
        }

        /// <summary>
        /// 删除图层
        /// </summary>
        public bool Delete()
        {
            bool removed = false;
            try
            {
                if (Parent != null)
                {
                    // List.Remove takes out the first element equal to this layer and returns
                    // false if none is found. Because LayerManager does not override Equals, the
                    // match is by reference. Calling Delete twice therefore returns true and then
                    // false.
                    removed = Parent.Remove(this);
                }
                return removed;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
