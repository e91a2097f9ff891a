/*
 * Three edit-range display modes, implicitly numbered 0, 1 and 2.
 */
namespace EvroVo.Domain.Models
{
    public enum EditRangeDisplayMode
    {
        Normal,
        Hidden,
        BrandLink
    }
}
