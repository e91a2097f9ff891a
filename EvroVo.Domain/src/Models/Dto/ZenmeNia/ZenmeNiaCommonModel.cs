namespace EvroVo.Domain.Models.Dto.ZenmeNia
{
    /// <summary>
    /// Shared values across a ZenmeNia selection. Each Has flag records whether every selected item
    /// has the same value.
    /// </summary>
    public class ZenmeNiaCommonModel
    {
        public bool IsCancelled { get; set; }

        public EnableState? CommonState { get; set; }

        public bool HasCommonState { get; set; }

        public ZenmeniaDisplayStatus? CommonDisplayStatus { get; set; }

        public bool HasCommonDisplayStatus { get; set; }
    }
}
