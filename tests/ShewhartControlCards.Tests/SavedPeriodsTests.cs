/*
 * Checks that a period list survives a round trip through XmlSerializer. One period with one
 * component, subgroup, criterion and observation is written to memory and read back. Each level is
 * then checked, down to the observation's peak, chromatogram and calibration. This also covers the
 * chromatogram model types that the periods carry, including the abstract calibration function.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Rennodex.Chromatogram.Model;
using ShewhartControlCards;
using Xunit;

namespace ShewhartControlCards.Tests
{
    public class SavedPeriodsTests
    {
        [Fact]
        public void PeriodsWrittenBySaveAreReadBackByOpen()
        {
            // CalibrationFunc is typed as the abstract CalibrationFunction. The XmlInclude
            // attributes on that class let the serializer write the polynomial subtype and create
            // it again, which the IsType check at the end relies on.
            var peak = new Peak { Name = "Benzene", CalibrationFunc = new PolynomialCalibrationFunction { K = new List<double> { 0.05, 0.0125 } } };
            // The Peak constructor already creates Calculation and its Concentration, so the value
            // can be set through them directly.
            peak.Calculation.Concentration.Value = 12.5;
            var chromatogram = new Chromatogram { AnalyseDate = new DateTime(2024, 1, 9, 9, 12, 0), User = "Petrov S." };
            var periods = new ObservableCollection<PeriodsCard>
            {
                new PeriodsCard
                {
                    PeriodName = "Period 1",
                    CardComponents = new ObservableCollection<CardTable>
                    {
                        new CardTable
                        {
                            ComponentName = "Benzene",
                            SubgroupCollection = new ObservableCollection<SubGroup>
                            {
                                new SubGroup
                                {
                                    IdRow = 1, XValue = 12.5, RValue = 0.4, AvgX = 12.4, AvgR = 0.3,
                                    CriterionX = new ObservableCollection<Criterion>
                                    {
                                        new Criterion { IdCriterion = "K1", NameCriterion = "one beyond", SatisfiesPoints = new List<int> { 3 } }
                                    },
                                    CriterionR = new ObservableCollection<Criterion>(),
                                    WatchGroupCollection = new ObservableCollection<Peaks>
                                    {
                                        new Peaks { ChromatogramData = chromatogram, PeakData = peak }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // Save and OpenFile both use this serializer for the periods part of a card.
            var serializer = new XmlSerializer(typeof(ObservableCollection<PeriodsCard>));
            var stream = new MemoryStream();
            serializer.Serialize(stream, periods);
            // Rewinds to the start; without this, Deserialize would begin at the end of the
            // written data and fail.
            stream.Position = 0;
            var read = (ObservableCollection<PeriodsCard>)serializer.Deserialize(stream);

            // Assert.Single fails unless there is exactly one item and returns that item, so each
            // level also shows that no extra entries were read.
            var period = Assert.Single(read);
            Assert.Equal("Period 1", period.PeriodName);
            var component = Assert.Single(period.CardComponents);
            Assert.Equal("Benzene", component.ComponentName);
            var subGroup = Assert.Single(component.SubgroupCollection);
            // IdRow is an int among doubles, so the array is double[] and IdRow 1 is compared as
            // 1.0.
            Assert.Equal(new[] { 1, 12.5, 0.4, 12.4, 0.3 }, new[] { subGroup.IdRow, subGroup.XValue, subGroup.RValue, subGroup.AvgX, subGroup.AvgR });
            var criterion = Assert.Single(subGroup.CriterionX);
            Assert.Equal("K1", criterion.IdCriterion);
            Assert.Equal(new[] { 3 }, criterion.SatisfiesPoints);
            var observation = Assert.Single(subGroup.WatchGroupCollection);
            Assert.Equal(12.5, observation.PeakData.Calculation.Concentration.Value);
            // DateTime equality compares ticks only, so the Kind the serializer reads back does
            // not affect this check.
            Assert.Equal(new DateTime(2024, 1, 9, 9, 12, 0), observation.ChromatogramData.AnalyseDate);
            Assert.Equal("Petrov S.", observation.ChromatogramData.User);
            var calibration = Assert.IsType<PolynomialCalibrationFunction>(observation.PeakData.CalibrationFunc);
            Assert.Equal(new[] { 0.05, 0.0125 }, calibration.K);
        }
    }
}
