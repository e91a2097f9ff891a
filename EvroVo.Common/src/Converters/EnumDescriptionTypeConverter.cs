using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace EvroVo.Common.Converters
{
    /// <summary>
    /// Shows an enum value as the text of its [Description] (its name when it has none), e.g. in
    /// combo boxes bound to the values.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                var field = value.GetType().GetField(value.ToString());
                if (field != null)
                {
                    var description = field.GetCustomAttribute<DescriptionAttribute>();
                    return description == null || string.IsNullOrEmpty(description.Description) ? value.ToString() : description.Description;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
