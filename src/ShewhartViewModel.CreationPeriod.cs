/*
 * Builds one period of Shewhart control-chart data for each checked component. Peaks from
 * GetFiltration are matched to each component and split into subgroups of WatchNumber
 * observations. A slice of those subgroups, chosen by the period index, becomes SubGroup rows.
 * TypeCartId picks the statistics for each row and the centre values, and in most chart types
 * ImportValue picks the value read: concentration, peak area or height, or the calibration
 * coefficient. Each component's rows go into a CardTable in PeriodComponentCollection. After all
 * components, SortComponents runs and the set is added to, or written into, PeriodCollection as a
 * PeriodsCard; exceptions are logged, not thrown.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Rennodex.Chromatogram.Model;
using Microsoft.Win32;
using System.Windows.Forms;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;
using OxyPlot.Annotations;
using ShewhartControlCards.HelperClasses;

#endregion

namespace ShewhartControlCards
{
    /// <summary>
    /// ViewModel для панели
    /// </summary>
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        #region Методы

        /// <summary>
        /// Создает список элементов SubGroup из ХИ (для каждого из компонентов)
        /// </summary>
        private void CreationPeriod(int indexPeriod, bool isAdding = false)
        {
            // Every step runs inside one try block. If any statement throws, the remaining steps
            // are skipped and the exception goes to Logger.Write. Whatever was already changed in
            // collections or properties before that point stays as it is.
            try
            {
                if (LogText != null)
                {
                    LogText = LogText;
                }

                // In manual input mode, the method first checks whether any peak in
                // AllPeaksCollections still belongs to a checked component. If none does, the
                // stored periods and charts are cleared before the new period is built.
                if (ManualInput)
                {
                    // t counts pairs of peak and checked component whose peak names are equal, not
                    // distinct peaks. Only whether it stays zero matters.
                    int t = 0;
                    foreach (Peaks filtPeak in AllPeaksCollections )
                    {
                        // Only components whose CheckedComponent flag is set take part, both here
                        // and in the main loop below.
                        foreach (ViewComponent viewComponent in ViewComponentsCollection.Where(viewComponent => viewComponent.CheckedComponent))
                        {
                            if (filtPeak.PeakData.Name == viewComponent.PeaksView.PeakData.Name)
                            {
                                t++;
                            }
                        }
                    }
                    // With zero matches, every stored period is dropped. Each enabled plot model
                    // also loses its series and axes, and InvalidatePlot(true) makes OxyPlot
                    // redraw from the now empty model.
                    if (t==0)
                    {
                        PeriodCollection.Clear();

                        //Чистим Х и R карты
                        if (CartX)
                        {
                            OxyPlotModelX.Series.Clear();
                            OxyPlotModelX.Axes.Clear();
                            OxyPlotModelX.InvalidatePlot(true);
                        }
                        if (CartR)
                        {
                            OxyPlotModelR.Series.Clear();
                            OxyPlotModelR.Axes.Clear();
                            OxyPlotModelR.InvalidatePlot(true);
                        }

                    }

                    // New components can be enabled only while SubGroups is empty. As soon as it
                    // holds any entry, IsEnabledNewComponent becomes false.
                    IsEnabledNewComponent = SubGroups.Count > 0 ? false : true;
                }


                // This buffer holds the observations of the subgroup being filled. It is emptied
                // each time it reaches WatchNumber items and again after each component.
                ObservableCollection<Peaks> watchObservableCollection = new ObservableCollection<Peaks>();
                // These are the complete subgroups of the current component, in the order of the
                // filtered peaks. Indices into this list are absolute subgroup numbers across all
                // periods, which is why each period starts at indexPeriod times SubGroupValue.
                ObservableCollection<CollectionSubgroup> collectionSubgroups = new ObservableCollection<CollectionSubgroup>();
                // These are the rows produced for the current component's period. The collection
                // is reused for every component, so each CardTable below receives its own copy of
                // it.
                ObservableCollection<SubGroup> subGroupObservable = new ObservableCollection<SubGroup>();

                // When isAdding is true, component tables from an earlier call are kept and the
                // new tables are appended after them. Otherwise the list starts empty.
                if (!isAdding)
                {
                    PeriodComponentCollection.Clear();
                }

                // The loop makes one pass per checked component. Each pass that gets through its
                // statistics adds exactly one CardTable, so the tables come out in the order of
                // ViewComponentsCollection.
                foreach (var viewComponent in ViewComponentsCollection.Where(viewComponent => viewComponent.CheckedComponent))
                {
                    // The three collections are cleared at the start of each pass. This keeps one
                    // component's peaks and subgroups out of the next component's results.
                    CheckedComponentCollection.Clear();
                    collectionSubgroups.Clear();
                    subGroupObservable.Clear();

                    #region Разделили на субгруппы результаты

                    // Фильтрованный лист по компонентам обсуждаемого графика
                    foreach (Peaks peaksData in new ObservableCollection<Peaks>(GetFiltration()))
                    {
                        // For both calibration import kinds the component's Name must equal
                        // PeakNameWithGraduirK. For every other kind it must equal PeakData.Name.
                        // The comparison is exact string equality.
                        if (ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet)
                        {
                            if (viewComponent.Name == peaksData.PeakNameWithGraduirK)
                            {
                                // Matches are appended in the order GetFiltration returns them,
                                // and that order becomes the order of observations and subgroups.
                                _checkedComponentCollection.Add(peaksData);
                            }
                        }
                        else
                        {
                            if (viewComponent.Name == peaksData.PeakData.Name)
                            {
                                _checkedComponentCollection.Add(peaksData);
                            }
                        }

                    }

                    // Subgroups are built from the matched peaks in order. Each accepted peak is
                    // copied into the buffer, and every WatchNumber accepted peaks form one
                    // subgroup. Example: 11 accepted peaks with WatchNumber 2 give 5 subgroups,
                    // and the eleventh peak is dropped.
                    foreach (Peaks peaksData in CheckedComponentCollection)
                    {
                        // Except for GraduirMet, a peak whose calculated concentration is NaN or
                        // exactly 0.0 is skipped and does not count towards a subgroup. With
                        // GraduirMet every matched peak is kept, so NaN values can reach the
                        // statistics below.
                        if (ImportValue != ValueImport.GraduirMet)
                        {
                            if (Double.IsNaN(peaksData.PeakData.Calculation.Concentration.Value))
                            {
                                continue;
                            }

                            var zeroValue = peaksData.PeakData.Calculation.Concentration.Value;
                            if (zeroValue.Equals(0.0))
                            {
                                continue;
                            }
                        }
                        // The copy keeps the chromatogram and peak data. The calibration
                        // coefficient and calibrated name are carried only for the two calibration
                        // import kinds; otherwise they are set to 0.0 and an empty string.
                        watchObservableCollection.Add(new Peaks
                        {
                            ChromatogramData = peaksData.ChromatogramData,
                            PeakData = peaksData.PeakData,
                            GraduirKoef = ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet ? peaksData.GraduirKoef : 0.0,
                            PeakNameWithGraduirK = ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet ? peaksData.PeakNameWithGraduirK : ""
                        });

                        // Once the buffer holds WatchNumber peaks, it is copied into a new
                        // collection inside a CollectionSubgroup. Because it is a copy, clearing
                        // the buffer on the next line leaves the stored subgroup intact.
                        if (watchObservableCollection.Count >= WatchNumber)
                        {
                            collectionSubgroups.Add(new CollectionSubgroup { ListSubgroup = new ObservableCollection<Peaks>(watchObservableCollection) });
                            watchObservableCollection.Clear();
                        }
                    }

                    // Peaks left over that did not fill a whole subgroup are discarded here, so a
                    // trailing partial subgroup never reaches any chart.
                    watchObservableCollection.Clear();
                    #endregion

                    // With NotLimit, the period size becomes the total number of complete
                    // subgroups, so period 0 spans all of them. For example, 37 subgroups give
                    // SubGroupValue 37.
                    if (NotLimit)
                    {
                        SubGroupValue = collectionSubgroups.Count;
                    }

                    // Df(раз) 
                    if (TypeCartId == 0 || TypeCartId == 3)
                    {
                        // Chart types 0 and 3 use only the first and last observation of each
                        // subgroup. X is their sum divided by WatchNumber, which is their mean
                        // when WatchNumber is 2. R is their absolute difference expressed as a
                        // percentage of X.
                        XHeader = Xavg;
                        RHeader = Properties.Resources.RHeader_WiAbs;
                        int maxValue = 0;
                        double sum = 0;
                        int interval;
                        int j = 0;
                        List<double> xMiddle = new List<double>();
                        List<double> wi = new List<double>();
                        List<double> previous = new List<double>();
                        List<double> wiSquares = new List<double>();
                        // The period covers subgroups from indexPeriod·SubGroupValue up to, but
                        // not including, that value plus SubGroupValue. EndsOrActive is true only
                        // when enough subgroups exist for a full period; otherwise the range stops
                        // at the last subgroup. Example: SubGroupValue 10, index 1 and 25
                        // subgroups give 10 to 19 and true; 15 subgroups give 10 to 14 and false.
                        if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                        {
                            interval = indexPeriod * SubGroupValue + SubGroupValue;
                            EndsOrActive = true;
                        }
                        else
                        {
                            EndsOrActive = false;
                            interval = collectionSubgroups.Count;
                        }
                        // If the start lies beyond the last subgroup, this loop and the row loop
                        // below do nothing, and the period gets no rows.
                        for (int q = indexPeriod * SubGroupValue; q < interval; q++)
                        {
                            for (int u = 0; u < collectionSubgroups[q].ListSubgroup.Count; u++)
                            {
                                // A NaN concentration is overwritten with 0 in the peak data
                                // itself and logged with the component name and the 1-based
                                // absolute subgroup number. Later reads of the same peaks
                                // therefore see 0.
                                if (Double.IsNaN(collectionSubgroups[q].ListSubgroup[u].PeakData.Calculation.Concentration.Value))
                                {
                                    LogText += "\r\n" + Properties.Resources.GetValueImport_Component_Concentration + viewComponent.PeaksView.PeakData.Name + Properties.Resources.InSubgroup + (q + 1) + Properties.Resources.NanReplaceNull;
                                    collectionSubgroups[q].ListSubgroup[u].PeakData.Calculation.Concentration.Value = 0;
                                }

                            }
                            // Worked example with WatchNumber 2 and values 10 and 12: valueX = 22
                            // / 2 = 11, pastRange = 2, wi = 2 · 100 / 11 ≈ 18.18, and its square ≈
                            // 330.6. A valueX of 0 makes wi infinite, or NaN when the range is
                            // also 0.
                            var valueX = (collectionSubgroups[q].ListSubgroup.First().PeakData.Calculation.Concentration.Value + collectionSubgroups[q].ListSubgroup.Last().PeakData.Calculation.Concentration.Value) / WatchNumber;
                            var pastRange = Math.Abs(collectionSubgroups[q].ListSubgroup.First().PeakData.Calculation.Concentration.Value - collectionSubgroups[q].ListSubgroup.Last().PeakData.Calculation.Concentration.Value);
                            xMiddle.Add(valueX);
                            previous.Add(pastRange);

                            var wiValue = pastRange * 100 / valueX;
                            wi.Add(wiValue);
                            sum += wiValue * wiValue;
                            wiSquares.Add(wiValue * wiValue);
                        }

                        // WiAvg is the square root of the summed squared wi values divided by
                        // twice SubGroupValue. With the example above as the only subgroup and
                        // SubGroupValue 1, WiAvg = √(330.6 / 2) ≈ 12.86.
                        WiAvg = Math.Sqrt(sum / (2 * SubGroupValue));

                        // Rows are numbered from 1 within the period, and j walks the per-subgroup
                        // lists built above in the same order. In these rows XValue holds X,
                        // RValue the percentage wi, AvgX the squared wi and AvgR the absolute
                        // range.
                        for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                        {
                            subGroupObservable.Add(new SubGroup
                            {
                                IdRow = maxValue + 1,
                                WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                XValue = xMiddle[j],
                                RValue = wi[j],
                                AvgX = wiSquares[j],
                                AvgR = previous[j],
                                CriterionX = new ObservableCollection<Criterion>(),
                                CriterionR = new ObservableCollection<Criterion>()
                            });
                            j++;
                            maxValue++;
                        }
                    }

                    //X(R) 
                    else if (TypeCartId == 1)
                    {
                        // Chart type 1 reads only the first observation of each subgroup. While no
                        // period is stored, the range starts at subgroup 0 and ends at most at
                        // AnalysedWatchNumber. Each later period spans SubGroupValue subgroups
                        // placed after those.
                        XHeader = "X";
                        RHeader = "R";
                        double sumX = 0;
                        double sumR = 0;
                        List<double> listR = new List<double>();
                        int interval;
                        int r = 0;

                        // The end of the range has four cases. It is all subgroups if fewer than
                        // AnalysedWatchNumber exist. It is indexPeriod·SubGroupValue +
                        // AnalysedWatchNumber if that many exist. With NotLimit, it is
                        // AnalysedWatchNumber for index 0 and all subgroups otherwise. In any
                        // remaining case it is all subgroups. EndsOrActive is true only in the two
                        // middle cases.
                        if (collectionSubgroups.Count < AnalysedWatchNumber)
                        {
                            EndsOrActive = false;
                            interval = collectionSubgroups.Count;
                        }
                        else if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + AnalysedWatchNumber)
                        {
                            interval = indexPeriod * SubGroupValue + AnalysedWatchNumber;
                            EndsOrActive = true;
                        }
                        else if (NotLimit)
                        {
                            EndsOrActive = true;
                            interval = indexPeriod == 0 ? AnalysedWatchNumber : collectionSubgroups.Count;
                        }
                        else
                        {
                            EndsOrActive = false;
                            interval = collectionSubgroups.Count;
                        }

                        var startPeriod = indexPeriod * SubGroupValue;
                        // count is the number of subgroups from startPeriod to the end, capped at
                        // SubGroupValue. It is the divisor for the centre values of the first
                        // period's rows.
                        var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                        // The range starts at 0 while no period is stored, and at
                        // AnalysedWatchNumber + SubGroupValue·(indexPeriod − 1) afterwards.
                        // Example: AnalysedWatchNumber 20, SubGroupValue 10 and index 2 with at
                        // least 40 subgroups give start 30 and end 40.
                        int startValue = PeriodCollection.Count == 0 ? 0 : AnalysedWatchNumber + SubGroupValue * (indexPeriod - 1);

                        // For each subgroup in range, the first observation adds to sumX. Its
                        // moving range is the absolute difference from the previous subgroup's
                        // first observation, or 0 for subgroup 0. A later period's first range
                        // therefore reaches back into the previous period.
                        for (int w = startValue; w < interval; w++)
                        {
                            for (int u = 0; u < collectionSubgroups[w].ListSubgroup.Count; u++)
                            {
                                if (Double.IsNaN(collectionSubgroups[w].ListSubgroup[u].PeakData.Calculation.Concentration.Value))
                                {
                                    LogText += "\r\n" + Properties.Resources.GetValueImport_Component_Concentration + viewComponent.PeaksView.PeakData.Name + Properties.Resources.InSubgroup + (w + 1) + Properties.Resources.NanReplaceNull;
                                    collectionSubgroups[w].ListSubgroup[u].PeakData.Calculation.Concentration.Value = 0;
                                }
                            }
                            sumX += collectionSubgroups[w].ListSubgroup.First().PeakData.Calculation.Concentration.Value;
                            var rangeR = w == 0 ? 0 : Math.Abs(collectionSubgroups[w - 1].ListSubgroup.First().PeakData.Calculation.Concentration.Value - collectionSubgroups[w].ListSubgroup.First().PeakData.Calculation.Concentration.Value);
                            sumR += rangeR;
                            listR.Add(rangeR);
                        }

                        // The first period builds min(interval, AnalysedWatchNumber) rows starting
                        // at subgroup 0. AvgX and AvgR come from this call's sums divided by
                        // count. The chained assignment also stores the mean range in the view
                        // model's own AvgR property.
                        if (PeriodCollection.Count == 0)
                        {
                            // j numbers the rows from 1, while r and r1 both count from 0. r
                            // indexes listR and r1 indexes the subgroups, and both match because
                            // the range starts at 0 here.
                            int j = 1;
                            int r1 = 0;
                            while (r1 < (interval < AnalysedWatchNumber ? interval : AnalysedWatchNumber))
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = j,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[r1].ListSubgroup),
                                    XValue = collectionSubgroups[r1].ListSubgroup.First().PeakData.Calculation.Concentration.Value,
                                    RValue = listR[r],
                                    AvgX = sumX / count,
                                    AvgR = AvgR = sumR / count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                r++;
                                j++;
                                r1++;
                            }
                        }
                        else
                        {
                            // Later periods number their rows from 1. They take AvgX and AvgR from
                            // the first row of the same-named component in the first stored
                            // period, so every later period shares the first period's centre
                            // values. If that component is missing there, FirstOrDefault returns
                            // null, the next member access throws, and the catch logs it.
                            int j = 1;
                            for (int w = startValue; w < interval; w++)
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = j,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[w].ListSubgroup),
                                    XValue = collectionSubgroups[w].ListSubgroup.First().PeakData.Calculation.Concentration.Value,
                                    RValue = listR[r],
                                    AvgX = PeriodCollection.First().CardComponents.FirstOrDefault(component => component.ComponentName.Equals(viewComponent.PeaksView.PeakData.Name)).SubgroupCollection.First().AvgX,
                                    AvgR = PeriodCollection.First().CardComponents.FirstOrDefault(component => component.ComponentName.Equals(viewComponent.PeaksView.PeakData.Name)).SubgroupCollection.First().AvgR,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                r++;
                                j++;
                            }
                        }

                        // PeriodAvgX is the mean of the rows' XValue, and Rsd is their sample
                        // standard deviation with divisor n − 1. Example: X values 4, 6 and 8 give
                        // mean 6 and Rsd = √((4 + 0 + 4) / 2) = 2. A single row gives 0 / 0, so
                        // Rsd is NaN. No rows at all leave PeriodAvgX NaN.
                        Rsd = 0;
                        PeriodAvgX = 0;

                        foreach (SubGroup subGr in subGroupObservable)
                        {
                            PeriodAvgX += subGr.XValue;
                        }

                        PeriodAvgX /= subGroupObservable.Count;

                        List<double> powList = subGroupObservable.Select(t => (Math.Pow(t.XValue - PeriodAvgX, 2))).ToList();

                        double dsum = 0;
                        foreach (double pow in powList)
                        {
                            dsum += pow;
                        }

                        Rsd = Math.Sqrt(dsum / (subGroupObservable.Count - 1));

                    }

                    // S²
                    else if (TypeCartId == 2)
                    {
                        // Chart type 2 computes rows only for GraduirChrom and GraduirMet. Any
                        // other ImportValue leaves the row list empty, which leads to the warning
                        // below unless NotLimit is set.
                        if (ImportValue == ValueImport.GraduirChrom)
                        {
                            // For GraduirChrom, each row's X is a coefficient taken from the first
                            // observation of its subgroup. The period range follows the same
                            // indexPeriod·SubGroupValue rule as most other chart types.
                            XHeader = "X";
                            RHeader = "R";
                            double sum = 0;
                            double sumR = 0;
                            List<double> listR = new List<double>();
                            List<double> areaResults = new List<double>();
                            int interval;
                            int j = 0;
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                EndsOrActive = false;
                                interval = collectionSubgroups.Count;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;
                            // As in the other branches, count is the number of rows in this
                            // period, capped at SubGroupValue, and it is the divisor for both
                            // centre values.
                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            // The previous subgroup's value, kept from pass to pass for the moving
                            // range; a later period starts from the last subgroup of the one before.
                            var prevSubgroup = startPeriod > 0 ? collectionSubgroups[startPeriod - 1].ListSubgroup.First() : null;
                            double previousCoefficient = prevSubgroup == null ? 0 : (prevSubgroup.PeakData.Concentration.Value * prevSubgroup.ChromatogramData.Sample.Volume.Value) / prevSubgroup.PeakData.Calculation.Area;
                            // The loop fills areaResults in period order, so position 0 belongs to
                            // the period's first subgroup. previousCoefficient is updated after
                            // each subgroup, so every range compares neighbouring subgroups.
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                double volume = collectionSubgroups[i].ListSubgroup.First().ChromatogramData.Sample.Volume.Value;

                                var concentration = collectionSubgroups[i].ListSubgroup.First().PeakData.Concentration.Value;
                                var area = collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Area;

                                // degree is read from the first observation but takes no part in
                                // the values computed here.
                                var degree = collectionSubgroups[i].ListSubgroup.First().Degree;

                                // This value is concentration times sample volume divided by peak
                                // area; a zero area yields infinity.
                                double coefficient = (concentration * volume) / area;

                                areaResults.Add(coefficient);
                                // In manual input, sums and moving ranges use the calculated
                                // concentration of the first observations, while XValue below
                                // still comes from areaResults. Otherwise both use the
                                // coefficient. Subgroup 0 always gets range 0.
                                if (ManualInput)
                                {
                                    sum += collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Concentration.Value;
                                    var valueR = i == 0 ? 0 : Math.Abs(collectionSubgroups[i - 1].ListSubgroup.First().PeakData.Calculation.Concentration.Value - collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Concentration.Value);
                                    sumR += valueR;
                                    listR.Add(valueR);
                                }
                                else
                                {
                                    sum += coefficient;
                                    var valueR = i == 0 ? 0 : Math.Abs(previousCoefficient - coefficient);
                                    sumR += valueR;
                                    listR.Add(valueR);
                                }
                                previousCoefficient = coefficient;
                            }

                            // idRow restarts at 1 for each period, while j indexes listR from 0 in
                            // the same order as the loop above.
                            int idRow = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                // indexInPeriod converts the absolute subgroup number to a
                                // position in areaResults. Example: index 2 with SubGroupValue 10
                                // maps subgroup 23 to position 3.
                                int indexInPeriod = i - (indexPeriod * SubGroupValue);

                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = idRow,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = areaResults[indexInPeriod],
                                    RValue = listR[j],
                                    AvgX = sum / count,
                                    AvgR = AvgR = sumR / count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                j++;
                                idRow++;
                            }
                        }

                        else if (ImportValue == ValueImport.GraduirMet)
                        {
                            // For GraduirMet, X is the GraduirKoef of each subgroup's first
                            // observation, and R is its absolute difference from the previous
                            // subgroup's first GraduirKoef. Example: coefficients 1.0, 1.2 and 0.9
                            // from subgroup 0 give ranges 0, 0.2 and 0.3, AvgX ≈ 1.033 and AvgR ≈
                            // 0.167.
                            XHeader = Xavg;
                            RHeader = Rm;
                            double sum = 0;
                            double sumR = 0;
                            List<double> listR = new List<double>();
                            int interval;
                            int j = 0;
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                EndsOrActive = false;
                                interval = collectionSubgroups.Count;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;
                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                sum += collectionSubgroups[i].ListSubgroup.First().GraduirKoef;
                                var valueR = i == 0 ? 0 : Math.Abs(collectionSubgroups[i - 1].ListSubgroup.First().GraduirKoef - collectionSubgroups[i].ListSubgroup.First().GraduirKoef);
                                sumR += valueR;
                                listR.Add(valueR);
                            }

                            int idRow = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = idRow,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = collectionSubgroups[i].ListSubgroup.First().GraduirKoef,
                                    RValue = listR[j],
                                    AvgX = sum/count,
                                    AvgR = AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                j++;
                                idRow++;
                            }
                        }
                    }

                    // Xср(Rm)
                    else if (TypeCartId == 4)
                    {
                        // In chart type 4, each row's X is one value from the first observation of
                        // its subgroup, and R is its absolute difference from the previous
                        // subgroup's value. The three branches differ only in where that value
                        // comes from. Each also writes the mean range into the view model's AvgR.
                        if (ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet)
                        {
                            // The calibration import kinds read GraduirKoef, with no NaN check,
                            // since calibration peaks bypass the concentration filter only in the
                            // GraduirMet case.
                            XHeader = Xavg;
                            RHeader = Rm;
                            double sum = 0;
                            double sumR = 0;
                            List<double> listR = new List<double>();
                            int interval;
                            int j = 0;
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                EndsOrActive = false;
                                interval = collectionSubgroups.Count;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;

                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            // Sums run over this period only. When the start index is above 0,
                            // however, the first subgroup's range is taken against the last
                            // subgroup of the previous period.
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                sum += collectionSubgroups[i].ListSubgroup.First().GraduirKoef;
                                var valueR = i == 0 ? 0 : Math.Abs(collectionSubgroups[i - 1].ListSubgroup.First().GraduirKoef - collectionSubgroups[i].ListSubgroup.First().GraduirKoef);
                                sumR += valueR;
                                listR.Add(valueR);
                            }

                            int idRow = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = idRow,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = collectionSubgroups[i].ListSubgroup.First().GraduirKoef,
                                    RValue = listR[j],
                                    AvgX = sum/count,
                                    AvgR = AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                j++;
                                idRow++;
                            }
                        }
                        else if (ImportValue == ValueImport.Area || ImportValue == ValueImport.Height)
                        {
                            // Area or height is chosen by ImportValue. Example with areas 5, 7 and
                            // 4 starting at subgroup 0: ranges 0, 2 and 3, AvgX = 16 / 3 ≈ 5.33
                            // and AvgR = 5 / 3 ≈ 1.67.
                            XHeader = Xavg;
                            RHeader = Rm;
                            double sum = 0;
                            double sumR = 0;
                            List<double> listR = new List<double>();
                            int interval;
                            int j = 0;
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                EndsOrActive = false;
                                interval = collectionSubgroups.Count;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;
                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                sum += ImportValue == ValueImport.Area ? collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Area : collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Height;
                                var valueR = i == 0 ? 0 : ImportValue == ValueImport.Area
                                    ? Math.Abs(collectionSubgroups[i - 1].ListSubgroup.First().PeakData.Calculation.Area - collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Area)
                                    : Math.Abs(collectionSubgroups[i - 1].ListSubgroup.First().PeakData.Calculation.Height - collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Height);
                                sumR += valueR;
                                listR.Add(valueR);
                            }

                            int idRow = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = idRow,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = ImportValue == ValueImport.Area ? collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Area : collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Height,
                                    RValue = listR[j],
                                    AvgX = sum/count,
                                    AvgR = AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                j++;
                                idRow++;
                            }
                        }
                        else
                        {
                            // Every other import kind uses the calculated concentration. NaN
                            // values in the period are first replaced by 0 in the peak data and
                            // logged, so they enter the sums and ranges as 0.
                            XHeader = Xavg;
                            RHeader = Rm;
                            double sum = 0;
                            double sumR = 0;
                            List<double> listR = new List<double>();
                            int interval;
                            int j = 0;
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                EndsOrActive = false;
                                interval = collectionSubgroups.Count;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;

                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                for (int u = 0; u < collectionSubgroups[i].ListSubgroup.Count; u++)
                                {
                                    if (Double.IsNaN(collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value))
                                    {
                                        LogText += "\r\n" + Properties.Resources.GetValueImport_Component_Concentration + viewComponent.PeaksView.PeakData.Name + Properties.Resources.InSubgroup + (i + 1) + Properties.Resources.NanReplaceNull;
                                        collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value = 0;
                                    }

                                }

                                sum += collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Concentration.Value;
                                var valueR = i == 0 ? 0 : Math.Abs(collectionSubgroups[i - 1].ListSubgroup.First().PeakData.Calculation.Concentration.Value - collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Concentration.Value);
                                sumR += valueR;
                                listR.Add(valueR);
                            }

                            int idRow = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = idRow,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = collectionSubgroups[i].ListSubgroup.First().PeakData.Calculation.Concentration.Value,
                                    RValue = listR[j],
                                    AvgX = sum/count,
                                    AvgR = AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                j++;
                                idRow++;
                            }
                        }
                    }

                    // Xср(Rm) - абс
                    else if (TypeCartId == 5)
                    {
                        // In chart type 5, X is the median of each subgroup and R its range, the
                        // largest minus the smallest value. The subgroup means are collected
                        // separately for the relative range. The three branches differ only in the
                        // value read: GraduirKoef, area or height, or concentration.
                        if (ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet)
                        {
                            XHeader = Xavg;
                            RHeader = "R";
                            double sum = 0;
                            double sumR = 0;
                            double sumX = 0;

                            int interval;
                            int s = 0;
                            List<double> listX = new List<double>();
                            List<double> medianList = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;

                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                // Sorting a copy of the subgroup's values gives both the range and
                                // the median. Example: 3, 9 and 5 sort to 3, 5, 9, so R = 6, the
                                // median is 5 and the mean ≈ 5.67. Four values 2, 4, 6 and 10 give
                                // the median (4 + 6) / 2 = 5.
                                List<double> values = collectionSubgroups[i].ListSubgroup.Select(t => t.GraduirKoef).ToList();
                                values.Sort();
                                listR.Add(values.Last() - values.First());

                                double subgroupSum = 0;
                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (t.GraduirKoef));
                                listX.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                if (values.Count % 2 == 0)
                                {
                                    medianList.Add((values[values.Count / 2 - 1] + values[values.Count / 2]) / 2);
                                }
                                else
                                {
                                    medianList.Add(values[values.Count / 2]);
                                }
                            }

                            // sum holds the medians, sumR the ranges and sumX the subgroup means,
                            // each summed over this period only.
                            sum = medianList.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));
                            sumX = listX.Aggregate(sumX, (current, t) => current + (t));

                            int j = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                // A SelectedRangeType of 0 keeps the absolute range. Any other
                                // value divides the range by the mean of the subgroup means in
                                // this period and multiplies by 100; for example, range 6 with a
                                // mean of means of 6 gives 100. AvgX is the mean of the medians,
                                // and AvgR the mean absolute range whatever the range type.
                                var rValue = SelectedRangeType == 0 ? listR[s] : listR[s] / (sumX / count) * 100;
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = j,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = medianList[s],
                                    RValue = rValue,
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                s++;
                                j++;
                            }

                        }
                        else if (ImportValue == ValueImport.Area || ImportValue == ValueImport.Height)
                        {
                            XHeader = Xavg;
                            RHeader = "R";
                            double sum = 0;
                            double sumR = 0;
                            double sumX = 0;

                            int interval;
                            int s = 0;
                            List<double> listX = new List<double>();
                            List<double> medianList = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;

                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                // The selector checks ImportValue for every element, so a subgroup
                                // is read entirely as area or entirely as height.
                                List<double> values = collectionSubgroups[i].ListSubgroup.Select(t => ImportValue == ValueImport.Area ? t.PeakData.Calculation.Area : t.PeakData.Calculation.Height).ToList();
                                values.Sort();
                                listR.Add(values.Last() - values.First());

                                double subgroupSum = 0;
                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (ImportValue == ValueImport.Area ? t.PeakData.Calculation.Area : t.PeakData.Calculation.Height));
                                listX.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                if (values.Count % 2 == 0)
                                {
                                    medianList.Add((values[values.Count / 2 - 1] + values[values.Count / 2]) / 2);
                                }
                                else
                                {
                                    medianList.Add(values[values.Count / 2]);
                                }
                            }

                            sum = medianList.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));
                            sumX = listX.Aggregate(sumX, (current, t) => current + (t));

                            int j = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                // The relative range divides by the mean of the area or height
                                // means of this period. A mean of 0 makes it infinite, or NaN when
                                // the range is also 0.
                                var rValue = SelectedRangeType == 0 ? listR[s] : listR[s] / (sumX / count) * 100;
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = j,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = medianList[s],
                                    RValue = rValue,
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                s++;
                                j++;
                            }

                        }
                        else
                        {
                            // In the concentration variant, NaN concentrations are zeroed and
                            // logged before the values are sorted, so a NaN counts as 0 in the
                            // median, range and mean.
                            XHeader = Xavg;
                            RHeader = "R";
                            double sum = 0;
                            double sumR = 0;
                            double sumX = 0;

                            int interval;
                            int s = 0;
                            List<double> listX = new List<double>();
                            List<double> medianList = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;
                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                for (int u = 0; u < collectionSubgroups[i].ListSubgroup.Count; u++)
                                {
                                    if (Double.IsNaN(collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value))
                                    {
                                        LogText += "\r\n" + Properties.Resources.GetValueImport_Component_Concentration + viewComponent.PeaksView.PeakData.Name + Properties.Resources.InSubgroup + (i + 1) + Properties.Resources.NanReplaceNull;
                                        collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value = 0;
                                    }

                                }

                                List<double> values = collectionSubgroups[i].ListSubgroup.Select(t => t.PeakData.Calculation.Concentration.Value).ToList();
                                values.Sort();
                                listR.Add(values.Last() - values.First());

                                double subgroupSum = 0;
                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (t.PeakData.Calculation.Concentration.Value));
                                listX.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                if (values.Count % 2 == 0)
                                {
                                    medianList.Add((values[values.Count / 2 - 1] + values[values.Count / 2]) / 2);
                                }
                                else
                                {
                                    medianList.Add(values[values.Count / 2]);
                                }
                            }

                            sum = medianList.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));
                            sumX = listX.Aggregate(sumX, (current, t) => current + (t));

                            int j = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                // Row numbering j starts at 1, while s indexes the per-subgroup
                                // lists from 0; both advance once per subgroup.
                                var rValue = SelectedRangeType == 0 ? listR[s] : listR[s] / (sumX / count) * 100;
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = j,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = medianList[s],
                                    RValue = rValue,
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                s++;
                                j++;
                            }

                        }
                    }

                    // Медиан(размах)
                    else if (TypeCartId == 6)
                    {
                        // In chart type 6, medianList collects each subgroup's arithmetic mean,
                        // and R is the largest minus the smallest value. Example: 3, 5 and 10 give
                        // X = 6 and R = 7.
                        if (ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet)
                        {
                            XHeader = Xavg;
                            RHeader = "R";
                            double sum = 0;
                            double sumR = 0;
                            int interval;
                            int s = 0;
                            List<double> medianList = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;

                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                double subgroupSum = 0;
                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (t.GraduirKoef));
                                medianList.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                List<double> values = collectionSubgroups[i].ListSubgroup.Select(t => t.GraduirKoef).ToList();
                                values.Sort();
                                listR.Add(values.Last() - values.First());

                            }

                            sum = medianList.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));

                            int j = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                // The relative range divides by the mean of the X values, which
                                // for this type are already the subgroup means. AvgX is their mean
                                // and AvgR the mean absolute range.
                                var rValue = SelectedRangeType == 0 ? listR[s] : listR[s] / (sum / count) * 100;
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = j,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = medianList[s],
                                    RValue = rValue,
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                s++;
                                j++;
                            }
                        }
                        else if (ImportValue == ValueImport.Area || ImportValue == ValueImport.Height)
                        {
                            XHeader = Xavg;
                            RHeader = "R";
                            double sum = 0;
                            double sumR = 0;
                            int interval;
                            int s = 0;
                            List<double> medianList = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;
                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                double subgroupSum = 0;
                                // Area or height is chosen by ImportValue for both the mean and
                                // the range; otherwise the steps match the calibration branch.
                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (ImportValue == ValueImport.Area ? t.PeakData.Calculation.Area : t.PeakData.Calculation.Height));
                                medianList.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                List<double> values = collectionSubgroups[i].ListSubgroup.Select(t => ImportValue == ValueImport.Area ? t.PeakData.Calculation.Area : t.PeakData.Calculation.Height).ToList();
                                values.Sort();
                                listR.Add(values.Last() - values.First());

                            }

                            sum = medianList.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));

                            int j = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                var rValue = SelectedRangeType == 0 ? listR[s] : listR[s] / (sum / count) * 100;
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = j,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = medianList[s],
                                    RValue = rValue,
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                s++;
                                j++;
                            }

                        }
                        else
                        {
                            XHeader = Xavg;
                            RHeader = "R";
                            double sum = 0;
                            double sumR = 0;
                            int interval;
                            int s = 0;
                            List<double> medianList = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;
                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            // In the concentration variant, NaN values are zeroed and logged
                            // first, so they enter the mean and range as 0.
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                double subgroupSum = 0;
                                for (int u = 0; u < collectionSubgroups[i].ListSubgroup.Count; u++)
                                {
                                    if (Double.IsNaN(collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value))
                                    {
                                        LogText += "\r\n" + Properties.Resources.GetValueImport_Component_Concentration + viewComponent.PeaksView.PeakData.Name + Properties.Resources.InSubgroup + (i + 1) + Properties.Resources.NanReplaceNull;
                                        collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value = 0;
                                    }

                                }

                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (t.PeakData.Calculation.Concentration.Value));
                                medianList.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                List<double> values = collectionSubgroups[i].ListSubgroup.Select(t => t.PeakData.Calculation.Concentration.Value).ToList();
                                values.Sort();
                                listR.Add(values.Last() - values.First());

                            }

                            sum = medianList.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));

                            int j = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                var rValue = SelectedRangeType == 0 ? listR[s] : listR[s] / (sum / count) * 100;
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = j,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = medianList[s],
                                    RValue = rValue,
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                s++;
                                j++;
                            }

                        }
                    }

                    // X(s)
                    else if (TypeCartId == 7)
                    {
                        if (ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet)
                        {
                            // In chart type 7, X is the subgroup mean and R the sample standard
                            // deviation of the subgroup with divisor n − 1. Example: 2, 4 and 6
                            // give mean 4, squared deviations 4, 0 and 4, and s = √(8 / 2) = 2.
                            XHeader = Xavg;
                            RHeader = "s";
                            double sum = 0;
                            double sumR = 0;
                            int interval;
                            int j = 0;
                            List<double> xMiddle = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;

                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                double subgroupSum = 0;
                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (t.GraduirKoef));
                                xMiddle.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                List<double> squares = new List<double>();
                                double squaresSum = 0;
                                for (int u = 0; u < collectionSubgroups[i].ListSubgroup.Count; u++)
                                {
                                    // xMiddle[i − startPeriod] is the mean just added for this
                                    // subgroup, since xMiddle holds one entry per subgroup of the
                                    // period, in order.
                                    var square = Math.Pow(collectionSubgroups[i].ListSubgroup[u].GraduirKoef - xMiddle[i - startPeriod], 2);
                                    squares.Add(square);
                                }
                                squaresSum = squares.Aggregate(squaresSum, (current, t) => current + (t));
                                // A subgroup of one observation divides 0 by 0, so its s is NaN,
                                // and AvgR for the period then becomes NaN as well.
                                listR.Add(Math.Sqrt(squaresSum / (collectionSubgroups[i].ListSubgroup.Count - 1)));
                            }

                            sum = xMiddle.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));

                            int idRow = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = idRow,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = xMiddle[j],
                                    RValue = listR[j],
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                j++;
                                idRow++;
                            }
                        }
                        else if (ImportValue == ValueImport.Area || ImportValue == ValueImport.Height)
                        {
                            XHeader = Xavg;
                            RHeader = "s";
                            double sum = 0;
                            double sumR = 0;
                            int interval;
                            int j = 0;
                            List<double> xMiddle = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;
                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                double subgroupSum = 0;
                                // Area or height is chosen by ImportValue for both the mean and
                                // the deviations, so a subgroup is never mixed.
                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (ImportValue == ValueImport.Area ? t.PeakData.Calculation.Area : t.PeakData.Calculation.Height));
                                xMiddle.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                List<double> squares = new List<double>();
                                double squaresSum = 0;
                                for (int u = 0; u < collectionSubgroups[i].ListSubgroup.Count; u++)
                                {
                                    var square = Math.Pow((ImportValue == ValueImport.Area ? collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Area : collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Height) - xMiddle[i - startPeriod], 2);
                                    squares.Add(square);
                                }
                                squaresSum = squares.Aggregate(squaresSum, (current, t) => current + (t));
                                listR.Add(Math.Sqrt(squaresSum / (collectionSubgroups[i].ListSubgroup.Count - 1)));
                            }

                            sum = xMiddle.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));

                            int idRow = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = idRow,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = xMiddle[j],
                                    RValue = listR[j],
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                j++;
                                idRow++;
                            }
                        }
                        else
                        {
                            XHeader = Xavg;
                            RHeader = "s";
                            double sum = 0;
                            double sumR = 0;
                            int interval;
                            int j = 0;
                            List<double> xMiddle = new List<double>();
                            List<double> listR = new List<double>();
                            if (collectionSubgroups.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                            {
                                interval = indexPeriod * SubGroupValue + SubGroupValue;
                                EndsOrActive = true;
                            }
                            else
                            {
                                interval = collectionSubgroups.Count;
                                EndsOrActive = false;
                            }

                            var startPeriod = indexPeriod * SubGroupValue;
                            var count = interval - startPeriod < SubGroupValue ? interval - startPeriod : SubGroupValue;

                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                // In the concentration variant, NaN values are zeroed and logged
                                // before the mean and the deviations are taken.
                                for (int u = 0; u < collectionSubgroups[i].ListSubgroup.Count; u++)
                                {
                                    if (Double.IsNaN(collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value))
                                    {
                                        LogText += "\r\n" + Properties.Resources.GetValueImport_Component_Concentration + viewComponent.PeaksView.PeakData.Name + Properties.Resources.InSubgroup + (i + 1) + Properties.Resources.NanReplaceNull;
                                        collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value = 0;
                                    }

                                }

                                double subgroupSum = 0;
                                subgroupSum = collectionSubgroups[i].ListSubgroup.Aggregate(subgroupSum, (current, t) => current + (t.PeakData.Calculation.Concentration.Value));
                                xMiddle.Add(subgroupSum / collectionSubgroups[i].ListSubgroup.Count);

                                List<double> squares = new List<double>();
                                double squaresSum = 0;
                                for (int u = 0; u < collectionSubgroups[i].ListSubgroup.Count; u++)
                                {
                                    var square = Math.Pow(collectionSubgroups[i].ListSubgroup[u].PeakData.Calculation.Concentration.Value - xMiddle[i - startPeriod], 2);
                                    squares.Add(square);
                                }
                                squaresSum = squares.Aggregate(squaresSum, (current, t) => current + (t));
                                listR.Add(Math.Sqrt(squaresSum / (collectionSubgroups[i].ListSubgroup.Count - 1)));
                            }

                            sum = xMiddle.Aggregate(sum, (current, t) => current + (t));
                            sumR = listR.Aggregate(sumR, (current, t) => current + (t));

                            int idRow = 1;
                            for (int i = indexPeriod * SubGroupValue; i < interval; i++)
                            {
                                subGroupObservable.Add(new SubGroup
                                {
                                    IdRow = idRow,
                                    WatchGroupCollection = new ObservableCollection<Peaks>(collectionSubgroups[i].ListSubgroup),
                                    XValue = xMiddle[j],
                                    RValue = listR[j],
                                    AvgX = sum/count,
                                    AvgR = sumR/count,
                                    CriterionX = new ObservableCollection<Criterion>(),
                                    CriterionR = new ObservableCollection<Criterion>()
                                });
                                j++;
                                idRow++;
                            }
                        }
                    }
                    // An empty row list outside NotLimit shows a warning and hides whichever
                    // charts are enabled. The method then goes on to build the component's table.
                    if (subGroupObservable.Count == 0 && !NotLimit)
                    {
                        MessageBox.Show(Properties.Resources.Msg_SequenceContainsNoElements, Properties.Resources.TitleMsg_Warning);
                        if (CartX)
                        {
                            XPlotVisibility = Visibility.Hidden;
                        }
                        if (CartR)
                        {
                            RPlotVisibility = Visibility.Hidden;
                        }
                    }

                    // One CardTable is added per component. For calibration import kinds the name
                    // comes from the first observation of the first row; otherwise it comes from
                    // the first matched peak. With no rows, or no matched peak, First() throws and
                    // the catch takes over. Rsd and PeriodAvgX are the view model's current
                    // values, which only chart type 1 recomputes in this method.
                    PeriodComponentCollection.Add(new CardTable
                    {
                        ComponentName = ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet ? subGroupObservable.First().WatchGroupCollection.First().PeakNameWithGraduirK : CheckedComponentCollection.First().PeakData.Name,
                        SubgroupCollection = new ObservableCollection<SubGroup>(subGroupObservable),
                        Rsd = Rsd,
                        PeriodAvgX = PeriodAvgX
                    });
                }
                // SortComponents runs once, after every component table is in
                // PeriodComponentCollection and before that collection is copied into a period.
                SortComponents();
                // With AutoDateProp set, the period name carries the analysis dates of the
                // period's first and last observations. Without it, the period is always appended
                // with a plain numbered name.
                if (AutoDateProp)
                {
                    // For chart type 1, the first stored period gets the DataCollectionPeriod
                    // name. Each later call appends a dated period and moves IndexPeriod to the
                    // new count.
                    if (TypeCartId == 1)
                    {
                        if (PeriodCollection.Count == 0)
                        {
                            PeriodCollection.Add(new PeriodsCard
                            {
                                CardComponents = new ObservableCollection<CardTable>(PeriodComponentCollection),
                                PeriodName = Properties.Resources.DataCollectionPeriod
                            });

                        }
                        else if (PeriodCollection.Count > 0)
                        {
                            // The dates come from the first component only: the first observation
                            // of its first row and the last observation of its last row, both
                            // formatted with ToShortDateString.
                            PeriodCollection.Add(new PeriodsCard
                            {
                                CardComponents = new ObservableCollection<CardTable>(PeriodComponentCollection),
                                PeriodName = Properties.Resources.PeriodName_Period + (indexPeriod + 1) + Properties.Resources.PeriodName_C
                                             + PeriodComponentCollection.First().SubgroupCollection.First().WatchGroupCollection.First().ChromatogramData.AnalyseDate.ToShortDateString()
                                             + Properties.Resources.PeriodName_Po
                                             + PeriodComponentCollection.First().SubgroupCollection.Last().WatchGroupCollection.Last().ChromatogramData.AnalyseDate.ToShortDateString()
                            });
                            // After the append, IndexPeriod equals the number of stored periods,
                            // one past the index of the period just added.
                            IndexPeriod = PeriodCollection.Count;
                        }
                    }

                    else
                    {
                        // Other chart types build the dated name before deciding where it goes. If
                        // the first component has no rows, this throws and the catch handles it.
                        string periodName = Properties.Resources.PeriodName_Period + (indexPeriod + 1) + Properties.Resources.PeriodName_C
                                            + PeriodComponentCollection.First().SubgroupCollection.First().WatchGroupCollection.First().ChromatogramData.AnalyseDate.ToShortDateString()
                                            + Properties.Resources.PeriodName_Po
                                            + PeriodComponentCollection.First().SubgroupCollection.Last().WatchGroupCollection.Last().ChromatogramData.AnalyseDate.ToShortDateString();

                        // With IsAddingPeriod set, a new period is appended. Otherwise the period
                        // at IndexPeriod is overwritten in place with fresh collections, or the
                        // first period is created if none exist yet.
                        if (IsAddingPeriod)
                        {
                            PeriodCollection.Add(new PeriodsCard
                            {
                                CardComponents = new ObservableCollection<CardTable>(PeriodComponentCollection),
                                PeriodName = periodName
                            });
                        }
                        else
                        {
                            if (PeriodCollection.Count > 0)
                            {
                                // Here IndexPeriod must be a valid index into PeriodCollection. An
                                // index equal to the count or larger throws, and the catch logs
                                // it.
                                PeriodCollection[IndexPeriod].CardComponents = new ObservableCollection<CardTable>(PeriodComponentCollection);
                                PeriodCollection[IndexPeriod].PeriodName = periodName;
                            }
                            else
                            {
                                PeriodCollection.Add(new PeriodsCard
                                {
                                    CardComponents = new ObservableCollection<CardTable>(PeriodComponentCollection),
                                    PeriodName = periodName
                                });
                            }

                        }


                    }
                }
                else
                {
                    // Without automatic dates every call appends, so calling twice with the same
                    // index stores two periods with the same name.
                    PeriodCollection.Add(new PeriodsCard
                    {
                        CardComponents = new ObservableCollection<CardTable>(PeriodComponentCollection),
                        PeriodName = Properties.Resources.PeriodName_Period + (indexPeriod + 1) + "]"
                    });
                }

                // CheckedUser and SelectedComponents are rebuilt from scratch, so they match the
                // checks at the end of this call. Operator names come from
                // PeaksUser.PeakData.Name.
                CheckedUser.Clear();
                foreach (Operator operators in OperatorsList.Where(operators => operators.CheckedUser))
                {
                    _checkedUser.Add(operators.PeaksUser.PeakData.Name);
                }

                // Selected component names use PeaksView.PeakData.Name, the plain peak name, even
                // in the calibration modes.
                SelectedComponents.Clear();
                foreach (ViewComponent component in ViewComponentsCollection.Where(component => component.CheckedComponent))
                {
                    _selectedComponents.Add(component.PeaksView.PeakData.Name);
                }

                // When the log has grown past the length stored in _logCount, the new length is
                // recorded and SelectedTab switches to index 3. A log that did not grow leaves the
                // tab unchanged.
                if (LogText != null && LogText.Length > _logCount)
                {
                    _logCount = LogText.Length;
                    SelectedTab = 3;
                } 
            }
            catch (Exception ex)
            {
                // Exceptions go to Logger.Write and are not rethrown, so a caller cannot tell from
                // this method whether the period was built.
                Logger.Write(ex);
            }
        }
        #endregion
    }
}
