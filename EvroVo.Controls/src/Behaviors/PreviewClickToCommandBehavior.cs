/*
 * Runs a Button's command on the preview mouse-down instead of waiting for the click, and marks
 * the event handled so the press goes no further. A RoutedCommand is executed with the button as
 * its target; any other command gets only the CommandParameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EvroVo.Controls.Behaviors
{
    public class PreviewClickToCommandBehavior : Behavior<Button>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // A routed command needs a target element to start routing from, so the button is
            // passed as that target.
            if (AssociatedObject?.Command is RoutedCommand)
            {
                (AssociatedObject?.Command as RoutedCommand)?.Execute(AssociatedObject?.CommandParameter, AssociatedObject);
            }
            else AssociatedObject?.Command?.Execute(AssociatedObject?.CommandParameter);
            e.Handled = true;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            }
        }
    }
}
