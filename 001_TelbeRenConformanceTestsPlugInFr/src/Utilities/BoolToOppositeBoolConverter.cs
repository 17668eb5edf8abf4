/*
 * Negates a boolean for WPF data binding, so a control can bind to the opposite of a flag; the
 * binding can only run one way, because converting back always throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TelbeRen.ConformanceTestsPlugInFramework.Utilities
{
    public class BoolToOppositeBoolConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The check is for the exact type, so a nullable bool target also throws.
            if (targetType != typeof(bool))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }
            return !(bool)value;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();

        }
    }
}
