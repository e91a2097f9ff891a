namespace EvroVo.Domain.Events
{
    using Prism.Events;

    /// <summary>
    /// 账户刷新事件
    /// </summary>
    public class AccountSourceChangedEvent : PubSubEvent
    {
    }

    /// <summary>
    /// 推广列表及更新事件（侧边导航，推广列表，添加计划的按钮，删除计划都会更新）
    /// </summary>
    public class MaterialItemsSourceChangedEvent : PubSubEvent<MaterialItemsSourceChangedParameter>
    {
    }
}
