/*
 * Backs the manual input table: a collection of InputManualComponent rows plus a column set
 * rebuilt whenever NumberColumns is assigned. Column i reads and writes the concentration of the
 * i-th entry of each row's ComponentInputDataList through StringToDoubleConverter.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ShewhartControlCards.HelperClasses;

namespace ShewhartControlCards.ManualInput
{
    public class ManualInputViewModel : PropertyChangedBaseClass
    {
        private ObservableCollection<InputManualComponent> _inputComponentCollection;
        public ObservableCollection<InputManualComponent> InputComponentCollection
        {
            get { return _inputComponentCollection; }
            set { _inputComponentCollection = value; OnPropertyChanged("InputComponentCollection"); }
        }

        private int _numberColumns;
        public int NumberColumns
        {
            get { return _numberColumns; }
            // Notifies before rebuilding, so DgColumns reflects the new count only after this
            // setter finishes; zero or a negative value leaves an empty column set.
            set { _numberColumns = value; OnPropertyChanged("NumberColumns"); CreateColumns(NumberColumns); }
        }

        private ObservableCollection<DataGridColumn> _dgColumns;
        public ObservableCollection<DataGridColumn> DgColumns
        {
            get { return _dgColumns; }
            set { _dgColumns = value; OnPropertyChanged("DgColumns"); }
        }

        private void CreateColumns(int numColumns)
        {
            // A new collection is assigned rather than the old one cleared, so views bound to
            // DgColumns are told through the property change.
            DgColumns = new ObservableCollection<DataGridColumn>();
            for (var i = 0; i < numColumns; i++)
            {
                // For i = 2 the column is headed X3 and binds each row's
                // ComponentInputDataList[2].
                var dataGridColumn = new DataGridTextColumn
                {
                    Header = $"X{i + 1}",
                    Binding = new Binding
                    {
                        Path = new PropertyPath("ComponentInputDataList[" + i + "].PeakData.Calculation.Concentration.Value"),
                        Mode = BindingMode.TwoWay,
                        Converter = new StringToDoubleConverter()
                    }
                };

                // Adds to the fresh list set above, which the view is told of, not to the previous
                // one.
                DgColumns.Add(dataGridColumn);
            }
        }
    }
}
