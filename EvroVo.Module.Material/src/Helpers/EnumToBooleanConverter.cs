using System;
using System.Globalization;
using System.Windows.Data;

namespace EvroVo.Module.Material.Helpers
{
    /// <summary>
    /// Ties a radio button to one value of an enum property: checked while the property holds the
    /// value named by ConverterParameter, and checking it sets that value.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && value.ToString() == parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value && parameter != null)
            {
                var enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
                return Enum.Parse(enumType, parameter.ToString());
            }
            return Binding.DoNothing;
        }
    }
}
