using System.Windows.Controls;

namespace EvroVo.Common.Interfaces
{
    //--------------------------------------------------
    /// <summary>
    /// Neviagte from view to view
    /// </summary>
    //--------------------------------------------------
    public interface INevigate
    {
        /// <summary>
        /// Nevigates from.
        /// </summary>
        void OnNevigateFrom();

        /// <summary>
        /// Nevigates to.
        /// </summary>
        void OnNevigateTo();
    }
}
