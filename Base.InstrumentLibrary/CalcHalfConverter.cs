using System;
using System.Globalization;
using System.Windows.Data;

namespace Base.InstrumentLibrary
{
    /// <summary>
    /// Half of the first value (an ActualWidth or ActualHeight) minus the second (a pixel offset),
    /// so pitch-ladder rungs and labels sit around the centre.
    /// </summary>
    public class CalcHalfConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2 || !(values[0] is double size))
            {
                return 0.0;
            }
            return size / 2 - System.Convert.ToDouble(values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
