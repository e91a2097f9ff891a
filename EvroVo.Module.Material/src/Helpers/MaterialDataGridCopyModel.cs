using System.Collections.Generic;

namespace EvroVo.Module.Material.Helpers
{
    /// <summary>
    /// 用于表示copy粘贴对应的选项
    /// </summary>
    public class MaterialDataGridCopyModel
    {
        /// <summary>
        /// 素材拷贝时用于表示来源的userID
        /// </summary>
        public long SourceUserID { get; set; }
        /// <summary>
        /// 之前拷贝的素材的ID集合
        /// </summary>
        public List<long> MaterialIds { get; set; }
    }

    /// <summary>
    /// 用于表示当前Model能否赋值
    /// </summary>
    public class CanCopyModel
    {
        /// <summary>
        /// True when the current model may be copied.
        /// </summary>
        public bool CanCopy { get; set; }
    }
}
