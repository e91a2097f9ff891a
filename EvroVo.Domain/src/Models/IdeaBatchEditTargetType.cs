/*
 * Targets of a batch idea edit, built as bit values: single fields take 1, 2, 4, 8, 16, 32, 64 and
 * 128, and combined members are ORs of them.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;


namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 修改的对象
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum IdeaBatchEditTargetType
    {
        [Description("标题")]
        Caption = 1,
        [Description("描述1")]
        Description1 = 2,
        [Description("描述2")]
        Description2 = 4,
        /// <summary>
        /// 7 is 1|2|4, caption plus both descriptions; likewise 24 is 8|16 and 96 is 32|64.
        /// </summary>
        [Description("标题和描述")]
        CaptionAndDescription = 7,
        [Description("链接网址")]
        TargetUrl= 8,
        [Description("显示网址")]
        DisplayUrl = 16,
        [Description("链接网址和显示网址")]
        TargetUrlAndDisplayUrl = 24,
        [Description("移动链接网址")]
        MTargetUrl =32,
        [Description("移动显示网址")]
        MDisplayUrl = 64,
        [Description("移动链接网址和移动显示网址")]
        MTargetUrlAndMDisplayUrl = 96,
        [Description("应用调起网址")]
        DeepLinkUrl=128
    }
}
