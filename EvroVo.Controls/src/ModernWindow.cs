/*
 * Provides a window with its own caption band that can be dragged, double-clicked to maximize or
 * restore, and pulled out of the maximized state by dragging. It also handles the system close,
 * maximize, minimize and restore commands. The constructor's mouse handlers share the
 * restoreIfMove flag. A left press in the caption band of a maximized window sets it, the next
 * move with the button still down restores and repositions the window, and a button release clears
 * it. MaxHeight is set to the primary monitor's maximized height or unset, depending on the
 * window's monitor, before maximizing and on load, and is unset after restores.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using EvroVo.Common.Utils;

namespace EvroVo.Controls
{
    public class ModernWindow : Window
    {
        /// <summary>
        /// Set only by a left press in the caption band while maximized. The next MouseMove
        /// consumes it and a button release clears it, so a plain click never restores the window
        /// later.
        /// </summary>
        private bool restoreIfMove = false;

        /// <summary>
        /// Height in DIPs, measured from the window's top edge, of the band that counts as caption
        /// for double-click toggling and drag-to-restore; the default 0 limits both to Y &lt;= 0.
        /// </summary>
        public static readonly DependencyProperty CaptionBarHeightProperty =
            DependencyProperty.Register("CaptionBarHeight", typeof (int), typeof (ModernWindow),
                                        new PropertyMetadata(0));

        public static readonly DependencyProperty AppMenuContentProperty =
            DependencyProperty.Register("AppMenuContent", typeof (UIElement), typeof (ModernWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty IsShowMaximizeBtnProperty =
            DependencyProperty.Register("IsShowMaximizeBtn", typeof (bool), typeof (ModernWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty IsShowMinimizeBtnProperty =
            DependencyProperty.Register("IsShowMinimizeBtn", typeof (bool), typeof (ModernWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty IsShowAppMenuBtnProperty =
            DependencyProperty.Register("IsShowAppMenuBtn", typeof (bool), typeof (ModernWindow), new PropertyMetadata(true));

        /// <summary>
        /// Makes the window look up a style keyed on ModernWindow instead of Window's default
        /// style.
        /// </summary>
        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ModernWindow),
                                                     new FrameworkPropertyMetadata(typeof (ModernWindow)));
        }

        public ModernWindow()
        {
            this.MouseLeftButtonDown += (s, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (this.WindowState == WindowState.Maximized)
                    {
                        var mouseY = e.GetPosition(this).Y;
                        // Only a press inside the caption band arms drag-to-restore; a press lower
                        // in a maximized window just reaches DragMove.
                        if (mouseY <= CaptionBarHeight)
                        {
                            restoreIfMove = true;
                        }
                    }
                    this.DragMove();
                }
            };
            this.MouseLeftButtonUp += (s, e) =>
            {
                restoreIfMove = false;
            };
            this.MouseMove += (s, e) =>
            {
                if (restoreIfMove)
                {
                    restoreIfMove = false;
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        // Screen position of the window's top-left corner, converted from device
                        // pixels to DIPs so it can be added to Left and Top.
                        var origin = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice
                            .Transform(this.PointToScreen(new Point(0, 0)));
                        // Centers the restored width under the cursor, clamped to the maximized
                        // window's width: with ActualWidth 1920 and restored width 800, cursor X
                        // 100 gives 0, X 1000 gives 600, X 1800 gives 1120.
                        this.Left = (e.GetPosition(this).X - this.RestoreBounds.Width/2 < 0) 
                            ? 0 :
                            (e.GetPosition(this).X - this.RestoreBounds.Width / 2 + this.RestoreBounds.Width > this.ActualWidth)
                                ? (this.ActualWidth - this.RestoreBounds.Width)
                                :   (e.GetPosition(this).X - this.RestoreBounds.Width / 2);
                        // Move the offset onto the screen of the maximized window.
                        this.Left += origin.X;
                        // The restored window keeps the maximized window's top edge, so the
                        // cursor, at most CaptionBarHeight below it, stays over the caption band.
                        this.Top = origin.Y;
                        this.WindowState = WindowState.Normal;
                        // Removes the height cap used for maximizing so it does not limit the
                        // restored window.
                        this.SetValue(MaxHeightProperty,DependencyProperty.UnsetValue);
                        // Continues the same press as a normal-state drag, so the restored window
                        // follows the cursor.
                        this.DragMove();
                    }
                }
            };
            this.Loaded += OnLoaded;
            this.MouseDoubleClick += RestoreWindowStateByMouseDoubleClick;
            // Initial cap at the primary screen's full height; it is replaced before maximizing
            // through the commands or double-click, and on load for windows that start maximized.
            this.MaxHeight = SystemParameters.PrimaryScreenHeight;
            
            // Routes the standard system window commands raised within this window to the handlers
            // below.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, OnMaximizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, OnMinimizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, OnRestoreWindow));
        }

        /// <summary>
        /// For a window that starts maximized, applies the same monitor check as ReSetMaxHeight so
        /// its cap matches the monitor it opened on.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                // EnsureHandle creates the window handle if needed; the nearest monitor is chosen
                // when the window spans several.
                var windowMonitor = Win32Helper.MonitorFromWindow(new WindowInteropHelper(this).EnsureHandle(), (int)Win32Helper.MonitorOptions.MONITOR_DEFAULTTONEAREST);
                var primaryMonitor = Win32Helper.MonitorFromWindow(IntPtr.Zero, (int)Win32Helper.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
                if (windowMonitor == primaryMonitor)
                {
                    this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
                }
                else
                {
                    this.SetValue(MaxHeightProperty, DependencyProperty.UnsetValue);
                }
            }
        }

        public int CaptionBarHeight
        {
            get { return (int)GetValue(CaptionBarHeightProperty); }
            set { SetValue(CaptionBarHeightProperty, value); }
        }

        public UIElement AppMenuContent
        {
            get { return (UIElement) GetValue(AppMenuContentProperty); }
            set { SetValue(AppMenuContentProperty, value); }
        }

        public bool IsShowMaximizeBtn
        {
            get { return (bool) GetValue(IsShowMaximizeBtnProperty); }
            set { SetValue(IsShowMaximizeBtnProperty, value); }
        }

        public bool IsShowMinimizeBtn
        {
            get { return (bool) GetValue(IsShowMinimizeBtnProperty); }
            set { SetValue(IsShowMinimizeBtnProperty, value); }
        }

        public bool IsShowAppMenuBtn
        {
            get { return (bool) GetValue(IsShowAppMenuBtnProperty); }
            set { SetValue(IsShowAppMenuBtnProperty, value); }
        }


        /// <summary>
        /// Toggles on a double-click inside the caption band: with CaptionBarHeight 32, a
        /// double-click at Y 20 toggles and one at Y 40 does nothing.
        /// </summary>
        private void RestoreWindowStateByMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var mouseY = e.GetPosition(this).Y;
            if (mouseY <= CaptionBarHeight)
            {
                if (this.WindowState == WindowState.Maximized)
                    SystemCommands.RestoreWindow(this);
                else
                    OnMaximizeWindow(null, null);
            }
        }

        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// Resets the cap first so the maximized height follows the value chosen for the current
        /// monitor.
        /// </summary>
        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            ReSetMaxHeight();

            SystemCommands.MaximizeWindow(this);
        }

        /// <summary>
        /// Caps MaxHeight at the primary monitor's maximized height when the window is on that
        /// monitor; that value does not fit other monitors, so there the cap is removed. A null
        /// handle with the default-to-primary option yields the primary monitor.
        /// </summary>
        private void ReSetMaxHeight()
        {
            var windowMonitor = Win32Helper.MonitorFromWindow(new WindowInteropHelper(this).EnsureHandle(), (int)Win32Helper.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            var primaryMonitor = Win32Helper.MonitorFromWindow(IntPtr.Zero, (int)Win32Helper.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            if (windowMonitor == primaryMonitor)
            {
                this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            }
            else
            {
                this.SetValue(MaxHeightProperty, DependencyProperty.UnsetValue);
            }
        }

        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            // Clearing the cap after restoring keeps the maximize-time height limit off the
            // normal-state window.
            SystemCommands.RestoreWindow(this);
            this.SetValue(MaxHeightProperty, DependencyProperty.UnsetValue);
        }
    }
}
