namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Local change of an advanced style row not yet synchronised; the values are those of
    /// LocalOperateState, which writes the same column.
    /// </summary>
    public enum LocalStatusOption
    {
        Delete = -1,
        Create = 1,
        Update = 2
    }
}
