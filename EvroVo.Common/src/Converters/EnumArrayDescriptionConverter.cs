/*
 * Turns a collection of enum values into one display string for a WPF binding: the enum type comes
 * in as the converter parameter, and each defined value adds the first two characters of its
 * description, joined by "、".
 */
using System;
using System.Windows.Data;
using System.Text;
using System.Collections;
using NewLife;
using System.Globalization;

namespace EvroVo.Common.Converters
{
    public class EnumArrayDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a type parameter the bound value passes through unchanged.
            if (parameter == null) return value;
            Type type = (Type)parameter;
            var values = new StringBuilder();
            if (type.IsEnum)
            {
                if (value is ICollection)
                {
                    foreach (object o in ((ICollection)value))
                        if (type.IsEnumDefined(o))
                        {
                            string description = ((Enum)Enum.Parse(type, o.ToString())).GetDescription();
                            // Descriptions are cut to two characters, so "Alpha" and "Beta" give
                            // "Al、Be".
                            if (description.Length > 2)
                                description = description.Substring(0, 2);
                            values.Append(description);
                            values.Append("、");
                        }
                }
            }
            // Drops the trailing separator; a non-enum type or a non-collection value yields an
            // empty string.
            if (values.Length > 0)
                values.Remove(values.Length - 1, 1);
            return values.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
