using Rennodex.Chromatogram.Model;
using ShewhartControlCards.HelperClasses;

namespace ShewhartControlCards
{
    /// <summary>
    /// A row of the component list, represented by one of its peaks.
    /// </summary>
    public class ViewComponent : PropertyChangedBaseClass
    {
        private bool _checkedComponent;

        public bool CheckedComponent
        {
            get
            {
                return _checkedComponent;
            }
            set
            {
                _checkedComponent = value;
                OnPropertyChanged("CheckedComponent");
            }
        }

        public Peaks PeaksView { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A row of the operator list; PeaksUser.ChromatogramData.User holds the operator name.
    /// </summary>
    public class Operator : PropertyChangedBaseClass
    {
        private bool _checkedUser;

        public bool CheckedUser
        {
            get
            {
                return _checkedUser;
            }
            set
            {
                _checkedUser = value;
                OnPropertyChanged("CheckedUser");
            }
        }

        public Peaks PeaksUser { get; set; }
    }

    /// <summary>
    /// A chromatogram of the individual chromatogram dialog with its tick.
    /// </summary>
    public class CheckableChromatogram : PropertyChangedBaseClass
    {
        private bool _isChecked;

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public Chromatogram ChromatogramData { get; set; }
    }
}
