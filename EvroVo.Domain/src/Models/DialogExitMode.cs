/*
 * How a dialog closed: Confirm is 0 and the default, Cancel is 1.
 */
namespace EvroVo.Domain.Models
{
    public enum DialogExitMode
    {
        Confirm,
        Cancel
    }
}
