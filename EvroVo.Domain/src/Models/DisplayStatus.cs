namespace EvroVo.Domain.Models
{
    /// <summary>
    /// PC展现状态 of a creative (100:有效,200:审核中,300:不通过,500:待提交).
    /// </summary>
    public enum DisplayStatus
    {
        Normal = 100
    }
}
