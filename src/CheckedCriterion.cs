/*
 * Pairs a Criterion with a checked flag, and each property setter passes its own property name to
 * the base class's OnPropertyChanged after storing the new value.
 */
using ShewhartControlCards.HelperClasses;

namespace ShewhartControlCards
{
    public class CheckedCriterion : PropertyChangedBaseClass
    {
        private bool _isChecked;
        private Criterion _criterion;

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Notification is raised on every assignment, even when the new value equals the
                // stored one.
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public Criterion Criterion
        {
            get
            {
                return _criterion;
            }
            set
            {
                _criterion = value;
                OnPropertyChanged("Criterion");
            }
        }
    }
}
