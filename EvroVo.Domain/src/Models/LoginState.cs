/*
 * Login progress states: 0 success, 1 not yet logged in, 2 failed, 3 in progress.
 */
namespace EvroVo.Domain.Models
{
    using System.ComponentModel;

    public enum LoginState
    {
        [Description("登录成功")]
        LoginSuccess = 0,
        [Description("尚未登录")]
        ReadyLogin = 1,
        [Description("登录失败")]
        LoginFail = 2,
        [Description("正在登录")]
        LoginRuning = 3
    }

}
