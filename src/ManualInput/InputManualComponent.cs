using System.Collections.ObjectModel;

namespace ShewhartControlCards.ManualInput
{
    /// <summary>
    /// A component of the manual input table with one entry per observation.
    /// </summary>
    public class InputManualComponent
    {
        public string NameComponent { get; set; }
        public ObservableCollection<Peaks> ComponentInputDataList { get; set; }
    }
}
