/*
 * Adds a RectangleAdorner to an ItemsControl the first time it loads, so the user can drag out a
 * selection rectangle over it. PaddingLeft is copied into the adorner only once, at creation.
 * AfterSelectAction is passed to the adorner's constructor, and its callback forwards any later
 * change once the adorner exists. The adorner itself reports each finished rectangle to that
 * action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;

namespace EvroVo.Controls.Behaviors
{
    public class ItemsControlDragSelectBehavior : Behavior<ItemsControl>
    {
        public int PaddingLeft { get; set; }

        public Action<ItemsControl, Rect> AfterSelectAction
        {
            get => (Action<ItemsControl, Rect>)GetValue(AfterSelectActionProperty);
            set => SetValue(AfterSelectActionProperty, value);
        }

        public static void OnAfterSelectActionChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as ItemsControlDragSelectBehavior;
            // Before the first Loaded there is no adorner, and the current value reaches it
            // through the constructor instead.
            if (behavior.adorner != null)
            {
                behavior.adorner.AfterSelectAction = e.NewValue as Action<ItemsControl, Rect>;
            }
        }

        public static readonly DependencyProperty AfterSelectActionProperty =
            DependencyProperty.Register("AfterSelectAction", typeof(Action<ItemsControl, Rect>), typeof(ItemsControlDragSelectBehavior),
                new PropertyMetadata(null, OnAfterSelectActionChangedCallback));

        private RectangleAdorner adorner;
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObjectLoaded;
            base.OnAttached();
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // The null check keeps repeated Loaded events from adding a second adorner to the
            // layer.
            if (adorner == null)
            {
                adorner = new RectangleAdorner(AssociatedObject, AfterSelectAction);
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                adorner.PaddingLeft = PaddingLeft;
                layer.Add(adorner);
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
            base.OnDetaching();
        }
    }
}
