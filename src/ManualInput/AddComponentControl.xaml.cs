/*
 * Code-behind for the view that AddComponentShower hosts; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ShewhartControlCards.ManualInput
{
    /// <summary>
    /// Interaction logic for AddComponentControl.xaml
    /// </summary>
    public partial class AddComponentControl : UserControl
    {
        public AddComponentControl()
        {
            InitializeComponent();
        }
    }
}
