using EvroVo.Domain.Models;
using Prism.Events;
using System.Collections;

namespace EvroVo.Domain.Events
{
    /// <summary>
    /// 推广报表下载
    /// </summary>
    public class UserMaterialUpdateEvent : PubSubEvent<DownloadChangedParameter>
    {

    }

    /// <summary>
    /// 推广报表刷新
    /// </summary>
    public class MaterialReportShowEvent : PubSubEvent<MaterialReportChangeModel>
    {

    }

    /// <summary>
    /// 推广关键词跳转
    /// </summary>
    public class MaterialNavigationEvent : PubSubEvent<IEnumerable>
    {

    }
}
