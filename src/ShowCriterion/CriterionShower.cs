/*
 * Opens a fixed-size, centred dialog window titled from the special-reasons resource string. Its
 * only content is a ShowCriterionControl bound to the given data context.
 */
using System.Windows;
using System.Windows.Controls;
using ShewhartControlCards.Properties;

namespace ShewhartControlCards.ShowCriterion
{
    class CriterionShower
    {
        public static void Show(object dataContext)
        {
            var mainWindow = new ShowCriterionControl();
            var showWindow = new Window();
            showWindow.SizeToContent = SizeToContent.WidthAndHeight;
            showWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            showWindow.ResizeMode = ResizeMode.NoResize;
            mainWindow.DataContext = dataContext;
            var newStackPanel = new StackPanel();
            newStackPanel.Children.Add(mainWindow);
            showWindow.Content = newStackPanel;
            showWindow.Title = Resources.CriterionsHeader_SpecialReasons;
            showWindow.Closed += (s, e) => showWindow.Close();
            // ShowDialog runs the window modally, so Show returns only after the user closes it.
            showWindow.ShowDialog();
        }
    }
}
