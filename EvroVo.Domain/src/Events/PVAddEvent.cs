namespace EvroVo.Domain.Events
{
    using EvroVo.Domain.Models;
    using Prism.Events;

    /// <summary>
    /// 记录消费账号pv访问记录
    /// </summary>
    public class PVAddEvent : PubSubEvent<PVModel>
    {

    }
}
