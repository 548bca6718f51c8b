/*
 * Shows a modal window that hosts an AddComponentControl bound to the caller's data context, with
 * OK and Cancel buttons beneath it. Either button sets the window's DialogResult, which closes it.
 * The Closed handler then passes that result to the caller's callback, so the caller learns the
 * choice there rather than from a return value.
 */
using System.Windows;
using System.Windows.Controls;
using ShewhartControlCards.HelperClasses;
using ShewhartControlCards.Properties;
using System;
using System.Windows.Media;

namespace ShewhartControlCards.ManualInput
{
    public class AddComponentShower : PropertyChangedBaseClass
    {
        public static void Show(object dataContext, Action<bool?> closeAction)
        {
            UserControl view = null;

            view = new AddComponentControl();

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
                Margin = new Thickness(0, 0, 3, 0),
                Width = 65,
                Content = "OK"
            };
            // On a window opened with ShowDialog, assigning DialogResult closes it, so no explicit
            // Close call is needed.
            b1.Click += (s, e) => { wnd.DialogResult = true; };

            var stackOKCancel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Height = 22,
                Margin = new Thickness(0, 0, 6, 6),
                Orientation = Orientation.Horizontal,
                Background = new SolidColorBrush(Colors.AliceBlue)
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

            //Окно в соответствии с введёнными данными
            wnd.Title = Resources.Title_AddNewComponent;
            wnd.Content = stackView;

            // A null closeAction throws here when the window closes, not when Show is called.
            wnd.Closed += (s, e) => closeAction.Invoke(wnd.DialogResult);

            // Blocks until the window closes, so the handlers above must be attached first;
            // closeAction has already run by the time this returns.
            wnd.ShowDialog();
        }
    }
}
