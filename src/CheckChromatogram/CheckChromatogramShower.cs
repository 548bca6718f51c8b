/*
 * Shows a new CheckChromatogramControl modally, with the caller's data context set on the window
 * so the control inherits it, and OK and Cancel buttons below it. When the window closes, the
 * caller's callback receives its DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ShewhartControlCards.CheckChromatogram
{
    public class CheckChromatogramShower
    {
        public static void Show(object dataContext, Action<bool?> closeAction)
        {
            var control = new CheckChromatogramControl();
            var window = new Window() { Title = "Выберите хроматограммы" };
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.DataContext = dataContext;


            var leftPanel = new StackPanel();
            leftPanel.Children.Add(control);

            #region Кнопки Ок и Отмена
            var rightPanel = new StackPanel() { HorizontalAlignment = HorizontalAlignment.Right };
            rightPanel.Orientation = Orientation.Horizontal;

            var okButton = new Button() { Margin=new Thickness(5), Content = "OK", Width = 70, Height = 22 };
            // On a window opened with ShowDialog, setting DialogResult closes it, so each button
            // both records the answer and ends the dialog.
            okButton.Click += (s, e) => window.DialogResult = true;
            rightPanel.Children.Add(okButton);

            var cancelButton = new Button() { Margin = new Thickness(5), Content = "Отмена", Width = 70, Height = 22 };
            cancelButton.Click += (s, e) => window.DialogResult = false;
            rightPanel.Children.Add(cancelButton);
            #endregion

            leftPanel.Children.Add(rightPanel);

            window.Content = leftPanel;
            // Subscribed before ShowDialog so that no close can be missed, including one that does
            // not come from the two buttons.
            window.Closed += (s, e) => closeAction(window.DialogResult);
            // Blocks until the window closes, so closeAction has already run by the time Show
            // returns.
            window.ShowDialog();
        }
    }
}
