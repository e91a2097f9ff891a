using EvroVo.Domain.Models;
using Prism.Events;

namespace EvroVo.Domain.Events
{
    /// <summary>
    /// 广告创建事件
    /// </summary>
    public class AdPlanAddEvent : PubSubEvent<PromotionPlan>
    {
    }
}
