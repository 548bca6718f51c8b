/*
 * Adds an attached ICommand property that runs a command whenever the element it is set on raises
 * Selector.SelectionChanged. Setting the property hooks a routed-event handler, and clearing it
 * unhooks that handler. On each event, the handler reads the command back through the property
 * stored in _property and passes the selector's SelectedItem to CanExecute and Execute.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ShewhartControlCards.HelperClasses
{
    public class SelectorBehavior
    {
        private static readonly RoutedEvent SelectionChangedEvent =
               Selector.SelectionChangedEvent;

        /// <summary>
        /// Filled in by the change callback, which only SelectionChangedCommandProperty uses, so
        /// EventHandler can look up the command without naming the property.
        /// </summary>
        private static DependencyProperty _property;

        public static readonly DependencyProperty SelectionChangedCommandProperty =
          DependencyProperty.RegisterAttached(
         "SelectionChangedCommand",
         typeof(ICommand),
         typeof(SelectorBehavior),
         new PropertyMetadata(SelectionChangedCallBack));



        public static void SetSelectionChangedCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(SelectionChangedCommandProperty, value);
        }

        public static ICommand GetSelectionChangedCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(SelectionChangedCommandProperty);
        }

        private static void SelectionChangedCallBack(DependencyObject obj,
                                                  DependencyPropertyChangedEventArgs args)
        {
            UIElement element = obj as UIElement;

            _property = args.Property;
            if (element != null)
            {
                // When one command replaces another, the old handler is removed before the new one
                // is added, so the handler is never attached twice.
                if (args.OldValue != null)
                {
                    // A new delegate to the same static method compares equal to the one added
                    // earlier, so RemoveHandler finds it.
                    element.RemoveHandler(SelectionChangedEvent,
                           new RoutedEventHandler(EventHandler));
                }

                if (args.NewValue != null)
                {
                    element.AddHandler(SelectionChangedEvent,
                           new RoutedEventHandler(EventHandler));
                }
            }
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var obj = sender as DependencyObject;
            if (obj != null)
            {
                // CanExecute and Execute both receive the selected item.
                var command = obj.GetValue(_property) as ICommand;
                // SelectionChanged bubbles, so only the bound selector's own event counts, not one
                // from a selector nested in its items.
                var selector = e.OriginalSource == sender ? sender as Selector : null;

                // Nothing runs unless a command is set, the event came from the selector itself,
                // and CanExecute accepts the current selection.
                if ((command != null) && selector != null && command.CanExecute(selector.SelectedItem))
                {
                    command.Execute(selector.SelectedItem);
                }
            }
        }
    }
}
