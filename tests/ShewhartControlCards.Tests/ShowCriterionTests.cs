/*
 * Checks how the criterion view model turns a chosen criterion into a plot. The chosen tab's run
 * of points becomes the first series, the other lines are drawn whole, and PointsByDate decides
 * the kind of the first axis.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using ShewhartControlCards;
using ShewhartControlCards.ShowCriterion;
using Xunit;

namespace ShewhartControlCards.Tests
{
    public class ShowCriterionTests
    {
        private static ObservableCollection<DataPoint> Line(double y, int count)
        {
            // Point i has x = i and y = y + i, so Line(10, 8) gives y 11 to 18 at x 1 to 8, and
            // each line's values tell it apart.
            return new ObservableCollection<DataPoint>(Enumerable.Range(1, count).Select(i => new DataPoint(i, y + i)));
        }

        // Built as ShewhartViewModel.ShowCriterion builds it: values, centre line, control and warning lines.
        private static ShowCriterionViewModel Build(bool pointsByDate)
        {
            return new ShowCriterionViewModel
            {
                CriterionCollection = new ObservableCollection<Criterion>
                {
                    new Criterion { IdCriterion = "1", SatisfiesPoints = new List<int> { 0 } },
                    new Criterion { IdCriterion = "2", SatisfiesPoints = new List<int> { 2, 3, 5 } }
                },
                PointsCollection = new ObservableCollection<ObservableCollection<DataPoint>>
                {
                    Line(10, 8), Line(20, 8), Line(30, 8), Line(0, 8), Line(25, 8), Line(5, 8)
                },
                PointsByDate = pointsByDate
            };
        }

        [Fact]
        public void ChosenTabDrawsItsRunOfPointsAndWholeLimitLines()
        {
            var vm = Build(false);

            vm.SelectedTab = 1;

            var series = vm.OxyPlotModel.Series.Cast<LineSeries>().ToList();
            Assert.Equal(6, series.Count);
            // Tab 1 is the criterion with indices 2, 3 and 5, which are y 13, 14 and 16 on the
            // first line. The test expects the whole run from index 2 to 5, so 15 at index 4 is
            // drawn too.
            Assert.Equal(new[] { 13.0, 14.0, 15.0, 16.0 }, series[0].Points.Select(p => p.Y));
            Assert.All(series.Skip(1), s => Assert.Equal(8, s.Points.Count));
            Assert.IsType<LinearAxis>(vm.OxyPlotModel.Axes[0]);
        }

        [Fact]
        public void PointsByDateGivesDateAxis()
        {
            var vm = Build(true);

            Assert.IsType<DateTimeAxis>(vm.OxyPlotModel.Axes[0]);
            // The test expects a single point in the first series, matching the first criterion's
            // one index, 0.
            Assert.Single(vm.OxyPlotModel.Series.Cast<LineSeries>().First().Points);
        }
    }
}
