/*
 * Builds the point series for a Shewhart control chart for one period and one component of
 * PeriodCollection, then refreshes the chart layout and the result tables. DrawCard first empties
 * sixteen shared DataPoint lists. These hold the measured series, the centre line, the limits, the
 * warning lines and the zone lines for the X plot, plus their R-plot counterparts. It then walks
 * the period's subgroups and, for each one, appends a point to every list that the TypeCartId
 * branch fills. The limit formulas depend on the chart type and on whether standard values apply.
 * Next come the legend, plot-model, out-of-limit and criterion calls, inside a try whose
 * exceptions are only logged. A finally block then sets row spans and visibilities, builds the
 * tables and sets ResultCart, whether or not the try failed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Rennodex.Chromatogram.Manager;
using Rennodex.Chromatogram.Model;
using OxyPlot;
using OxyPlot.Axes;
using ShewhartControlCards.HelperClasses;
using ShewhartControlCards.Properties;

namespace ShewhartControlCards
{
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        #region Модель представления (Model View)

        /// <summary>
        /// Draws the chart for period indexPeriod and component indexComponent. Period 0 always
        /// serves as the reference: xRef, rsd and, in some branches, the centre lines come from it,
        /// whichever period is drawn. indexPeriod is not range-checked here. indexComponent is
        /// raised to 0 when negative but not checked against the upper bound. Both indexes are used
        /// before the try, so an out-of-range value throws out of DrawCard without the finally
        /// layout and table step running.
        /// </summary>
        private void DrawCard(int indexPeriod, int indexComponent)
        {
            // With no periods there is nothing to index, so the method leaves before the lists are
            // cleared. Whatever points the previous call produced therefore stay on the plots.
            if (PeriodCollection.Count == 0)
                return;

            //Точки для отображения на начальном графике
            if (indexComponent < 0)
                indexComponent = 0;
            // The reference mean and RSD are taken from period 0 for the chosen component. Only
            // the case 1 branch uses them.
            var xRef = PeriodCollection[0].CardComponents[indexComponent].PeriodAvgX;
            var rsd = PeriodCollection[0].CardComponents[indexComponent].Rsd;
            // Copies the drawn period's subgroups into a new ObservableCollection. The collection
            // is new, but its SubGroup items are the same objects. The same copy is later passed
            // to NoteCheckOutLimit and CheckCriterion, so the drawn points and the criterion
            // checks see the same subgroups in the same order.
            var subGroup = new ObservableCollection<SubGroup>(PeriodCollection[indexPeriod].CardComponents[indexComponent].SubgroupCollection);
            // Every series is emptied before any point is added. Without this, points from the
            // previous component or period would be appended to the new ones. Lists that the
            // chosen TypeCartId branch does not fill stay empty, for example the R lists for types
            // 0 to 3.
            Points.Clear();
            CentralPoints.Clear();
            UclPoints.Clear();
            LclPoints.Clear();
            PointsR.Clear();
            CentralPointsR.Clear();
            UclPointsR.Clear();
            LclPointsR.Clear();
            UWarningLine.Clear();
            LWarningLine.Clear();
            UWarningLineR.Clear();
            LWarningLineR.Clear();
            BZoneUp.Clear();
            BZoneDown.Clear();
            BZoneUpR.Clear();
            BZoneDownR.Clear();

            // Everything that may fail while computing points or configuring plots sits inside
            // this try. A failure partway through the loop leaves the lists holding only the
            // subgroups processed so far, and the finally block still lays out and tabulates from
            // that state.
            try
            {
                // Определяем, использовать ли стандартные значения для параметров (x- и r-карты)
                bool useStandardValues;
                // Standard values apply only when StandartVal is true and DataCollection is false.
                // Only cases 4, 6 and 7 consult the flag. Those cases then take the centre from
                // XType and the spread from ZeroMu instead of from the subgroups' own averages.
                if (this.StandartVal == true && this.DataCollection == true)
                    useStandardValues = false;
                else if (this.StandartVal == true)
                    useStandardValues = true;
                else
                    useStandardValues = false;

                //Расчет точек для отображения на начальном графике
                for (var i = 0; i < subGroup.Count; i++)
                {
                    #region Определение точек для диаграммы

                    // Each branch appends exactly one point per subgroup to each list it fills, so
                    // all filled lists end with subGroup.Count points and share x positions. A
                    // TypeCartId outside 0 to 7 adds nothing, which leaves every list empty and
                    // also skips the passport values later.
                    switch (TypeCartId)
                    {
                        // x-карта
                        case 0:
                        case 3:
                            Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                            // The centre and upper limit scale WiAvg by two different coefficient
                            // tables, Coefd2 and CoefD2, which differ only in letter case. Both
                            // are indexed by WatchNumber - 2, so WatchNumber 2 reads each table's
                            // first entry.
                            CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), Coefd2[WatchNumber - 2] * WiAvg));
                            UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD2[WatchNumber - 2] * WiAvg));
                            // The lower control line for this chart type is fixed at 0 rather than
                            // derived from WiAvg.
                            LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), 0));
                            // Each warning-line term is written as "* 2 / 3" and each zone term as
                            // "* 1 / 3", with the multiplication first. C# evaluates left to
                            // right, so the double is multiplied before the division and the
                            // result stays a double. Written as "2 / 3 * x", the integer division
                            // 2 / 3 would give 0 and the line would collapse onto the centre.
                            // The upper warning line sits two thirds of the way from the centre to
                            // the UCL. For example, with centre 10 and UCL 16 it is 10 + (6 * 2 /
                            // 3) = 14.
                            UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                            // The lower warning line and the lower zone line below both sit at 0,
                            // matching the zero lower limit. Only the upper side has distinct
                            // warning and zone levels.
                            LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), 0));
                            // The upper zone boundary sits one third of the way from the centre to
                            // the UCL. With centre 10 and UCL 16 it is 10 + 6 * 1 / 3 = 12. The
                            // first point of each list is used, so every point of this line
                            // repeats the level found for the first subgroup.
                            BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                            BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), 0));
                            break;
                        // Xi-R карта
                        case 1:
                            // The centre and limits come from period 0's xRef and rsd, so they
                            // stay the same across subgroups and across periods. The lines sit at
                            // three and two multiples of rsd around xRef. With xRef 10 and rsd 2
                            // the UCL is 16, the LCL is 4, the upper warning line is 14 and the
                            // lower warning line is 6.
                            Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                            CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef));
                            UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef + 3 * rsd));
                            // A negative lower limit is clipped to 0 for the LCL. With xRef 10 and
                            // rsd 4 the raw value 10 - 12 = -2 becomes 0.
                            var lowerLimit = xRef - 3 * rsd;
                            LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimit < 0 ? 0 : lowerLimit));
                            UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef + 2 * rsd));
                            // When the raw lower limit is zero or negative, the lower warning line
                            // is also set to 0 instead of xRef - 2 * rsd. With xRef 10 and rsd 4
                            // it is 0, not 2. Note the <= here against the < used for the LCL.
                            LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimit <= 0 ? 0 : xRef - 2 * rsd));
                            BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                            // The lower zone line is measured from the clipped LCL stored in
                            // LclPoints[0]. With centre 10 and a clipped LCL of 0 it is 10 - 10 /
                            // 3, about 6.67.
                            BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));
                            break;
                        // Xi-S2 карта
                        case 2:
                            Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                            CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup.First().XValue));
                            UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup.First().XValue + subGroup.First().XValue * Deviation / 100));
                            // The lower limit is clipped to 0 when negative. When it is zero or
                            // below, the lower warning line below also drops to 0.
                            var lowerDeviationLimit = subGroup.First().XValue - subGroup.First().XValue * Deviation / 100;
                            LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerDeviationLimit < 0 ? 0 : lowerDeviationLimit));
                            UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                            LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerDeviationLimit <= 0 ? 0 : CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 2 / 3));
                            BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                            BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));
                            // CartX is set here and nowhere else in this method. The finally block
                            // reads it to choose the layout, so type 2 gets the X-only layout even
                            // though it fills no R series.
                            CartX = true;
                            break;
                        // xi - Ri карта и EWMA-карта
                        case 4:
                            // Cases 4, 6 and 7 each have a standard-values branch and a
                            // data-driven branch. Each branch fills both the X and the R series,
                            // so both plots have points for these types.
                            if (useStandardValues)
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                // Under standard values the centre is XType and the limits sit
                                // three ZeroMu above and below it. With XType 20 and ZeroMu 1 the
                                // lines are 23 and 17, the upper warning line is 22 and the upper
                                // zone line is 21.
                                CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType));
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType + 3 * ZeroMu));
                                var lowerLimitX = XType - 3 * ZeroMu;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX < 0 ? 0 : lowerLimitX));
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX <= 0 ? 0 : CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 2 / 3));
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));
                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                // The R centre is ZeroR, and the R limits scale ZeroMu by the
                                // first entries of CoefD2 and CoefD1. Index 0 is fixed here, so
                                // these limits do not depend on WatchNumber.
                                CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), ZeroR));
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD2[0] * ZeroMu));
                                var lowerLimitR = CoefD1[0] * ZeroMu;
                                // A lower R limit of zero or below is shown as 0. The lower R
                                // warning line below then also collapses to 0, by the same <=
                                // test.
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR <= 0 ? 0 : lowerLimitR));
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 2 / 3 + CentralPointsR[0].Y));
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR <= 0 ? 0 : CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 2 / 3));
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 1 / 3 + CentralPointsR[0].Y));
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 1 / 3));
                            }
                            else
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                // When data collection is on, more than one period exists and a
                                // later period is drawn, the centre for subgroup i comes from
                                // period 0's subgroup i. Period 0 must then have at least as many
                                // subgroups as the drawn period for the index to reach every i. In
                                // every other case the drawn subgroup's own AvgX is used.
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgX));
                                else
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX));
                                // The limits are built around the drawn subgroup's own AvgX even
                                // when the centre came from period 0. The half-width is (3 /
                                // Coefd2[0]) * AvgR, since division and multiplication group left
                                // to right. With a coefficient of 2 and AvgR 4 it is 6, so AvgX 10
                                // gives a UCL of 16.
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX + 3 / Coefd2[0] * subGroup[i].AvgR));
                                var lowerLimitX = subGroup[i].AvgX - 3 / Coefd2[0] * subGroup[i].AvgR;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX < 0 ? 0 : lowerLimitX));
                                // The warning and zone lines take their levels from the first
                                // point of UclPoints, CentralPoints and LclPoints. Here the limits
                                // can differ per subgroup, yet these lines stay at the level of
                                // the first subgroup for every x.
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX <= 0 ? 0 : CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 2 / 3));
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));
                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                // The R centre follows the same period-0 rule as the X centre
                                // above, using period 0's AvgR for subgroup i when a later period
                                // is drawn with data collection on.
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgR));
                                else
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgR));
                                // The R limits scale the subgroup's AvgR by the first entries of
                                // CoefD4 and CoefD3. A negative lower value is clipped to 0.
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD4[0] * subGroup[i].AvgR));
                                var lowerLimitR = CoefD3[0] * subGroup[i].AvgR;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR < 0 ? 0 : lowerLimitR));
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 2 / 3 + CentralPointsR[0].Y));
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR <= 0 ? 0 : CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 2 / 3));
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 1 / 3 + CentralPointsR[0].Y));
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 1 / 3));
                            }
                            break;

                        //Xi-SRi карта
                        case 5:
                            // The centre is each subgroup's AvgX, and the limits are AvgX plus or
                            // minus CoefA4[WatchNumber - 2] * AvgR. Unlike cases 4, 6 and 7, this
                            // branch never takes the centre from period 0.
                            Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                            CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX));
                            UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX + CoefA4[WatchNumber - 2] * subGroup[i].AvgR));
                            // The lower limit is clipped to 0 when negative. When it is zero or
                            // below, the lower warning line also becomes 0.
                            var lowerLimitMedian = subGroup[i].AvgX - CoefA4[WatchNumber - 2] * subGroup[i].AvgR;
                            LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitMedian < 0 ? 0 : lowerLimitMedian));
                            UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                            LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitMedian <= 0 ? 0 : CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 2 / 3));
                            BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                            BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));
                            // The R series plots RValue around each subgroup's AvgR. Its limits
                            // are CoefD4 and CoefD3 at WatchNumber - 2 times AvgR.
                            PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                            CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgR));
                            UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD4[WatchNumber - 2] * subGroup[i].AvgR));
                            var lowerLimitMedianR = CoefD3[WatchNumber - 2] * subGroup[i].AvgR;
                            LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitMedianR < 0 ? 0 : lowerLimitMedianR));
                            UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 2 / 3 + CentralPointsR[0].Y));
                            LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitMedianR <= 0 ? 0 : CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 2 / 3));
                            BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 1 / 3 + CentralPointsR[0].Y));
                            BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 1 / 3));
                            break;
                        // This case has no label in the code. It computes X limits from CoefA1
                        // with ZeroMu under standard values, and from CoefA2 with AvgR otherwise.
                        // All coefficient tables are indexed by WatchNumber - 2.
                        case 6:
                            if (useStandardValues)
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType));
                                // Under standard values the X limits are XType plus or minus
                                // CoefA1[WatchNumber - 2] * ZeroMu. The LCL is clipped at 0 as in
                                // the other branches.
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType + CoefA1[WatchNumber - 2] * ZeroMu));
                                var lowerLimitX = XType - CoefA1[WatchNumber - 2] * ZeroMu;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX < 0 ? 0 : lowerLimitX));
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX <= 0 ? 0 : CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 2 / 3));
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));

                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                // The R centre here is Coefd2 times ZeroMu rather than ZeroR. The
                                // R limits are CoefD2 and CoefD1 times ZeroMu, all at WatchNumber
                                // - 2.
                                CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), Coefd2[WatchNumber - 2] * ZeroMu));
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD2[WatchNumber - 2] * ZeroMu));
                                var lowerLimitR = CoefD1[WatchNumber - 2] * ZeroMu;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR < 0 ? 0 : lowerLimitR));
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 2 / 3 + CentralPointsR[0].Y));
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR <= 0 ? 0 : CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 2 / 3));
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 1 / 3 + CentralPointsR[0].Y));
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 1 / 3));
                            }
                            else
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                // The centre comes from period 0's subgroup i under the same
                                // conditions as in case 4. The limits use the drawn subgroup's
                                // AvgX and AvgR with CoefA2.
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgX));
                                else
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX));
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX + CoefA2[WatchNumber - 2] * subGroup[i].AvgR));
                                var lowerLimitX = subGroup[i].AvgX - CoefA2[WatchNumber - 2] * subGroup[i].AvgR;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX < 0 ? 0 : lowerLimitX));
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX <= 0 ? 0 : CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 2 / 3));
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));

                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgR));
                                else
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgR));
                                // The data-driven R limits scale AvgR by CoefD4 and CoefD3 at
                                // WatchNumber - 2. With a CoefD4 entry of 2 and AvgR 3, the upper
                                // R line is 6.
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD4[WatchNumber - 2] * subGroup[i].AvgR));
                                var lowerLimitR = CoefD3[WatchNumber - 2] * subGroup[i].AvgR;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR < 0 ? 0 : lowerLimitR));
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 2 / 3 + CentralPointsR[0].Y));
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR <= 0 ? 0 : CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 2 / 3));
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 1 / 3 + CentralPointsR[0].Y));
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 1 / 3));
                            }
                            break;
                        // This case has no label in the code. It matches case 6 in structure, but
                        // with CoefA3 for the data-driven X limits and the B-series tables for the
                        // R limits.
                        case 7:
                            if (useStandardValues)
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType));
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType + CoefA1[WatchNumber - 2] * ZeroMu));
                                var lowerLimitX = XType - CoefA1[WatchNumber - 2] * ZeroMu;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX < 0 ? 0 : lowerLimitX));
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX <= 0 ? 0 : CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 2 / 3));
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));
                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), ZeroR));
                                // The R centre is ZeroR, and the R limits are CoefB6 and CoefB5 at
                                // WatchNumber - 2 times ZeroMu. A negative lower value becomes 0.
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefB6[WatchNumber - 2] * ZeroMu));
                                var lowerLimitR = CoefB5[WatchNumber - 2] * ZeroMu;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR < 0 ? 0 : lowerLimitR));
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 2 / 3 + CentralPointsR[0].Y));
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR <= 0 ? 0 : CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 2 / 3));
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 1 / 3 + CentralPointsR[0].Y));
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 1 / 3));
                            }
                            else
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgX));
                                else
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX));
                                // The data-driven X limits are AvgX plus or minus
                                // CoefA3[WatchNumber - 2] * AvgR, again around the drawn
                                // subgroup's own AvgX.
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX + CoefA3[WatchNumber - 2] * subGroup[i].AvgR));
                                var lowerLimitX = subGroup[i].AvgX - CoefA3[WatchNumber - 2] * subGroup[i].AvgR;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX < 0 ? 0 : lowerLimitX));
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 2 / 3 + CentralPoints[0].Y));
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitX <= 0 ? 0 : CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 2 / 3));
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPoints[0].Y - CentralPoints[0].Y) * 1 / 3 + CentralPoints[0].Y));
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPoints[0].Y - (CentralPoints[0].Y - LclPoints[0].Y) * 1 / 3));
                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgR));
                                else
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgR));
                                // The data-driven R limits are CoefB4 and CoefB3 at WatchNumber -
                                // 2 times the subgroup's AvgR.
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefB4[WatchNumber - 2] * subGroup[i].AvgR));
                                var lowerLimitR = CoefB3[WatchNumber - 2] * subGroup[i].AvgR;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR < 0 ? 0 : lowerLimitR));
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 2 / 3 + CentralPointsR[0].Y));
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimitR <= 0 ? 0 : CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 2 / 3));
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), (UclPointsR[0].Y - CentralPointsR[0].Y) * 1 / 3 + CentralPointsR[0].Y));
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CentralPointsR[0].Y - (CentralPointsR[0].Y - LclPointsR[0].Y) * 1 / 3));
                            }
                            break;
                    }

                    #endregion
                }

                // These calls run only after every subgroup has been processed without an
                // exception, so the plots are configured from fully filled lists. The R plot model
                // is set up only for types above 3, the same types whose branches fill the R
                // series.
                SetLegendTitle();
                SetupPlotModelX();
                if (TypeCartId > 3)
                    SetupPlotModelR();

                // The drawn indexes are stored after the out-of-limit note and before
                // CheckCriterion runs. A failure in any earlier step leaves IndexPeriod and
                // IndexComponent at the values from the last successful draw.
                NoteCheckOutLimit(subGroup, indexPeriod, indexComponent);
                IndexPeriod = indexPeriod;
                IndexComponent = indexComponent;
                CheckCriterion(subGroup);
            }
            catch (Exception exception)
            {
                // The exception is logged and not rethrown, so callers never learn that drawing
                // failed. The finally block below still runs.
                Logger.Write(exception);
            }
            finally
            {
                #region Расчет высоты и ширины поля для диаграмм

                // With both flags set, each plot spans one row and the R plot sits in grid row 1.
                // When neither flag is set and TypeCartId is 4 or more, no branch here matches and
                // the spans and visibilities stay as they were.
                if (CartX && CartR)
                {
                    XSpanRow = 1;
                    RSpanRow = 1;
                    RGridRow = 1;
                    XPlotVisibility = Visibility.Visible;
                    RPlotVisibility = Visibility.Visible;
                }
                else if (CartX)
                {
                    XSpanRow = 2;
                    RSpanRow = 1;
                    RPlotVisibility = Visibility.Hidden;
                    XPlotVisibility = Visibility.Visible;
                }
                else if (CartR)
                {
                    // With only R shown, the R plot moves up to row 0 and spans both rows, filling
                    // the space of the hidden X plot.
                    RGridRow = 0;
                    RSpanRow = 2;
                    XPlotVisibility = Visibility.Hidden;
                    RPlotVisibility = Visibility.Visible;
                }
                else if (CartX == false && CartR == false && TypeCartId < 4)
                {
                    // Both sub-branches assign the same values, so every type below 4 gets the
                    // X-only layout: X spans two rows and R is hidden.
                    if (TypeCartId == 2) // Для карты Xi-S2
                    {
                        XSpanRow = 2;
                        RSpanRow = 1;
                        RPlotVisibility = Visibility.Hidden;
                        XPlotVisibility = Visibility.Visible;
                    }
                    else // Для карт x, Xi-R
                    {
                        XSpanRow = 2;
                        RSpanRow = 1;
                        RPlotVisibility = Visibility.Hidden;
                        XPlotVisibility = Visibility.Visible;
                    }
                }
                #endregion

                #region Вывод данных в таблицы

                // The tables are built in the finally block, so they are refreshed even when the
                // point calculation failed, using whatever the lists hold at that moment.
                CreateAutoTable(indexPeriod, indexComponent);
                // Passport values are added only for non-manual input and only when at least one
                // centre list has points. An empty period, an unlisted TypeCartId or a failure on
                // the first subgroup therefore adds none.
                if (!ManualInput)
                    if (CentralPoints.Count != 0 || CentralPointsR.Count != 0)
                        AddPassportValue(indexPeriod);

                // CreateOutput must run before _outputValue is read, because ResultCart takes its
                // sixth entry (index 5). The array must hold at least six values at this point.
                CreateOutput(indexPeriod, indexComponent);
                ResultCart = _outputValue[5];

                #endregion
            }
        }

        #endregion
    }
}
