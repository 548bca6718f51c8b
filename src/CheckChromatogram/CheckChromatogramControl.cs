/*
 * A WPF control that tracks chromatograms with check flags and the grid cells currently selected,
 * so that one Checked or Unchecked event sets the same flag on every selected row. The grid's
 * selection handler adds and removes row items in SelectedChroms, and the check handlers then loop
 * over that list. Both collections are created in the constructor and can be replaced through
 * setters that raise PropertyChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ShewhartControlCards.CheckChromatogram
{
    /// <summary>
    /// Логика взаимодействия для CheckChromatogramControl.xaml
    /// </summary>
    public partial class CheckChromatogramControl :INotifyPropertyChanged
    {
        private ObservableCollection<CheckableChromatogram> _checkableChromatograms;
        /// <summary>
        /// Holds one entry per selected cell, so a row with three selected cells appears three
        /// times; each removed cell drops one occurrence.
        /// </summary>
        private List<CheckableChromatogram> _selectedChroms;
        public CheckChromatogramControl()
        {
            InitializeComponent();
            _selectedChroms = new List<CheckableChromatogram>();
            _checkableChromatograms = new ObservableCollection<CheckableChromatogram>();
        }



        public ObservableCollection<CheckableChromatogram> CheckableChromatograms
        {
            get { return _checkableChromatograms; }
            // The setter raises PropertyChanged even when the same instance is assigned again, so
            // bindings always re-read the collection.
            set { _checkableChromatograms = value; OnPropertyChanged("CheckableChromatograms"); }
        }

        public List<CheckableChromatogram> SelectedChroms
        {
            get { return _selectedChroms; }
            set { _selectedChroms = value; OnPropertyChanged("SelectedChroms"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps the null check and the call on the same delegate if a
            // subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private void Chromatogram_OnChecked(object sender, RoutedEventArgs e)
        {

            // Rows that are checked already are set again without harm, so duplicate entries in
            // the list change nothing.
            foreach (var checkableChromatogram in SelectedChroms)
            {
                checkableChromatogram.IsChecked = true;
            }
        }

        private void Chromatogram_OnUnchecked(object sender, RoutedEventArgs e)
        {
            foreach (var checkableChromatogram in SelectedChroms)
            {
                checkableChromatogram.IsChecked = false;
            }
        }

        private void DataGrid_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Added cells are processed before removed ones, so a cell that is both added and
            // removed in one event nets out to no change.
            foreach (var addItem in e.AddedCells)
            {
                CheckableChromatogram customer = addItem.Item as CheckableChromatogram;
                SelectedChroms.Add(customer);
            }
            foreach (var removeItem in e.RemovedCells)
            {
                CheckableChromatogram customer = removeItem.Item as CheckableChromatogram;
                SelectedChroms.Remove(customer);
            }
        }
    }
}
