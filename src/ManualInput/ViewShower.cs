/*
 * Opens the table editor: a modal window holding a ManualInputControl bound to the given data
 * context, with OK and Cancel below. The window's DialogResult, set by either button, is handed to
 * closeAction from the Closed event, which fires before ShowDialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ShewhartControlCards.HelperClasses;
using ShewhartControlCards.Properties;
using System.Windows.Media;

namespace ShewhartControlCards.ManualInput
{
    class ViewShower : PropertyChangedBaseClass
    {
        public static void Show(object dataContext, Action<bool?> closeAction)
        {
            UserControl view = null;

            view = new ManualInputControl();

            //Создание окна, к которому будет привязан элемент
            var wnd = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            //Присвоение заданного DataContext-а
            view.DataContext = dataContext;


            //View в контент окна
            var stackView = new StackPanel();
            stackView.Background = new SolidColorBrush(Colors.AliceBlue);

            stackView.Children.Add(view);

            var b1 = new Button()
            {
                Width = 65,
                Margin = new Thickness(0, 0, 6, 0),
                Content = "OK"
            };
            // OK ends the dialog with true; Cancel below ends it with false.
            b1.Click += (s, e) => { wnd.DialogResult = true; };

            // The button row gets the same background as the outer panel, so the whole window
            // shows one color.
            var stackOKCancel = new StackPanel
            {
                Background = new SolidColorBrush(Colors.AliceBlue),
                HorizontalAlignment = HorizontalAlignment.Right,
                Height = 22,
                Margin = new Thickness(0, 0, 6, 6),
                Orientation = Orientation.Horizontal
            };
            stackOKCancel.Children.Add(b1);

            var b2 = new Button()
            {
                Width = 65,
                Content = Resources.BtnContent_Cancel
            };
            b2.Click += (s, e) => { wnd.DialogResult = false; };
            stackOKCancel.Children.Add(b2);

            stackView.Children.Add(stackOKCancel);

            wnd.Title = Resources.Title_TableEditor;
            wnd.Content = stackView;

            // Closing from the title bar also raises Closed, so closeAction runs then too, with
            // whatever DialogResult holds.
            wnd.Closed += (s, e) => closeAction.Invoke(wnd.DialogResult);

            // Subscriptions are made before this call because it blocks until the window has
            // closed.
            wnd.ShowDialog();
        }
    }
}
