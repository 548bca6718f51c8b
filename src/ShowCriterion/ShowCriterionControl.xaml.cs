/*
 * Code-behind for the criterion view; the constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ShewhartControlCards.ShowCriterion
{
    /// <summary>
    /// Логика взаимодействия для ShowCriterionControl.xaml
    /// </summary>
    public partial class ShowCriterionControl : UserControl
    {
        public ShowCriterionControl()
        {
            InitializeComponent();
        }
    }
}
