/*
 * Holds the data for one criterion chart and rebuilds an OxyPlot model from it. Callers fill
 * PointsCollection with six point lists and CriterionCollection with criteria. Assigning
 * SelectedTab or PointsByDate then calls SplitCollection. SplitCollection clears the plot, picks a
 * date or numeric bottom axis, copies the selected criterion's span of points and the five
 * reference lines into series, and redraws. Both collections must be set before either of those
 * two properties is assigned.
 */
using System.Collections.ObjectModel;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using ShewhartControlCards.HelperClasses;

namespace ShewhartControlCards.ShowCriterion
{
    public class ShowCriterionViewModel : PropertyChangedBaseClass
    {
        /// <summary>
        /// Chooses the bottom axis in SplitCollection: a date-time axis when true, a plain numeric
        /// axis when false.
        /// </summary>
        private bool _pointsByDate;
        private PlotModel _oxyPlotModel;
        /// <summary>
        /// Index into CriterionCollection of the criterion whose points are drawn.
        /// </summary>
        private int _selectedTab;
        private ObservableCollection<ObservableCollection<DataPoint>> _pointsCollection;
        private ObservableCollection<DataPoint> _listPoints;
        private ObservableCollection<Criterion> _criterionCollection;

        public bool PointsByDate
        {
            get { return _pointsByDate; }
            set
            {
                _pointsByDate = value;
                OnPropertyChanged("PointsByDate");
                // Rebuilds the plot on every assignment, even when the value is unchanged, so
                // PointsCollection and CriterionCollection must already be set because
                // SplitCollection indexes into both.
                SplitCollection();
            }
        }

        public ShowCriterionViewModel()
        {
            // Starts with an empty plot so SplitCollection can clear and refill its axes and
            // series without a null check.
            _oxyPlotModel = new PlotModel();
        }

        public PlotModel OxyPlotModel
        {
            get { return _oxyPlotModel; }
            set
            {
                _oxyPlotModel = value;
                OnPropertyChanged("OxyPlotModel");
            }
        }

        public int SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                OnPropertyChanged("SelectedTab");
                // SelectedTab must be a valid index into CriterionCollection, since
                // SplitCollection reads CriterionCollection[SelectedTab] straight away.
                SplitCollection();
            }
        }

        //    Array Format : 0 - Satisfies Points
        //                   1 - Central Line
        //                   2 - Low Rule
        //                   3 - High Rule
        //                   4 - Low sigma
        //                   5 - High sigma
        public ObservableCollection<ObservableCollection<DataPoint>> PointsCollection
        {
            get { return _pointsCollection; }
            set
            {
                _pointsCollection = value;
                OnPropertyChanged("PointsCollection");
            }
        }

        public ObservableCollection<DataPoint> ListPoint
        {
            get { return _listPoints; }
            set
            {
                _listPoints = value;
                OnPropertyChanged("ListPoint");
            }
        }

        public ObservableCollection<Criterion> CriterionCollection
        {
            get { return _criterionCollection; }
            set
            {
                _criterionCollection = value;
                OnPropertyChanged("CriterionCollection");
            }
        }

        private void SplitCollection()
        {
            // Clearing first makes each call replace the previous chart instead of stacking new
            // axes and series onto it.
            OxyPlotModel.Axes.Clear();
            OxyPlotModel.Series.Clear();
            if (PointsByDate)
            {
                // The X values are shown as dates, with the date on one line and the time below
                // it, and the tick interval type is days.
                OxyPlotModel.Axes.Add(new DateTimeAxis
                {
                    MajorGridlineStyle = LineStyle.Dot,
                    Position = AxisPosition.Bottom,
                    StringFormat = "yyyy-MM-dd" + "\n" + "HH:mm:ss",
                    IntervalType = DateTimeIntervalType.Days,
                    IntervalLength = 50
                });
            }
            else
            {
                OxyPlotModel.Axes.Add(new LinearAxis
                {
                    MajorGridlineStyle = LineStyle.Dot,
                    Position = AxisPosition.Bottom
                });
            }
            OxyPlotModel.Axes.Add(new LinearAxis
            {
                MajorGridlineStyle = LineStyle.Dot,
                Position = AxisPosition.Left
            });

            // A blue line with yellow square markers outlined in black, so the points meeting the
            // criterion stand out from the plain reference lines.
            var satisfiedPointsSeries = new LineSeries
            {
                Color = OxyColor.FromRgb(0,0,255),
                MarkerSize = 4,
                MarkerType = MarkerType.Square,
                MarkerStroke = OxyColors.Black,
                MarkerFill = OxyColor.FromRgb(255, 255, 0)
            };
            var centralLineSeries = new LineSeries {Color = OxyColor.FromRgb(100, 100, 100)};
            var lowRuleSeries = new LineSeries { Color = OxyColor.FromRgb(255, 0, 0) };
            var highRuleSeries = new LineSeries { Color = OxyColor.FromRgb(255, 0, 0) };
            var lowSigma = new LineSeries { Color = OxyColor.FromRgb(0, 255, 0) };
            var highSigma = new LineSeries { Color = OxyColor.FromRgb(0, 255, 0) };
           
            // Copies every point from the first to the last index in SatisfiesPoints, including
            // unlisted indices between them, and stops early at the end of PointsCollection[0].
            // For example, with SatisfiesPoints {3, 5, 7} and six points, indices 3, 4 and 5 are
            // added and the loop breaks at 6. An empty SatisfiesPoints makes First throw.
            for (int i = CriterionCollection[SelectedTab].SatisfiesPoints.First(); i <= CriterionCollection[SelectedTab].SatisfiesPoints.Last(); i++)
            {
                if (i == PointsCollection[0].Count)
                    break;
                satisfiedPointsSeries.Points.Add(PointsCollection[0][i]);
            }
            
            // The break at i == Count ends each loop before the index leaves the list, so every
            // reference line is copied whole from its slot.
            for (int i = 0; i <= PointsCollection[1].Count; i++)
            {
                if (i == PointsCollection[1].Count)
                    break;
                centralLineSeries.Points.Add(PointsCollection[1][i]);
            }
            for (int i = 0; i <= PointsCollection[2].Count; i++)
            {
                if (i == PointsCollection[2].Count)
                    break;
                lowRuleSeries.Points.Add(PointsCollection[2][i]);
            }
            for (int i = 0; i <= PointsCollection[3].Count; i++)
            {
                if (i == PointsCollection[3].Count)
                    break;
                highRuleSeries.Points.Add(PointsCollection[3][i]);
            }
            for (int i = 0; i <= PointsCollection[4].Count; i++)
            {
                if (i == PointsCollection[4].Count)
                    break;
                lowSigma.Points.Add(PointsCollection[4][i]);
            }
            for (int i = 0; i <= PointsCollection[5].Count; i++)
            {
                if (i == PointsCollection[5].Count)
                    break;
                highSigma.Points.Add(PointsCollection[5][i]);
            }

            OxyPlotModel.Series.Add(satisfiedPointsSeries);
            OxyPlotModel.Series.Add(centralLineSeries);
            OxyPlotModel.Series.Add(lowRuleSeries);
            OxyPlotModel.Series.Add(highRuleSeries);
            OxyPlotModel.Series.Add(lowSigma);
            OxyPlotModel.Series.Add(highSigma);
            // Passing true makes OxyPlot re-read the series data before redrawing, so the new
            // points appear.
            OxyPlotModel.InvalidatePlot(true);
        }
    }
}
