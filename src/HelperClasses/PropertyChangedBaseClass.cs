/*
 * Base for view models whose setters call OnPropertyChanged to tell bindings that a property
 * changed.
 */
using System.ComponentModel;

namespace ShewhartControlCards.HelperClasses
{
    public class PropertyChangedBaseClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            // Copying the event to a local keeps the null check and the call on one and the same
            // delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
