using System.Collections.Generic;

namespace EvroVo.Controls.Virtualize
{
    /// <summary>
    /// A node of a virtualized tree: its children are rows of the tree while it is expanded.
    /// </summary>
    public interface ITreeViewItemModel
    {
        ITreeViewItemModel Parent { get; }

        IEnumerable<ITreeViewItemModel> Children { get; }

        bool IsExpanded { get; set; }
    }
}
