namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 本地状态 of a material row (0:正常,1:添加中,2:已更新,3:添加失败); Delete marks a row removed
    /// locally. The values are those of LocalOperateState, which writes the same column.
    /// </summary>
    public enum LocalStatus
    {
        Delete = -1,
        Normal = 0,
        Add = 1,
        Update = 2,
        Error = 3
    }
}
