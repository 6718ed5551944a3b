/*
 * Multi-binding converter that yields false when any bound value is the bool false and true
 * otherwise, so null, non-bool values and an empty array count as true. ConvertBack throws, making
 * it one-way only.
 */
using System;
using System.Windows.Data;

namespace ElmeDor.GUI
{
    public class IsEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (object value in values)
            {
                if ((value as bool?) == false)
                    return false;
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
