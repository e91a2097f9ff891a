/*
 * Three export scopes numbered 1 to 3, each labelled by its Description text.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    public enum ExportType
    {    
        [Description("导出基础账户结构")]
        Base = 1,

        [Description("仅导出账户结构")]
        Only = 2,

        [Description("导出全部结构")]
        All = 3,     
    }
}
