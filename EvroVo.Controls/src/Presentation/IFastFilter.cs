namespace EvroVo.Controls.Presentation
{
    /// <summary>
    /// A quick filter offered by its display name.
    /// </summary>
    public interface IFastFilter
    {
        string DisplayName { get; }
    }
}
