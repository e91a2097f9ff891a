namespace EvroVo.Domain.Models
{
    /// <summary>
    /// PictureStatus column of a group: Uploaded marks a picture changed locally and waiting to be
    /// sent, the value PictureStatus.Modify writes.
    /// </summary>
    public enum EntityPictureStatus
    {
        Uploaded = 1
    }
}
