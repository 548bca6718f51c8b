using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ShewhartControlCards.HelperClasses
{
    /// <summary>
    /// Attached behavior that keeps a DataGrid's columns in step with a bound collection of
    /// columns. Columns declared on the grid itself stay; only the collection's columns are added
    /// and removed.
    /// </summary>
    public static class DataGridColumnsBehavior
    {
        public static readonly DependencyProperty BindableColumnsProperty =
            DependencyProperty.RegisterAttached(
                "BindableColumns",
                typeof(ObservableCollection<DataGridColumn>),
                typeof(DataGridColumnsBehavior),
                new PropertyMetadata(BindableColumnsCallBack));

        /// <summary>
        /// The link between a grid and the collection bound to it, kept on the grid so it can be
        /// undone when another collection is bound.
        /// </summary>
        private static readonly DependencyProperty ColumnsLinkProperty =
            DependencyProperty.RegisterAttached(
                "ColumnsLink",
                typeof(ColumnsLink),
                typeof(DataGridColumnsBehavior));

        public static void SetBindableColumns(DataGrid obj, ObservableCollection<DataGridColumn> value)
        {
            obj.SetValue(BindableColumnsProperty, value);
        }

        public static ObservableCollection<DataGridColumn> GetBindableColumns(DataGrid obj)
        {
            return (ObservableCollection<DataGridColumn>)obj.GetValue(BindableColumnsProperty);
        }

        private static void BindableColumnsCallBack(DependencyObject obj,
                                                    DependencyPropertyChangedEventArgs args)
        {
            DataGrid dataGrid = obj as DataGrid;
            if (dataGrid == null)
                return;

            var oldLink = dataGrid.GetValue(ColumnsLinkProperty) as ColumnsLink;
            if (oldLink != null)
            {
                oldLink.Detach();
                dataGrid.ClearValue(ColumnsLinkProperty);
            }

            var columns = args.NewValue as ObservableCollection<DataGridColumn>;
            if (columns != null)
            {
                dataGrid.SetValue(ColumnsLinkProperty, new ColumnsLink(dataGrid, columns));
            }
        }

        private class ColumnsLink
        {
            private readonly DataGrid _dataGrid;
            private readonly ObservableCollection<DataGridColumn> _columns;

            // The columns this link put into the grid: after a Reset the collection no longer
            // tells which they were.
            private readonly List<DataGridColumn> _added = new List<DataGridColumn>();

            public ColumnsLink(DataGrid dataGrid, ObservableCollection<DataGridColumn> columns)
            {
                _dataGrid = dataGrid;
                _columns = columns;
                AddColumns(_columns);
                _columns.CollectionChanged += OnCollectionChanged;
            }

            public void Detach()
            {
                _columns.CollectionChanged -= OnCollectionChanged;
                RemoveColumns(new List<DataGridColumn>(_added));
            }

            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Move needs nothing: the grid shows its columns in DisplayIndex order.
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        AddColumns(e.NewItems);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        RemoveColumns(e.OldItems);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        RemoveColumns(e.OldItems);
                        AddColumns(e.NewItems);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        RemoveColumns(new List<DataGridColumn>(_added));
                        AddColumns(_columns);
                        break;
                }
            }

            private void AddColumns(IList columns)
            {
                foreach (DataGridColumn column in columns)
                {
                    // A column that comes with a DisplayIndex equal to another one's can make the
                    // grid throw, so it goes in without one and is then moved there, pushing the
                    // column at that place on. The view model numbers its columns from 1, after
                    // the grid's own "№" column.
                    int displayIndex = column.DisplayIndex;
                    column.ClearValue(DataGridColumn.DisplayIndexProperty);
                    _dataGrid.Columns.Add(column);
                    _added.Add(column);
                    if (displayIndex >= 0 && displayIndex < _dataGrid.Columns.Count)
                    {
                        column.DisplayIndex = displayIndex;
                    }
                }
            }

            private void RemoveColumns(IList columns)
            {
                foreach (DataGridColumn column in columns)
                {
                    _dataGrid.Columns.Remove(column);
                    _added.Remove(column);
                }
            }
        }
    }
}
