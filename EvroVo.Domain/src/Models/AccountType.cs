/*
 * Two account kinds with fixed values, Dianjing 0 and CRM 1, each with a label.
 */
using System.ComponentModel;
namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum AccountType {
        
        [Description("点睛账户")]
        Dianjing=0,
        [Description("CRM账户")]
        CRM=1
    }


}
