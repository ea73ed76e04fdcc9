/*
 * Binding converter that trims a sequence to its first N items, with N given as a string
 * ConverterParameter. For example, parameter "3" on five items yields a new three-item list.
 * Non-sequences or unparsable parameters pass through unchanged, and ConvertBack always returns
 * null.
 */
using System;
using System.Collections;
using Microsoft.Maui.Controls;
using System.Globalization;

namespace elretec.Converters
{
    public class TakeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable enumerable && parameter is string takeStr && int.TryParse(takeStr, out int take))
            {
                return enumerable.Cast<object>().Take(take).ToList();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
