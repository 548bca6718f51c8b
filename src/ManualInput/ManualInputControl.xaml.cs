using System.Windows.Controls;

namespace ShewhartControlCards.ManualInput
{
    /// <summary>
    /// Interaction logic for ManualInputControl.xaml
    /// </summary>
    public partial class ManualInputControl : UserControl
    {
        public ManualInputControl()
        {
            // Creates the ComponentDg grid declared in the XAML.
            InitializeComponent();
        }
    }
}
