using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// Calls into Windows' user32 for what WPF does not offer: the monitor a window is on, and
    /// keyboard focus for a popup's own window.
    /// </summary>
    public static class Win32Helper
    {
        /// <summary>
        /// What MonitorFromWindow returns when the window is on no monitor.
        /// </summary>
        public enum MonitorOptions : uint
        {
            MONITOR_DEFAULTTONULL = 0x00000000,
            MONITOR_DEFAULTTOPRIMARY = 0x00000001,
            MONITOR_DEFAULTTONEAREST = 0x00000002
        }

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// The window handle of the popup's content; IntPtr.Zero while it is not shown.
        /// </summary>
        public static IntPtr GetHwnd(Popup popup)
        {
            var source = popup.Child == null ? null : PresentationSource.FromVisual(popup.Child) as HwndSource;
            return source == null ? IntPtr.Zero : source.Handle;
        }
    }
}
