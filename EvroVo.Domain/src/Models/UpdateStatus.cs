namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Outcome of a batch edit of one item.
    /// </summary>
    public enum UpdateStatus
    {
        EditFailed
    }
}
