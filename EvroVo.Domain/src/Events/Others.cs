namespace EvroVo.Domain.Events
{
    using EvroVo.Domain.Models;
    using Prism.Events;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 常用账户修改事件（账户管理和账户组件运用）
    /// </summary>
    public class CommonUseUsersChangeEvent : PubSubEvent<IEnumerable<AdUser>>
    {
    }

    /// <summary>
    /// 当前账户切换事件（侧边导航和账户组件运用）
    /// </summary>
    public class CurrentUseChangeEvent : PubSubEvent
    {
    }

    /// <summary>
    /// 行业标签更改审核通过事件（侧边导航和账户组件运用），这个事件不会刷新当前账户信息，会修改所有账户信息
    /// </summary>
    public class IndustryTagsAccessChangeEvent : PubSubEvent
    {
    }

    /// <summary>
    /// 账户信息修改事件（账户管理修改联系方式后运用）
    /// </summary>
    public class CurrentUserAccountInfoChangeEvent : PubSubEvent
    {
    }

    /// <summary>
    /// 手动刷新账户信息事件（账号管理页面开启刷新其他地方会用到）
    /// </summary>
    public class UpdateAccountInfoEvent : PubSubEvent<AdUser>
    {
    }
}
