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
        /// Rebuilds every plotted series for one period and one component: the measured points,
        /// centre line, control limits, warning lines and zone B bounds, for the X chart and, for
        /// types above 3, the R chart too. After that it lays out the plot area and fills the
        /// tables. A failure inside the calculation is logged rather than thrown, and the layout
        /// and table steps in the finally block still run.
        /// </summary>
        private void DrawCard(int indexPeriod, int indexComponent)
        {
            if (PeriodCollection.Count == 0)
                return;

            //Точки для отображения на начальном графике
            if (indexComponent < 0)
                indexComponent = 0;
            // The reference mean and RSD are always read from period 0, whatever indexPeriod is,
            // so every period of the component is judged against the first period. indexComponent
            // must also be valid in period 0.
            var xRef = PeriodCollection[0].CardComponents[indexComponent].PeriodAvgX;
            var rsd = PeriodCollection[0].CardComponents[indexComponent].Rsd;
            var subGroup = new ObservableCollection<SubGroup>(PeriodCollection[indexPeriod].CardComponents[indexComponent].SubgroupCollection);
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

            try
            {
                // Определяем, использовать ли стандартные значения для параметров (x- и r-карты)
                bool useStandardValues;
                // Standard values are used only when StandartVal is set and DataCollection is not.
                // When both are set, the limits are computed from the collected data instead.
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

                    switch (TypeCartId)
                    {
                        // x-карта
                        case 0:
                        case 3:
                            Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                            // Coefficient tables are indexed by WatchNumber - 2, so the first
                            // entry belongs to subgroups of two observations. WatchNumber below 2,
                            // or beyond the table, throws.
                            CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), Coefd2[WatchNumber - 2] * WiAvg));
                            UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD2[WatchNumber - 2] * WiAvg));
                            // On this chart the lower limit, the lower warning line and the lower
                            // zone bound are all fixed at zero.
                            LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), 0));
                            // Each warning-line term is written as "* 2 / 3" and each zone term as
                            // "* 1 / 3", with the multiplication first. C# evaluates left to
                            // right, so the double is multiplied before the division and the
                            // result stays a double. Written as "2 / 3 * x", the integer division
                            // 2 / 3 would give 0 and the line would collapse onto the centre.
                            double xRef1 = UclPoints[0].Y;
                            // The upper warning line sits two thirds of the way from the centre to
                            // the UCL. For example, with centre 10 and UCL 16 it is 10 + (6 * 2 /
                            // 3) = 14.
                            double xRef2 = (xRef1 - CentralPoints[0].Y) * 2 / 3;
                            double xRef3 = xRef2 + CentralPoints[0].Y;
                            UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef3));
                            LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), 0));
                            double xRef4 = UclPoints[0].Y;
                            // The zone B bound sits one third of the way from the centre to the
                            // UCL. With centre 10 and UCL 16 it is 10 + 2 = 12.
                            double xRef5 = (xRef4 - CentralPoints[0].Y) * 1 / 3;
                            double xRef6 = xRef5 + CentralPoints[0].Y;
                            BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef6));
                            BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), 0));
                            break;
                        // Xi-R карта
                        case 1:
                            Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                            CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef));
                            UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef + 3 * rsd));
                            var lowerLimit = xRef - 3 * rsd;
                            // A negative lower limit is clamped to zero because the plotted
                            // quantity cannot go below zero. For example, xRef 10 and rsd 4 give
                            // -2, which is drawn as 0.
                            LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimit < 0 ? 0 : lowerLimit));
                            var xShouldBe = xRef + 2 * rsd;
                            UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xShouldBe));
                            var xUpperRef = xRef - 2 * rsd;
                            // When the lower limit is zero or less, the lower warning line is also
                            // drawn at zero. Otherwise it is xRef - 2*rsd; with xRef 10 and rsd 2
                            // that gives UCL 16, LCL 4, upper warning 14 and lower warning 6.
                            LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lowerLimit <= 0 ? 0 : xUpperRef));
                            double xRef7 = UclPoints[0].Y;
                            double xRef8 = (xRef7 - CentralPoints[0].Y) * 1 / 3;
                            double xRef9 = xRef8 + CentralPoints[0].Y;
                            BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef9));
                            double xRef10 = CentralPoints[0].Y;
                            double xRef11 = CentralPoints[0].Y;
                            // The lower zone bound is measured from the clamped LCL. With centre
                            // 10 and LCL clamped to 0, it is 10 - 10/3, about 6.67, not a
                            // symmetric 8.
                            double xRef12 = xRef10 - (xRef11 - LclPoints[0].Y) * 1 / 3;
                            BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef12));
                            break;
                        // Xi-S2 карта
                        case 2:
                            Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                            CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup.First().XValue));
                            // Limits are plus or minus Deviation percent around the first
                            // subgroup's value. With X 50 and Deviation 10, the UCL is 55 and the
                            // LCL is 45.
                            UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup.First().XValue + subGroup.First().XValue * Deviation / 100));
                            var xType = subGroup.First().XValue - subGroup.First().XValue * Deviation / 100;
                            LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xType < 0 ? 0 : xType));
                            double xRef13 = UclPoints[0].Y;
                            double xRef14 = (xRef13 - CentralPoints[0].Y) * 2 / 3;
                            double xType1 = xRef14 + CentralPoints[0].Y;
                            UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xType1));
                            double xRef15 = CentralPoints[0].Y;
                            double xRef16 = CentralPoints[0].Y;
                            double xUpperRef2 = xRef15 - (xRef16 - LclPoints[0].Y) * 2 / 3;
                            LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xType <= 0 ? 0 : xUpperRef2));
                            double xRef17 = UclPoints[0].Y;
                            double xRef18 = (xRef17 - CentralPoints[0].Y) * 1 / 3;
                            double xRef19 = xRef18 + CentralPoints[0].Y;
                            BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef19));
                            double xRef20 = CentralPoints[0].Y;
                            double xRef21 = CentralPoints[0].Y;
                            double xRef22 = xRef20 - (xRef21 - LclPoints[0].Y) * 1 / 3;
                            BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef22));
                            // For this type, CartX is switched on within the loop, which the
                            // layout block below relies on to show the X plot.
                            CartX = true;
                            break;
                        // xi - Ri карта и EWMA-карта
                        case 4:
                            // Standard-value branch: the centre is XType and the spread is taken
                            // from ZeroMu, so the limits are the same for every point.
                            if (useStandardValues)
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType));
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType + 3 * ZeroMu));
                                var xRef23 = XType - 3 * ZeroMu;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef23 < 0 ? 0 : xRef23));
                                double xRef24 = UclPoints[0].Y;
                                double xRef25 = (xRef24 - CentralPoints[0].Y) * 2 / 3;
                                double xRef26 = xRef25 + CentralPoints[0].Y;
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef26));
                                double xRef27 = CentralPoints[0].Y;
                                double xRef28 = CentralPoints[0].Y;
                                double xRef29 = xRef27 - (xRef28 - LclPoints[0].Y) * 2 / 3;
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef23 <= 0 ? 0 : xRef29));
                                double xRef30 = UclPoints[0].Y;
                                double xRef31 = (xRef30 - CentralPoints[0].Y) * 1 / 3;
                                double xRef32 = xRef31 + CentralPoints[0].Y;
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef32));
                                double xRef33 = CentralPoints[0].Y;
                                double xRef34 = CentralPoints[0].Y;
                                double xRef35 = xRef33 - (xRef34 - LclPoints[0].Y) * 1 / 3;
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef35));
                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), ZeroR));
                                // Here the R-chart coefficients are read from index 0, that is the
                                // two-observation row, regardless of WatchNumber.
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD2[0] * ZeroMu));
                                var lim0 = CoefD1[0] * ZeroMu;
                                // The lower R limit is drawn at zero whenever CoefD1[0] * ZeroMu
                                // is zero or less.
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lim0 <= 0 ? 0 : lim0));
                                double xRef36 = UclPointsR[0].Y;
                                double xRef37 = (xRef36 - CentralPointsR[0].Y) * 2 / 3;
                                double xRef38 = xRef37 + CentralPointsR[0].Y;
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef38));
                                double xRef39 = CentralPointsR[0].Y;
                                double xRef40 = CentralPointsR[0].Y;
                                double xRef41 = xRef39 - (xRef40 - LclPointsR[0].Y) * 2 / 3;
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), lim0 <= 0 ? 0 : xRef41));
                                double xRef42 = UclPointsR[0].Y;
                                double xRef43 = (xRef42 - CentralPointsR[0].Y) * 1 / 3;
                                double xRef44 = xRef43 + CentralPointsR[0].Y;
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef44));
                                double xRef45 = CentralPointsR[0].Y;
                                double xRef46 = CentralPointsR[0].Y;
                                double xRef47 = xRef45 - (xRef46 - LclPointsR[0].Y) * 1 / 3;
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef47));
                            }
                            else
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                // When data collection is on and a later period is drawn, the
                                // centre line is taken point by point from the same subgroup index
                                // in period 0. Period 0 therefore needs at least as many subgroups
                                // as the drawn period, or the index throws and the catch below
                                // logs it.
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgX));
                                else
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX));
                                // The limits are built from this subgroup's own AvgX and AvgR, not
                                // from the centre line chosen just above.
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX + 3 / Coefd2[0] * subGroup[i].AvgR));
                                var xRef48 = subGroup[i].AvgX - 3 / Coefd2[0] * subGroup[i].AvgR;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef48 < 0 ? 0 : xRef48));
                                // In this branch the limits come from subgroup[i], so they can
                                // change from point to point. The warning lines and zone bounds,
                                // however, are always built from the first point of each series
                                // ([0]), so they stay level at the values of the first subgroup.
                                double xRef49 = UclPoints[0].Y;
                                double xRef50 = (xRef49 - CentralPoints[0].Y) * 2 / 3;
                                double xRef51 = xRef50 + CentralPoints[0].Y;
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef51));
                                double xRef52 = CentralPoints[0].Y;
                                double xRef53 = CentralPoints[0].Y;
                                double xRef54 = xRef52 - (xRef53 - LclPoints[0].Y) * 2 / 3;
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef48 <= 0 ? 0 : xRef54));
                                double xRef55 = UclPoints[0].Y;
                                double xRef56 = (xRef55 - CentralPoints[0].Y) * 1 / 3;
                                double xRef57 = xRef56 + CentralPoints[0].Y;
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef57));
                                double xRef58 = CentralPoints[0].Y;
                                double xRef59 = CentralPoints[0].Y;
                                double xRef60 = xRef58 - (xRef59 - LclPoints[0].Y) * 1 / 3;
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef60));
                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                // For later periods the R centre is taken from period 0 at the
                                // same index, matching the X centre rule above.
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgR));
                                else
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgR));
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD4[0] * subGroup[i].AvgR));
                                var xRef61 = CoefD3[0] * subGroup[i].AvgR;
                                // A negative D3 product, which occurs with small subgroups, is
                                // clamped to zero so that the R chart never shows a negative range
                                // limit.
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef61 < 0 ? 0 : xRef61));
                                double xRef62 = UclPointsR[0].Y;
                                double xRef63 = (xRef62 - CentralPointsR[0].Y) * 2 / 3;
                                double xRef64 = xRef63 + CentralPointsR[0].Y;
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef64));
                                double xRef65 = CentralPointsR[0].Y;
                                double xRef66 = CentralPointsR[0].Y;
                                double xRef67 = xRef65 - (xRef66 - LclPointsR[0].Y) * 2 / 3;
                                // When the lower R limit is zero, the lower warning line for R is
                                // drawn at zero as well, not below the centre.
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef61 <= 0 ? 0 : xRef67));
                                double xRef68 = UclPointsR[0].Y;
                                double xRef69 = (xRef68 - CentralPointsR[0].Y) * 1 / 3;
                                double xRef70 = xRef69 + CentralPointsR[0].Y;
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef70));
                                double xRef71 = CentralPointsR[0].Y;
                                double xRef72 = CentralPointsR[0].Y;
                                double xRef73 = xRef71 - (xRef72 - LclPointsR[0].Y) * 1 / 3;
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef73));
                            }
                            break;

                        //Xi-SRi карта
                        case 5:
                            Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                            CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX));
                            UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX + CoefA4[WatchNumber - 2] * subGroup[i].AvgR));
                            var xRef74 = subGroup[i].AvgX - CoefA4[WatchNumber - 2] * subGroup[i].AvgR;
                            LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef74 < 0 ? 0 : xRef74));
                            double xRef75 = UclPoints[0].Y;
                            double xRef76 = (xRef75 - CentralPoints[0].Y) * 2 / 3;
                            double xRef77 = xRef76 + CentralPoints[0].Y;
                            UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef77));
                            double xRef78 = CentralPoints[0].Y;
                            double xRef79 = CentralPoints[0].Y;
                            double xRef80 = xRef78 - (xRef79 - LclPoints[0].Y) * 2 / 3;
                            LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef74 <= 0 ? 0 : xRef80));
                            double xRef81 = UclPoints[0].Y;
                            double xRef82 = (xRef81 - CentralPoints[0].Y) * 1 / 3;
                            double xRef83 = xRef82 + CentralPoints[0].Y;
                            BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef83));
                            double xRef84 = CentralPoints[0].Y;
                            double xRef85 = CentralPoints[0].Y;
                            double xRef86 = xRef84 - (xRef85 - LclPoints[0].Y) * 1 / 3;
                            BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef86));
                            PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                            CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgR));
                            UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD4[WatchNumber - 2] * subGroup[i].AvgR));
                            var xRef87 = CoefD3[WatchNumber - 2] * subGroup[i].AvgR;
                            LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef87 < 0 ? 0 : xRef87));
                            double xRef88 = UclPointsR[0].Y;
                            double xRef89 = (xRef88 - CentralPointsR[0].Y) * 2 / 3;
                            double xRef90 = xRef89 + CentralPointsR[0].Y;
                            UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef90));
                            double xRef91 = CentralPointsR[0].Y;
                            double xRef92 = CentralPointsR[0].Y;
                            double xRef93 = xRef91 - (xRef92 - LclPointsR[0].Y) * 2 / 3;
                            LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef87 <= 0 ? 0 : xRef93));
                            double xRef94 = UclPointsR[0].Y;
                            double xRef95 = (xRef94 - CentralPointsR[0].Y) * 1 / 3;
                            double xRef96 = xRef95 + CentralPointsR[0].Y;
                            BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef96));
                            double xRef97 = CentralPointsR[0].Y;
                            double xRef98 = CentralPointsR[0].Y;
                            double xRef99 = xRef97 - (xRef98 - LclPointsR[0].Y) * 1 / 3;
                            BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef99));
                            break;
                        case 6:
                            if (useStandardValues)
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType));
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType + CoefA1[WatchNumber - 2] * ZeroMu));
                                var xRef100 = XType - CoefA1[WatchNumber - 2] * ZeroMu;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef100 < 0 ? 0 : xRef100));
                                double xRef101 = UclPoints[0].Y;
                                double xRef102 = (xRef101 - CentralPoints[0].Y) * 2 / 3;
                                double xRef103 = xRef102 + CentralPoints[0].Y;
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef103));
                                double xRef104 = CentralPoints[0].Y;
                                double xRef105 = CentralPoints[0].Y;
                                double xRef106 = xRef104 - (xRef105 - LclPoints[0].Y) * 2 / 3;
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef100 <= 0 ? 0 : xRef106));
                                double xRef107 = UclPoints[0].Y;
                                double xRef108 = (xRef107 - CentralPoints[0].Y) * 1 / 3;
                                double xRef109 = xRef108 + CentralPoints[0].Y;
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef109));
                                double xRef110 = CentralPoints[0].Y;
                                double xRef111 = CentralPoints[0].Y;
                                double xRef112 = xRef110 - (xRef111 - LclPoints[0].Y) * 1 / 3;
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef112));

                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                // The R centre and UCL are both scaled from ZeroMu, using the
                                // Coefd2 and CoefD2 rows for this subgroup size.
                                CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), Coefd2[WatchNumber - 2] * ZeroMu));
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD2[WatchNumber - 2] * ZeroMu));
                                var xRef113 = CoefD1[WatchNumber - 2] * ZeroMu;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef113 < 0 ? 0 : xRef113));
                                double xRef114 = UclPointsR[0].Y;
                                double xRef115 = (xRef114 - CentralPointsR[0].Y) * 2 / 3;
                                double xRef116 = xRef115 + CentralPointsR[0].Y;
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef116));
                                double xRef117 = CentralPointsR[0].Y;
                                double xRef118 = CentralPointsR[0].Y;
                                double xRef119 = xRef117 - (xRef118 - LclPointsR[0].Y) * 2 / 3;
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef113 <= 0 ? 0 : xRef119));
                                double xRef120 = UclPointsR[0].Y;
                                double xRef121 = (xRef120 - CentralPointsR[0].Y) * 1 / 3;
                                double xRef122 = xRef121 + CentralPointsR[0].Y;
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef122));
                                double xRef123 = CentralPointsR[0].Y;
                                double xRef124 = CentralPointsR[0].Y;
                                double xRef125 = xRef123 - (xRef124 - LclPointsR[0].Y) * 1 / 3;
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef125));
                            }
                            else
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgX));
                                else
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX));
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX + CoefA2[WatchNumber - 2] * subGroup[i].AvgR));
                                var xRef126 = subGroup[i].AvgX - CoefA2[WatchNumber - 2] * subGroup[i].AvgR;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef126 < 0 ? 0 : xRef126));
                                double xRef127 = UclPoints[0].Y;
                                double xRef128 = (xRef127 - CentralPoints[0].Y) * 2 / 3;
                                double xRef129 = xRef128 + CentralPoints[0].Y;
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef129));
                                double xRef130 = CentralPoints[0].Y;
                                double xRef131 = CentralPoints[0].Y;
                                double xRef132 = xRef130 - (xRef131 - LclPoints[0].Y) * 2 / 3;
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef126 <= 0 ? 0 : xRef132));
                                double xRef133 = UclPoints[0].Y;
                                double xRef134 = (xRef133 - CentralPoints[0].Y) * 1 / 3;
                                double xRef135 = xRef134 + CentralPoints[0].Y;
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef135));
                                double xRef136 = CentralPoints[0].Y;
                                double xRef137 = CentralPoints[0].Y;
                                double xRef138 = xRef136 - (xRef137 - LclPoints[0].Y) * 1 / 3;
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef138));

                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgR));
                                else
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgR));
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefD4[WatchNumber - 2] * subGroup[i].AvgR));
                                var xRef139 = CoefD3[WatchNumber - 2] * subGroup[i].AvgR;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef139 < 0 ? 0 : xRef139));
                                double xRef140 = UclPointsR[0].Y;
                                double xRef141 = (xRef140 - CentralPointsR[0].Y) * 2 / 3;
                                double xRef142 = xRef141 + CentralPointsR[0].Y;
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef142));
                                double xRef143 = CentralPointsR[0].Y;
                                double xRef144 = CentralPointsR[0].Y;
                                double xRef145 = xRef143 - (xRef144 - LclPointsR[0].Y) * 2 / 3;
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef139 <= 0 ? 0 : xRef145));
                                double xRef146 = UclPointsR[0].Y;
                                double xRef147 = (xRef146 - CentralPointsR[0].Y) * 1 / 3;
                                double xRef148 = xRef147 + CentralPointsR[0].Y;
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef148));
                                double xRef149 = CentralPointsR[0].Y;
                                double xRef150 = CentralPointsR[0].Y;
                                double xRef151 = xRef149 - (xRef150 - LclPointsR[0].Y) * 1 / 3;
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef151));
                            }
                            break;
                        case 7:
                            if (useStandardValues)
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType));
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), XType + CoefA1[WatchNumber - 2] * ZeroMu));
                                var xRef152 = XType - CoefA1[WatchNumber - 2] * ZeroMu;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef152 < 0 ? 0 : xRef152));
                                double xRef153 = UclPoints[0].Y;
                                double xRef154 = (xRef153 - CentralPoints[0].Y) * 2 / 3;
                                double xRef155 = xRef154 + CentralPoints[0].Y;
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef155));
                                double xRef156 = CentralPoints[0].Y;
                                double xRef157 = CentralPoints[0].Y;
                                double xRef158 = xRef156 - (xRef157 - LclPoints[0].Y) * 2 / 3;
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef152 <= 0 ? 0 : xRef158));
                                double xRef159 = UclPoints[0].Y;
                                double xRef160 = (xRef159 - CentralPoints[0].Y) * 1 / 3;
                                double xRef161 = xRef160 + CentralPoints[0].Y;
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef161));
                                double xRef162 = CentralPoints[0].Y;
                                double xRef163 = CentralPoints[0].Y;
                                double xRef164 = xRef162 - (xRef163 - LclPoints[0].Y) * 1 / 3;
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef164));
                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), ZeroR));
                                // Here the R limits use the B5 and B6 rows of the coefficient
                                // tables instead of the D rows.
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefB6[WatchNumber - 2] * ZeroMu));
                                var xRef165 = CoefB5[WatchNumber - 2] * ZeroMu;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef165 < 0 ? 0 : xRef165));
                                double xRef166 = UclPointsR[0].Y;
                                double xRef167 = (xRef166 - CentralPointsR[0].Y) * 2 / 3;
                                double xRef168 = xRef167 + CentralPointsR[0].Y;
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef168));
                                double xRef169 = CentralPointsR[0].Y;
                                double xRef170 = CentralPointsR[0].Y;
                                double xRef171 = xRef169 - (xRef170 - LclPointsR[0].Y) * 2 / 3;
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef165 <= 0 ? 0 : xRef171));
                                double xRef172 = UclPointsR[0].Y;
                                double xRef173 = (xRef172 - CentralPointsR[0].Y) * 1 / 3;
                                double xRef174 = xRef173 + CentralPointsR[0].Y;
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef174));
                                double xRef175 = CentralPointsR[0].Y;
                                double xRef176 = CentralPointsR[0].Y;
                                double xRef177 = xRef175 - (xRef176 - LclPointsR[0].Y) * 1 / 3;
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef177));
                            }
                            else
                            {
                                Points.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].XValue));
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgX));
                                else
                                    CentralPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX));
                                UclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgX + CoefA3[WatchNumber - 2] * subGroup[i].AvgR));
                                var xRef178 = subGroup[i].AvgX - CoefA3[WatchNumber - 2] * subGroup[i].AvgR;
                                LclPoints.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef178 < 0 ? 0 : xRef178));
                                double xRef179 = UclPoints[0].Y;
                                double xRef180 = (xRef179 - CentralPoints[0].Y) * 2 / 3;
                                double xRef181 = xRef180 + CentralPoints[0].Y;
                                UWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef181));
                                double xRef182 = CentralPoints[0].Y;
                                double xRef183 = CentralPoints[0].Y;
                                double xRef184 = xRef182 - (xRef183 - LclPoints[0].Y) * 2 / 3;
                                LWarningLine.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef178 <= 0 ? 0 : xRef184));
                                double xRef185 = UclPoints[0].Y;
                                double xRef186 = (xRef185 - CentralPoints[0].Y) * 1 / 3;
                                double xRef187 = xRef186 + CentralPoints[0].Y;
                                BZoneUp.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef187));
                                double xRef188 = CentralPoints[0].Y;
                                double xRef189 = CentralPoints[0].Y;
                                double xRef190 = xRef188 - (xRef189 - LclPoints[0].Y) * 1 / 3;
                                BZoneDown.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef190));
                                PointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].RValue));
                                if (DataCollection && PeriodCollection.Count > 1 && indexPeriod > 0)
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), PeriodCollection[0].CardComponents[indexComponent].SubgroupCollection[i].AvgR));
                                else
                                    CentralPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), subGroup[i].AvgR));
                                // Data-based branch: the R limits use the B3 and B4 rows applied
                                // to this subgroup's AvgR.
                                UclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), CoefB4[WatchNumber - 2] * subGroup[i].AvgR));
                                var xRef191 = CoefB3[WatchNumber - 2] * subGroup[i].AvgR;
                                LclPointsR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef191 < 0 ? 0 : xRef191));
                                double xRef192 = UclPointsR[0].Y;
                                double xRef193 = (xRef192 - CentralPointsR[0].Y) * 2 / 3;
                                double xRef194 = xRef193 + CentralPointsR[0].Y;
                                UWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef194));
                                double xRef195 = CentralPointsR[0].Y;
                                double xRef196 = CentralPointsR[0].Y;
                                double xRef197 = xRef195 - (xRef196 - LclPointsR[0].Y) * 2 / 3;
                                LWarningLineR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef191 <= 0 ? 0 : xRef197));
                                double xRef198 = UclPointsR[0].Y;
                                double xRef199 = (xRef198 - CentralPointsR[0].Y) * 1 / 3;
                                double xRef200 = xRef199 + CentralPointsR[0].Y;
                                BZoneUpR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef200));
                                double xRef201 = CentralPointsR[0].Y;
                                double xRef202 = CentralPointsR[0].Y;
                                double xRef203 = xRef201 - (xRef202 - LclPointsR[0].Y) * 1 / 3;
                                BZoneDownR.Add(new DataPoint(!PointsByDateProp ? (i + 1) : DateTimeAxis.ToDouble(subGroup[i].WatchGroupCollection.First().ChromatogramData.AnalyseDate), xRef203));
                            }
                            break;
                    }

                    #endregion
                }

                // The legend and plot models are set up only after every series is filled, so the
                // axes can fit all the lines. The R plot is prepared only for types above 3, the
                // ones that fill the R series.
                SetLegendTitle();
                SetupPlotModelX();
                if (TypeCartId > 3)
                    SetupPlotModelR();

                // Points outside the limits are noted before IndexPeriod and IndexComponent are
                // updated, so this step sees the arguments passed in, not the stored indices.
                NoteCheckOutLimit(subGroup, indexPeriod, indexComponent);
                IndexPeriod = indexPeriod;
                IndexComponent = indexComponent;
                CheckCriterion(subGroup);
            }
            catch (Exception exception)
            {
                // The error is logged and swallowed. The finally block then lays out the plots and
                // fills the tables using whatever series were filled before the failure.
                Logger.Write(exception);
            }
            finally
            {
                #region Расчет высоты и ширины поля для диаграмм

                // With both charts shown, each takes one grid row. With only one chart shown, that
                // chart spans two rows and the other plot is hidden.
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
                    // When only R is shown, it moves to row 0 so that it fills the space the X
                    // plot would use.
                    RGridRow = 0;
                    RSpanRow = 2;
                    XPlotVisibility = Visibility.Hidden;
                    RPlotVisibility = Visibility.Visible;
                }
                else if (CartX == false && CartR == false && TypeCartId < 4)
                {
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

                CreateAutoTable(indexPeriod, indexComponent);
                // Passport values are recorded only for automatic input, and only when at least
                // one centre series holds points. A failed or empty drawing therefore records
                // nothing.
                if (!ManualInput)
                    if (CentralPoints.Count != 0 || CentralPointsR.Count != 0)
                        AddPassportValue(indexPeriod);

                CreateOutput(indexPeriod, indexComponent);
                // The card result is read from the sixth output value, so CreateOutput must fill
                // at least six entries.
                ResultCart = _outputValue[5];

                #endregion
            }
        }

        #endregion
    }
}
