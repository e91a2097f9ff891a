namespace EvroVo.Domain.Models
{
    /// <summary>
    /// What a picture is bound to.
    /// </summary>
    public enum PictureBindType
    {
        Group
    }
}
