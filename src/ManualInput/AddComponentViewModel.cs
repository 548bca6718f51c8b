/*
 * Holds the name typed for a new component and notifies bindings each time the NameComponent
 * setter runs.
 */
using ShewhartControlCards.HelperClasses;

namespace ShewhartControlCards.ManualInput
{
    public class AddComponentViewModel : PropertyChangedBaseClass
    {
        private string _nameComponent;
        public string NameComponent
        {
            get { return _nameComponent; }
            set { _nameComponent = value; OnPropertyChanged("NameComponent"); }
        }
    }
}
