/*
 * A borderless-style window base that exposes caption height, caption brushes, a header template,
 * minimize and maximize box visibility, a close gate and a close callback as dependency
 * properties. The default style key override makes WPF apply a style keyed to DialogWindow. The
 * constructor centres the window on its owner, lets the user drag it by any unhandled left-button
 * press, and binds CloseWindowCommand so that CanClose decides whether close buttons are enabled.
 * The remaining handlers map minimize, maximize and restore requests onto SystemCommands according
 * to ResizeMode and WindowState.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvroVo.Controls
{
    public class DialogWindow : Window
    {
        public static readonly DependencyProperty CaptionHeightProperty;
        public static readonly DependencyProperty CaptionBackgroundProperty;
        public static readonly DependencyProperty CaptionForegroundProperty;
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty MaxboxEnableProperty;
        public static readonly DependencyProperty MinboxEnableProperty;
        public static readonly DependencyProperty CanCloseProperty;
        public static readonly DependencyProperty OnCloseCallBackProperty;

        static DialogWindow()
        {
            // 26 is the default caption band height in device-independent units; the double-click
            // handler uses it to decide whether a click fell in the caption.
            CaptionHeightProperty = DependencyProperty.Register("CaptionHeight", typeof(double), typeof(DialogWindow), new PropertyMetadata(26D));
            CaptionBackgroundProperty = DependencyProperty.Register("CaptionBackground", typeof(Brush), typeof(DialogWindow), new PropertyMetadata(null));
            CaptionForegroundProperty = DependencyProperty.Register("CaptionForeground", typeof(Brush), typeof(DialogWindow), new PropertyMetadata(null));
            HeaderProperty = DependencyProperty.Register("Header", typeof(ControlTemplate), typeof(DialogWindow), new PropertyMetadata(null));

            // These are Visibility rather than bool: the maximize box starts Collapsed and the
            // minimize box Visible.
            MaxboxEnableProperty = DependencyProperty.Register("MaxboxEnable", typeof(Visibility), typeof(DialogWindow), new PropertyMetadata(Visibility.Collapsed));
            MinboxEnableProperty = DependencyProperty.Register("MinboxEnable", typeof(Visibility), typeof(DialogWindow), new PropertyMetadata(Visibility.Visible));
            // The change callback forces WPF to re-query CanExecute, so close buttons enable or
            // disable immediately when CanClose changes.
            CanCloseProperty = DependencyProperty.Register("CanClose", typeof(Boolean), typeof(DialogWindow), new PropertyMetadata(true, (s, e) =>
            {
                CommandManager.InvalidateRequerySuggested();
            }));
            OnCloseCallBackProperty = DependencyProperty.Register("OnCloseCallBack", typeof(Action), typeof(DialogWindow), new PropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogWindow), new FrameworkPropertyMetadata(typeof(DialogWindow)));
        }


        public DialogWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.MouseLeftButtonDown += (s, e) =>
            {
                // DragMove throws unless the left button is down, so the state is checked before
                // calling it.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };
            // Close requests go through OnCloseWindow, and CloseCommandCanExecuteHandler decides
            // whether the command is enabled.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow, CloseCommandCanExecuteHandler));
        }

       

        public Boolean CanClose
        {
            get { return (Boolean)GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        public double CaptionHeight
        {
            get { return (double)GetValue(CaptionHeightProperty); }
            set { SetValue(CaptionHeightProperty, value); }
        }
        public Brush CaptionBackground
        {
            get { return (Brush)GetValue(CaptionBackgroundProperty); }
            set { SetValue(CaptionBackgroundProperty, value); }
        }
        public Brush CaptionForeground
        {
            get { return (Brush)GetValue(CaptionForegroundProperty); }
            set { SetValue(CaptionForegroundProperty, value); }
        }
        public ControlTemplate Header
        {
            get { return (ControlTemplate)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public Visibility MaxboxEnable
        {
            get { return (Visibility)GetValue(MaxboxEnableProperty); }
            set { SetValue(MaxboxEnableProperty, value); }
        }
        public Visibility MinboxEnable
        {
            get { return (Visibility)GetValue(MinboxEnableProperty); }
            set { SetValue(MinboxEnableProperty, value); }
        }
        public Action OnCloseCallBack
        {
            get { return (Action)GetValue(OnCloseCallBackProperty); }
            set { SetValue(OnCloseCallBackProperty, value); }
        }

        /// <summary>
        /// Setting CanClose to false disables every control bound to CloseWindowCommand on this
        /// window.
        /// </summary>
        public void CloseCommandCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanClose;
        }

        private void RestoreWindowStateByMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With the default height of 26, a double click at Y = 20 toggles between maximized
            // and restored, while one at Y = 40 does nothing.
            if (e.GetPosition(this).Y <= CaptionHeight)
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    SystemCommands.RestoreWindow(this);
                }
                else
                {
                    SystemCommands.MaximizeWindow(this);
                }
            }
        }

        private void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // Resizing is allowed only in CanResize or CanResizeWithGrip, while minimizing below
            // is allowed in every mode except NoResize, so CanMinimize permits minimize but not
            // resize.
            e.CanExecute = (ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip);
        }

        private void OnCanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ResizeMode != ResizeMode.NoResize);
        }

        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            // The callback runs after the close request returns, whether or not a Closing handler
            // kept the window open.
            SystemCommands.CloseWindow(this);
            if (OnCloseCallBack != null)
                OnCloseCallBack();
        }

        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            // Normal maximizes; Maximized or Minimized restores.
            if (this.WindowState == WindowState.Normal)
            {
                SystemCommands.MaximizeWindow(this);
            }
            else
            {
                SystemCommands.RestoreWindow(this);
            }
        }

        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }
    }
}
