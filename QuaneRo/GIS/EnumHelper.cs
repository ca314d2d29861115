namespace QuaneRo.GIS
{
    public static class EnumHelper
    {
        /// <summary>
        /// The kind of shape a map layer holds.
        /// </summary>
        public enum ShapeLayer
        {
            Point,
            Line
        }
    }
}
