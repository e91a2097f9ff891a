using EvroVo.Common.Converters;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 登录用户类型
    /// </summary>
    public enum OptUserType
    {
        /// <summary>
        /// Values skip 1 and 2; only 0, 3 and 4 are named.
        /// </summary>
        Dianjing = 0,

        CRM = 3,
        /// <summary>
        /// 超级点睛用户
        /// </summary>
        SuperDianjingUser = 4,
        /// <summary>
        /// 阿里组织结构用户
        /// </summary>
        AliOrganizationUser = 5
    }
}
