/*
 * Lists, for each ZenmeNia style type, the text fields a batch edit can target. Each member
 * carries a Description caption, shown through EnumDescriptionTypeConverter, and an
 * ApplyTargetField attribute that passes the property name of the matching item model. Values are
 * distinct powers of two, 1, 2 and 4, so each member occupies its own bit.
 */
using EvroVo.Common.Converters;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using System.ComponentModel;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 凤舞 链接 批量编辑目标属性
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaLinkBatchEditTargetType
    {
        /// <summary>
        /// Title is 1 &lt;&lt; 0 = 1, Description is 2 and TargetUrl is 4; the same numbering is
        /// reused in each enum here.
        /// </summary>
        [Description("链接文字")]
        [ApplyTargetField(nameof(ZenmeNiaLinkItemModel.Title))]
        Title = 1 << 0,

        [Description("链接描述")]
        [ApplyTargetField(nameof(ZenmeNiaLinkItemModel.Desc))]
        Description = 1 << 1,

        [Description("链接网址")]
        [ApplyTargetField(nameof(ZenmeNiaLinkItemModel.Url))]
        TargetUrl = 1 << 2
    }

    /// <summary>
    /// 凤舞 列表 批量编辑目标属性
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaListBatchEditTargetType
    {
        [Description("商品名称")]
        [ApplyTargetField(nameof(ZenmeNiaListItemModel.Title))]
        Title = 1 << 0,

        [Description("商品描述")]
        [ApplyTargetField(nameof(ZenmeNiaListItemModel.ProductDesc))]
        Description = 1 << 1,

        [Description("链接网址")]
        [ApplyTargetField(nameof(ZenmeNiaListItemModel.Url))]
        TargetUrl = 1 << 2
    }

    /// <summary>
    /// 凤舞 问答 批量编辑目标属性
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaQuestionBatchEditTargetType
    {
        /// <summary>
        /// This type has only two targets, values 1 and 2.
        /// </summary>
        [Description("问题")]
        [ApplyTargetField(nameof(ZenmeNiaQuestionItemModel.Question))]
        Question = 1 << 0,

        [Description("答案")]
        [ApplyTargetField(nameof(ZenmeNiaQuestionItemModel.Answer))]
        Answer = 1 << 1
    }

    /// <summary>
    /// 凤舞 大图子链 批量编辑目标属性：各子链的文字、描述和网址
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaLaimgSublinksBatchEditTargetType
    {
        /// <summary>
        /// The three-argument form also passes the collection property SubLinkItems and the element
        /// type LaimgSublinkItem, because these fields sit on each sub-link rather than on the item
        /// model itself.
        /// </summary>
        [Description("子链标题")]
        [ApplyTargetField(nameof(LaimgSublinkItem.Title), nameof(ZenmeNiaLaimgSublinksItemModel.SubLinkItems), typeof(LaimgSublinkItem))]
        Title = 1 << 0,

        [Description("子链描述")]
        [ApplyTargetField(nameof(LaimgSublinkItem.Desc), nameof(ZenmeNiaLaimgSublinksItemModel.SubLinkItems), typeof(LaimgSublinkItem))]
        Description = 1 << 1,

        [Description("链接网址")]
        [ApplyTargetField(nameof(LaimgSublinkItem.Url), nameof(ZenmeNiaLaimgSublinksItemModel.SubLinkItems), typeof(LaimgSublinkItem))]
        TargetUrl = 1 << 2
    }
}
