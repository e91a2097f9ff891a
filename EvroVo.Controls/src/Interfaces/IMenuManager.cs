using System;
using System.Collections.Generic;

namespace EvroVo.Controls.Interfaces
{
    /// <summary>
    /// The shell's menu: root menus by key, their sub-menus, and the current selection.
    /// </summary>
    public interface IMenuManager
    {
        void AddRootMenu(int rootMenukey, string displayName, object tag = null);

        void AddSubMenu(int rootMenukey, string subMenuDisplayName, object value, Func<bool> canNavigatePredicate = null);

        void AddSubPopMenu(int rootMenukey, string subMenuDisplayName, Dictionary<string, Tuple<string, Func<bool>, object>> subPopMenus);

        void SetCurrentMenu(int rootMenukey, int subMenuIndex);
    }
}
