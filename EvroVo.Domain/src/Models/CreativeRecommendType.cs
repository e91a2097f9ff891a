/*
 * Which creative text a recommendation covers: Title 0, Desc 1, TitleAndDesc 2, without labels.
 */
using System.ComponentModel;


namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum CreativeRecommendType
    {
        Title = 0,
        Desc = 1,
        TitleAndDesc = 2
    } 
}
