/*
 * Applies eight run rules of a Shewhart control chart to subgroup values and records each rule
 * that fires on the subgroups it covers. CheckCriterion picks the values (means or ranges), the
 * limit lines and the rules by TypeCartId, CartX, CartR and the Criterions flags. Each rule method
 * scans sliding windows and passes hits to AddCriterionInSubgroup, which writes into the
 * CriterionX or CriterionR collections of the current period and component. FoundCriterionX,
 * FoundCriterionR and the Show methods read those collections back, so the checks must run first.
 * A last command adds a named component through a dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using OxyPlot;
using ShewhartControlCards.HelperClasses;
using ShewhartControlCards.ManualInput;
using ShewhartControlCards.ShowCriterion;
using ShewhartControlCards.Properties;
using Peak = Rennodex.Chromatogram.Model.Peak;

namespace ShewhartControlCards
{
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        #region Критерии

        /// <summary>
        /// Критерии выводящихся в выход СКЗ
        /// </summary>
        /// <param name="indexPeriod">Позиция в периоде</param>
        /// <param name="indexComponent">Позиция в компоненте</param>
        private List<Criterion> FoundCriterionX(int indexPeriod, int indexComponent)
        {
            // Walks the subgroups of the given period and component in order and keeps the first
            // Criterion seen for each IdCriterion, so a rule that fired on many subgroups appears
            // once, as the instance from the earliest subgroup. It uses the passed indices, not
            // IndexPeriod and IndexComponent. An empty subgroup collection gives an empty list.
            var listCriterion = new List<Criterion>();

            foreach (var item in PeriodCollection[indexPeriod].CardComponents[indexComponent].SubgroupCollection)
            {
                foreach (var crt in item.CriterionX)
                {
                    // Ids are compared with string ==, which is ordinal. Rule 2 on subgroups 0..8,
                    // rule 5 on 3..5 and rule 2 again on 1..9 yield two entries, rule 2 then rule
                    // 5.
                    var countCriterion = listCriterion.Count(c => crt.IdCriterion == c.IdCriterion);
                    if (countCriterion == 0)
                    {
                        listCriterion.Add(crt);
                    }
                }
            }

            return listCriterion;
        }

        /// <summary>
        /// Критерии выводящихся в выход Размаха
        /// </summary>
        /// <param name="indexPeriod">Позиция в периоде</param>
        /// <param name="indexComponent">Позиция в компоненте</param>
        private List<Criterion> FoundCriterionR(int indexPeriod, int indexComponent)
        {
            // Same scan as FoundCriterionX, but over CriterionR, which CheckCriterion fills only
            // when it runs with CartR set on a type above 3.
            var listCriterion = new List<Criterion>();

            foreach (var item in PeriodCollection[indexPeriod].CardComponents[indexComponent].SubgroupCollection)
            {
                foreach (var crt in item.CriterionR)
                {
                    var countCriterion = listCriterion.Count(c => crt.IdCriterion == c.IdCriterion);
                    if (countCriterion == 0)
                    {
                        listCriterion.Add(crt);
                    }
                }
            }

            return listCriterion;
        }

        /// <summary>
        /// Точки попадающие за делы контрольных линий
        /// </summary>
        /// <param name="indexPeriod">Позиция в периоде</param>
        /// <param name="indexComponent">Позиция в компоненте</param>
        private List<int> DetectedBeyondPoints(int indexPeriod, int indexComponent)
        {
            // Types 0 and 3 check the range values, which they plot on the X chart, and every other
            // type checks the means. Both are compared with UclPoints and LclPoints.
            var points = PeriodCollection[indexPeriod].CardComponents[indexComponent].SubgroupCollection
                .Select(subGroup => TypeCartId == 0 || TypeCartId == 3 ? subGroup.RValue : subGroup.XValue).ToList();

            // Collects indices into the subgroup collection in ascending order. The comparisons
            // are strict, so with limits 10 and 0 the values 4, 10, 11, -1 give indices 2 and 3,
            // and the value exactly on the upper limit is not returned.
            var locationPoints = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                // Each limit is the Y of the first point of its line series, so the line is
                // treated as horizontal. First throws if a series is empty.
                if (points[i] > UclPoints.First().Y || points[i] < LclPoints.First().Y)
                {
                    locationPoints.Add(i);
                    continue;
                }
            }

            return locationPoints;
        } 

        /// <summary>
        /// Команда для показа критериев
        /// </summary>
        public ICommand ShowCriterionCommand { get; set; }

        /// <summary>
        /// Метод для показа критериев
        /// </summary>
        public void ShowCriterion()
        {
            try
            {
                // Reads the subgroup at SelectedSubGroup in the current period and component. An
                // index outside the collections throws and only reaches the catch below, so the
                // command then shows nothing.
                var collectionCriterion =
                PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[SelectedSubGroup].CriterionX;
                // With no X-chart rules recorded for this subgroup, no window opens.
                if (collectionCriterion.Count == 0)
                    return;

                // The series go in this order: data, centre line, upper and lower control lines,
                // then upper and lower warning lines. ShowRCriterion uses the same order for the
                // range chart.
                var collectionPoints = new ObservableCollection<ObservableCollection<DataPoint>>
                {
                    Points,
                    CentralPoints,
                    UclPoints,
                    LclPoints,
                    UWarningLine,
                    LWarningLine
                };

                // The view model gets the subgroup's own rule collection, not a new list, together
                // with the whole chart and PointsByDateProp.
                var showCriterionVM = new ShowCriterionViewModel
                {
                    CriterionCollection = collectionCriterion, PointsCollection = collectionPoints,
                    PointsByDate = PointsByDateProp
                };
                CriterionShower.Show(showCriterionVM);

            }
            catch (Exception ex)
            {
                // Every exception in the body is logged and swallowed, so the command never passes
                // a failure to its caller.
                Logger.Write(ex);
            }

        }

        /// <summary>
        /// Команда для показа критериев
        /// </summary>
        public ICommand ShowRCriterionCommand { get; set; }

        /// <summary>
        /// Метод для показа критериев Размаха
        /// </summary>
        public void ShowRCriterion()
        {
            try
            {
                // Same flow as ShowCriterion, but with the selected subgroup's range-chart rules
                // and the R series.
                var collectionCriterion =
                PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[SelectedSubGroup].CriterionR;
                if (collectionCriterion.Count == 0)
                    return;

                var collectionPoints = new ObservableCollection<ObservableCollection<DataPoint>>
                {
                    PointsR,
                    CentralPointsR,
                    UclPointsR,
                    LclPointsR,
                    UWarningLineR,
                    LWarningLineR
                };

                var showCriterionVM = new ShowCriterionViewModel
                {
                    CriterionCollection = collectionCriterion, PointsCollection = collectionPoints,
                    PointsByDate = PointsByDateProp
                };
                CriterionShower.Show(showCriterionVM);

            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }

        }
        
        /// <summary>
        /// Первоначальная проверка критериев
        /// </summary>
        /// <param name="subGroupList">Список подгрупп</param>
        private void CheckCriterion(ObservableCollection<SubGroup> subGroupList)
        {
            // Types above 3 can check both an X chart and an R chart, each gated by CartX and
            // CartR, while the other types check one series against the X-chart lines.
            // Criterions[0] to Criterions[7] switch rules 1 to 8 on, so Criterions needs eight
            // entries. Every index a rule reports is used on the current period and component's
            // SubgroupCollection, so subGroupList must match that collection in order and length.
            // Rules are only ever added, never cleared, here.
            if (TypeCartId > 3)
            {
                if (CartX)
                {
                    // Means are checked against the X-chart lines, and each rule receives true, so
                    // its hits go to CriterionX.
                    var valuesX = subGroupList.Select(t => t.XValue).ToList();
                    if (Criterions[0].IsChecked)
                    {
                        OneCriterion(valuesX, UclPoints.First().Y, LclPoints.First().Y, true);
                    }

                    if (Criterions[1].IsChecked)
                    {
                        // Rule 2 gets the centre line and both B-zone lines.
                        TwoCriterion(valuesX, CentralPoints.First().Y, BZoneUp.First().Y, BZoneDown.First().Y, true);
                    }

                    if (Criterions[2].IsChecked)
                    {

                        ThreeCriterion(valuesX, true);
                    }

                    if (Criterions[3].IsChecked)
                    {
                        FourCriterion(valuesX, true);
                    }

                    if (Criterions[4].IsChecked)
                    {
                        // Rule 5 takes the warning lines as its A-zone bounds.
                        FiveCriterion(valuesX, UWarningLine.First().Y, LWarningLine.First().Y, true);
                    }

                    if (Criterions[5].IsChecked)
                    {
                        // Rule 6 takes the warning lines as A-zone bounds plus the B-zone lines.
                        // Only the B-zone lines affect its result.
                        SixCriterion(valuesX, UWarningLine.First().Y, LWarningLine.First().Y, BZoneUp.First().Y, BZoneDown.First().Y, true);
                    }

                    if (Criterions[6].IsChecked)
                    {
                        // Rule 7 counts points between the centre line and the B-zone lines.
                        SevenCriterion(valuesX, CentralPoints.First().Y, BZoneUp.First().Y, BZoneDown.First().Y, true);
                    }

                    if (Criterions[7].IsChecked)
                    {
                        // Rule 8 counts points outside the band between the B-zone lines.
                        EightCriterion(valuesX, BZoneUp.First().Y, BZoneDown.First().Y, true);
                    }
                }

                if (CartR)
                {
                    // Ranges get the R-chart series and false, so hits go to CriterionR. The rules
                    // and their order match the X block.
                    var valuesR = subGroupList.Select(t => t.RValue).ToList();
                    if (Criterions[0].IsChecked)
                    {
                        OneCriterion(valuesR, UclPointsR.First().Y, LclPointsR.First().Y, false);
                    }

                    if (Criterions[1].IsChecked)
                    {
                        TwoCriterion(valuesR, CentralPointsR.First().Y, BZoneUpR.First().Y, BZoneDownR.First().Y, false);
                    }

                    if (Criterions[2].IsChecked)
                    {
                        ThreeCriterion(valuesR, false);
                    }

                    if (Criterions[3].IsChecked)
                    {
                        FourCriterion(valuesR, false);
                    }

                    if (Criterions[4].IsChecked)
                    {
                        FiveCriterion(valuesR, UWarningLineR.First().Y, LWarningLineR.First().Y, false);
                    }

                    if (Criterions[5].IsChecked)
                    {
                        SixCriterion(valuesR, UWarningLineR.First().Y, LWarningLineR.First().Y, BZoneUpR.First().Y, BZoneDownR.First().Y, false);
                    }

                    if (Criterions[6].IsChecked)
                    {
                        SevenCriterion(valuesR, CentralPointsR.First().Y, BZoneUpR.First().Y, BZoneDownR.First().Y, false);
                    }

                    if (Criterions[7].IsChecked)
                    {
                        EightCriterion(valuesR, BZoneUpR.First().Y, BZoneDownR.First().Y, false);
                        return;
                    }
                }
            }
            else
            {
                // Types 0 and 3 check ranges and the others check means, as in
                // DetectedBeyondPoints. In both cases the checks use the X-chart series and store
                // hits in CriterionX.
                var values = new List<double>();

                if (TypeCartId == 0 || TypeCartId == 3)
                {
                    values.AddRange(subGroupList.Select(t => t.RValue));
                }
                else
                {
                    values.AddRange(subGroupList.Select(t => t.XValue));
                }

                // Type 2 runs only rules 1 and 3. Its other rule flags are ignored, and its B-zone
                // and warning series are never read here.
                if (TypeCartId == 2)
                {
                    if (Criterions[0].IsChecked)
                    {
                        OneCriterion(values, UclPoints.First().Y, LclPoints.First().Y, true);
                    }

                    if (Criterions[2].IsChecked)
                    {
                        ThreeCriterion(values, true);
                    }
                }
                else
                {
                    // Types 0, 1, 3 and any other value not above 3 run all eight rules, with the
                    // same calls as the X block above.
                    if (Criterions[0].IsChecked)
                    {
                        OneCriterion(values, UclPoints.First().Y, LclPoints.First().Y, true);
                    }

                    if (Criterions[1].IsChecked)
                    {
                        TwoCriterion(values, CentralPoints.First().Y, BZoneUp.First().Y, BZoneDown.First().Y, true);
                    }

                    if (Criterions[2].IsChecked)
                    {

                        ThreeCriterion(values, true);
                    }

                    if (Criterions[3].IsChecked)
                    {
                        FourCriterion(values, true);
                    }

                    if (Criterions[4].IsChecked)
                    {
                        FiveCriterion(values, UWarningLine.First().Y, LWarningLine.First().Y, true);
                    }

                    if (Criterions[5].IsChecked)
                    {
                        SixCriterion(values, UWarningLine.First().Y, LWarningLine.First().Y, BZoneUp.First().Y, BZoneDown.First().Y, true);
                    }

                    if (Criterions[6].IsChecked)
                    {
                        SevenCriterion(values, CentralPoints.First().Y, BZoneUp.First().Y, BZoneDown.First().Y, true);
                    }

                    if (Criterions[7].IsChecked)
                    {
                        EightCriterion(values, BZoneUp.First().Y, BZoneDown.First().Y, true);
                    }
                }
            }
        }

        /// <summary>
        /// 1-ый Критерий: Одна точка падает за контрольные линии
        /// </summary>
        /// <param name="points">Точки</param>
        /// <param name="ucl">Верхняя контрольная линия</param>
        /// <param name="lcl">Нижняя контрольная линия</param>
        /// <param name="xorr">R или X компонент подгруппы</param>
        private void OneCriterion(List<double> points, double ucl, double lcl, bool xorr)
        {
            // Each point is judged alone. Each out-of-limit point gets its own Criterion whose
            // SatisfiesPoints holds only that index. With ucl 10, lcl 0 and points 5, 12, -1, two
            // criteria are made, for index 1 and index 2.
            for (int i = 0; i < points.Count; i++)
            {
                // The list is rebuilt for each point, so it holds at most the current index, and
                // the check below fires only for that point.
                var locationPoint = new List<int>();
                if (points[i] > ucl || points[i] < lcl)
                {
                    locationPoint.Add(i);
                }

                if (locationPoint.Count > 0)
                {
                    var criterion = new Criterion
                    {
                        IdCriterion = Resources.Txt_Criterion + "1",
                        NameCriterion = Resources.NameCriterion_Criterion1,
                        SatisfiesPoints = new List<int>(locationPoint)
                    };

                    AddCriterionInSubgroup(locationPoint, criterion, xorr);
                }
            }
        }

        /// <summary>
        /// 2-ой Критерий: Девять точек расположены с одной стороны
        /// </summary>
        /// <param name="points">Точки</param>
        /// <param name="centralLine">Центральная линия</param>
        /// <param name="cLineUp">Верхняя граница B зоны</param>
        /// <param name="cLineDown">Нижняя граница B зоны</param>
        /// <param name="xorr">R или X компонент подгруппы</param>
        private void TwoCriterion(List<double> points, double centralLine, double cLineUp, double cLineDown, bool xorr)
        {
            // Each start i takes a window of up to nine points. The break cuts the window short
            // near the end, so it can't reach nine there and no index past the end is flagged. The
            // zone bounds don't change the outcome: a point counts above whenever it is greater
            // than the centre line and below whenever it is less. A point exactly on the centre
            // line counts on neither side and breaks the run.
            for (int i = 0; i < points.Count; i++)
            {
                var countPointsAbove = 0;
                var countPointsBelow = 0;

                // Here j is an offset from i (0 to 8), while the other rules loop j over absolute
                // indices.
                for (int j = 0; j < 9; j++)
                {
                    if (i + j == points.Count) break;

                    if ((points[i + j] > centralLine && points[i + j] < cLineUp) || points[i + j] > centralLine)
                    {
                        countPointsAbove++;
                    }
                    else if ((points[i + j] < centralLine && points[i + j] < cLineDown) || points[i + j] < centralLine)
                    {
                        countPointsBelow++;
                    }
                }

                // Overlapping windows fire separately. Ten points above centre at 0..9 fire at i=0
                // and i=1. AddCriterionInSubgroup skips subgroups that already hold rule 2, so
                // 0..8 keep the first instance and only subgroup 9 gets the second, whose points
                // are 1..9.
                if (countPointsAbove == 9 || countPointsBelow == 9)
                {
                    var point = new List<int>();
                    for (int j = i; j < i + 9; j++)
                    {
                        point.Add(j);
                    }

                    var criterion = new Criterion
                    {
                        IdCriterion = Resources.Txt_Criterion + "2",
                        NameCriterion = Resources.NameCriterion_Criterion2,
                        SatisfiesPoints = new List<int>(point),
                    };

                    AddCriterionInSubgroup(point, criterion, xorr);
                }
            }
        }

        /// <summary>
        /// Критерий 3:  Шесть точек подряд монотонно убывают или монотонно возрастают.
        /// </summary>
        /// <param name="points">Точки</param>
        /// <param name="xorr">R или X компонент подгруппы</param>
        private void ThreeCriterion(List<double> points, bool xorr)
        {
            // Windows of six consecutive points start at each index up to Count-6, so fewer than
            // six points check nothing. Equal neighbours count as neither a rise nor a fall, so
            // one flat step breaks the trend.
            for (int i = 0; i < points.Count; i++)
            {
                if (i + 6 > points.Count)
                    break;
                var increasingPoint = new List<int>();
                var decreasingPoint = new List<int>();
                for (int j = i; j < i + 6; j++)
                {
                    // The window's first point is compared with the next one, every other point
                    // with the previous one, so the first step counts twice and six points make
                    // six counts. For example, with 0,1,2,3,4,5,6 the window at i=1 counts six
                    // rises over 1 to 6.
                    if (j == i)
                    {
                        // At j == i the next point exists, because the guard above leaves at least
                        // six points from i onward.
                        if (points[j] > points[j + 1])
                        {
                            decreasingPoint.Add(j);
                        }
                        else if (points[j] < points[j + 1])
                        {
                            increasingPoint.Add(j);
                        }
                    }
                    else
                    {
                        if (j == points.Count) break;
                        if (points[j] > points[j - 1])
                        {
                            increasingPoint.Add(j);
                        }
                        else if (points[j] < points[j - 1])
                        {
                            decreasingPoint.Add(j);
                        }
                    }
                }
                // Six counts in one direction flag the window i..i+5. Overlapping windows are
                // deduplicated per subgroup by AddCriterionInSubgroup.
                if (increasingPoint.Count == 6 || decreasingPoint.Count == 6)
                {
                    var point = new List<int>();
                    for (int j = i; j < i + 6; j++)
                    {
                        point.Add(j);
                    }

                    var criterion = new Criterion
                    {
                        IdCriterion = Resources.Txt_Criterion + "3",
                        NameCriterion = Resources.NameCriterion_Criterion3,
                        SatisfiesPoints = new List<int>(point),
                    };

                    AddCriterionInSubgroup(point, criterion, xorr);
                }
                increasingPoint.Clear();
                decreasingPoint.Clear();
            }
        }

        /// <summary>
        /// 4-ый Критерий: Четырнадцать точек подряд чередуются по направлению вверх-вниз
        /// </summary>
        /// <param name="points">Точки</param>
        /// <param name="xorr">R или X компонент подгруппы</param>
        private void FourCriterion(List<double> points, bool xorr)
        {
            // Windows of fourteen points start at each index up to Count-14. The first step is
            // recorded in either direction and sets predicate when it rises. After that, a step is
            // recorded only if it goes against predicate, which then flips, so thirteen records
            // mean every step alternated.
            for (int i = 0; i < points.Count; i++)
            {
                var upDown = new List<int>();
                if (i + 14 > points.Count)
                    break;
                var predicate = false;
                var isThisTheFirst = true;

                for (int j = i; j < i + 13; j++)
                {
                    // Each step compares a point with the next one, so fourteen points give
                    // thirteen steps and the last point cannot start a step.
                    if (j + 1 == points.Count)
                        break;
                    // A flat first step records nothing but still clears isThisTheFirst, leaving
                    // at most twelve records, so the window fails.
                    if (isThisTheFirst)
                    {
                        if (points[j] < points[j + 1])
                        {
                            predicate = true;
                            upDown.Add(j);
                        }
                        else if (points[j] > points[j + 1])
                        {
                            upDown.Add(j);
                        }

                        isThisTheFirst = false;
                    }
                    else
                    {
                        // Two rises in a row leave the second unrecorded, as do two falls, so any
                        // repeated direction inside the window stops the count short of thirteen.
                        if (points[j] < points[j + 1] && !predicate)
                        {
                            predicate = true;
                            upDown.Add(j);
                        }

                        if (points[j] > points[j + 1] & predicate)
                        {
                            predicate = false;
                            upDown.Add(j);
                        }
                    }
                }

                // Thirteen recorded turns, between fourteen points, are needed. The flagged
                // indices are the starting points of those steps, not a fixed range.
                if (upDown.Count == 13)
                {
                    // AddCriterionInSubgroup marks first to last of upDown, here i to i+12, so
                    // subgroup i+13 doesn't get the rule from this window.
                    var criterion = new Criterion
                    {
                        IdCriterion = Resources.Txt_Criterion + "4",
                        NameCriterion = Resources.NameCriterion_Criterion4,
                        SatisfiesPoints = new List<int>(upDown)
                    };

                    AddCriterionInSubgroup(upDown, criterion, xorr);
                }
            }
        }

        /// <summary>
        /// 5-ый Критерий: Две из трех последовательных точек выходят за границу зоны А, расположенную на том же расстоянии от центральной линии. Этот критерий действует только в интервале от середины зоны В до границы карты.
        /// </summary>
        /// <param name="points">Точки</param>
        /// <param name="aZoneUp">Верхняя граница A зоны</param>
        /// <param name="aZoneDown">Нижняя граница A зоны</param>
        /// <param name="xorr">R или X компонент подгруппы</param>
        private void FiveCriterion(List<double> points, double aZoneUp, double aZoneDown, bool xorr)
        {
            // Windows of three consecutive points start at each index up to Count-3. A point
            // counts only when strictly above aZoneUp or strictly below aZoneDown, and two must be
            // on the same side. With aZoneUp 8, the points 9, 5, 8.5 fire and mark all three
            // subgroups, the middle one too. With aZoneDown -8, the points 9, 5, -9 don't fire.
            for (int i = 0; i < points.Count; i++)
            {
                if (i + 3 > points.Count)
                    break;
                var countPointsAboveAZone = 0;
                var countPointsBelowAZone = 0;

                for (int j = i; j < i + 3; j++)
                {
                    if (j == points.Count) break;

                    if (points[j] > aZoneUp)
                    {
                        countPointsAboveAZone++;
                    }
                    else if (points[j] < aZoneDown)
                    {
                        countPointsBelowAZone++;
                    }
                }

                if (countPointsAboveAZone >= 2 || countPointsBelowAZone >= 2)
                {
                    var point = new List<int>();
                    for (int j = i; j < i + 3; j++)
                    {
                        point.Add(j);
                    }

                    var criterion = new Criterion
                    {
                        IdCriterion = Resources.Txt_Criterion + "5",
                        NameCriterion = Resources.NameCriterion_Criterion5,
                        SatisfiesPoints = new List<int>(point)
                    };

                    AddCriterionInSubgroup(point, criterion, xorr);
                }
            }
        }

        /// <summary>
        /// 6-ой Критерий: Четыре из пяти последовательных точек выходят за границу зоны В, расположенную на том же расстоянии от центральной линии. Этот критерий действует только в интервале от середины зоны В до границы карты.
        /// </summary>
        /// <param name="points">Точки</param>
        /// <param name="aZoneUp">Верхняя граница A зоны</param>
        /// <param name="aZoneDown">Нижняя граница A зоны</param>
        /// <param name="bZoneUp">Верхняя граница B зоны</param>
        /// <param name="bZoneDown">Нижняя граница B зоны</param>
        /// <param name="xorr">R или X компонент подгруппы</param>
        private void SixCriterion(List<double> points, double aZoneUp, double aZoneDown, double bZoneUp, double bZoneDown, bool xorr)
        {
            // Windows of five consecutive points start at each index up to Count-5. A point counts
            // above whenever it exceeds bZoneUp and below whenever it is under bZoneDown, so the
            // aZone bounds don't change the result. With bZoneUp 2, the points 3, 2.5, 1, 4, 5
            // fire, and all five subgroups are marked, including the one that stayed inside.
            for (int i = 0; i < points.Count; i++)
            {
                if (i + 5 > points.Count)
                    break;
                var countPointsAboveCZone = 0;
                var countPointsBelowCZone = 0;

                for (int j = i; j < i + 5; j++)
                {
                    if (j == points.Count) break;

                    if ((points[j] > bZoneUp && points[j] < aZoneUp) || points[j] > bZoneUp)
                    {
                        countPointsAboveCZone++;
                    }
                    else if ((points[j] < bZoneDown && points[j] > aZoneDown) || points[j] < bZoneDown)
                    {
                        countPointsBelowCZone++;
                    }
                }

                // At least four of the five points must lie on the same side. Points on opposite
                // sides are not added together.
                if (countPointsAboveCZone >= 4 || countPointsBelowCZone >= 4)
                {
                    var point = new List<int>();
                    for (int j = i; j < i + 5; j++)
                    {
                        point.Add(j);
                    }

                    var criterion = new Criterion
                    {
                        IdCriterion = Resources.Txt_Criterion + "6",
                        NameCriterion = Resources.NameCriterion_Criterion6,
                        SatisfiesPoints = new List<int>(point)
                    };

                    AddCriterionInSubgroup(point, criterion, xorr);
                }
            }
        }

        /// <summary>
        /// 7-ой Критерий: Пятнадцать последовательных точек падает вблизи центральной линии (в B зоне).
        /// </summary>
        /// <param name="points">Точки</param>
        /// <param name="centralLine">Центральная линия</param>
        /// <param name="bZoneUp">Верхняя граница B зоны</param>
        /// <param name="bZoneDown">Нижняя граница B зоны</param>
        /// <param name="xorr">R или X компонент подгруппы</param>
        private void SevenCriterion(List<double> points, double centralLine, double bZoneUp, double bZoneDown, bool xorr)
        {
            // Each start takes up to fifteen points, and a window cut short at the end can't reach
            // fifteen. A point counts only if strictly between the centre line and a B-zone bound,
            // so a value on the centre line or on a bound breaks the run. A hit marks subgroups
            // i..i+14.
            for (int i = 0; i < points.Count; i++)
            {
                var countPointsInBZone = 0;

                for (int j = i; j < i + 15; j++)
                {
                    if (j == points.Count) break;

                    if ((points[j] < bZoneUp && points[j] > centralLine) || (points[j] > bZoneDown && points[j] < centralLine))
                    {
                        countPointsInBZone++;
                    }

                }

                if (countPointsInBZone == 15)
                {
                    var point = new List<int>();
                    for (int j = i; j < i + 15; j++)
                    {
                        point.Add(j);
                    }

                    var criterion = new Criterion
                    {
                        IdCriterion = Resources.Txt_Criterion + "7",
                        NameCriterion = Resources.NameCriterion_Criterion7,
                        SatisfiesPoints = new List<int>(point)
                    };

                    AddCriterionInSubgroup(point, criterion, xorr);
                }
            }
        }

        /// <summary>
        /// 8-ой Критерий: Восемь последовательных точек выходят за границы С зоны с двух сторон центральной линии.
        /// </summary>
        /// <param name="points">Точки</param>
        /// <param name="bZoneUp">Верхняя граница B зоны</param>
        /// <param name="bZoneDown">Нижняя граница B зоны</param>
        /// <param name="xorr">R или X компонент подгруппы</param>
        private void EightCriterion(List<double> points, double bZoneUp, double bZoneDown, bool xorr)
        {
            // Up to eight points from each start must all lie strictly outside the band between
            // bZoneDown and bZoneUp, on either side in any mix. A point on a bound breaks the run,
            // and a window cut short at the end can't reach eight.
            for (int i = 0; i < points.Count; i++)
            {
                var countPointsOutOfBZone = 0;

                for (int j = i; j < i + 8; j++)
                {
                    if (j == points.Count) break;

                    if ((points[j] > bZoneUp) || points[j] < bZoneDown)
                    {
                        countPointsOutOfBZone++;
                    }

                }

                if (countPointsOutOfBZone == 8)
                {
                    var point = new List<int>();
                    for (int j = i; j < i + 8; j++)
                    {
                        point.Add(j);
                    }

                    var criterion = new Criterion
                    {
                        IdCriterion = Resources.Txt_Criterion + "8",
                        NameCriterion = Resources.NameCriterion_Criterion8,
                        SatisfiesPoints = new List<int>(point)
                    };

                    AddCriterionInSubgroup(point, criterion, xorr);
                }
            }
        }

        /// <summary>
        /// Добавление Критерия в подгруппы
        /// </summary>
        /// <param name="listPoint">Список точек</param>
        /// <param name="criterion">Критерий</param>
        /// <param name="xr">СКЗ или размах</param>
        private void AddCriterionInSubgroup(List<int> listPoint, Criterion criterion, bool xr)
        {
            // Marks every subgroup index from the first to the last entry of listPoint, inclusive,
            // so gaps inside the list are filled. If the first entry exceeds the last, nothing is
            // marked. Writes always go to the current IndexPeriod and IndexComponent, not to any
            // period or component given to the caller.
            if (listPoint.Count < 1)
            {
                return;
            }

            for (int locationPoint = listPoint.First(); locationPoint <= listPoint.Last(); locationPoint++)
            {

                // Starts from an empty collection, so the id count below stays zero when the
                // subgroup has no rules yet.
                var collectionCriterion = new ObservableCollection<Criterion>();
                if (xr)
                {
                    if (PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[locationPoint].CriterionX.Count > 0)
                    {
                        collectionCriterion = PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[locationPoint].CriterionX;
                    }
                }
                else
                {
                    if (PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[locationPoint].CriterionR.Count > 0)
                    {
                        collectionCriterion =
                        PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[locationPoint]
                            .CriterionR;
                    }
                }

                var countCriterion = 0;
                if (collectionCriterion != null && collectionCriterion.Count > 0)
                {
                    for (int j = 0; j < collectionCriterion.Count; j++)
                    {
                        // Matching is by IdCriterion, so a subgroup holds at most one criterion
                        // per rule number, and the one added first stays.
                        if (criterion.IdCriterion.Equals(collectionCriterion[j].IdCriterion))
                        {
                            countCriterion++;
                        }
                    }
                }


                if (countCriterion == 0)
                {
                    if (xr)
                    {
                        // Adds the caller's instance itself, so every subgroup in the range shares
                        // one object and its SatisfiesPoints.
                        PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[locationPoint]
                            .CriterionX.Add(criterion);
                    }
                    else
                    {
                        PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[locationPoint]
                            .CriterionR.Add(criterion);
                    }

                }
            }
        }

        #endregion Критерии

        /// <summary>
        /// Команда добавления нового компонента
        /// </summary>
        public ICommand NewComponentCommand { get; set; }

        /// <summary>
        /// Метод для добавления нового компонента
        /// </summary>
        public void NewComponent()
        {
            // The dialog result comes back through the callback, which stores the entered name
            // only when the result is true. A false or null result leaves the name empty.
            string returnedNameComponent = "";

            var vmAddComponent = new AddComponentViewModel
            {
                NameComponent = "",
            };

            AddComponentShower.Show(vmAddComponent, b =>
            {
                if (b.HasValue && b.Value)
                {
                    returnedNameComponent = vmAddComponent.NameComponent;
                }
            });

            // The name is read right after Show returns, so a component is added only if the
            // callback has already run by then. An empty name adds nothing, even when it was
            // confirmed.
            if (!returnedNameComponent.Equals(""))
            {
                // The new component starts unchecked and carries the name twice: on the
                // ViewComponent and on the Peak inside its Peaks wrapper.
                ViewComponentsCollection.Add(new ViewComponent()
                {
                    CheckedComponent = false,
                    PeaksView = new Peaks()
                    {
                        PeakData = new Peak()
                        {
                            Name = returnedNameComponent,
                        }
                    },
                    Name = returnedNameComponent
                });
            }
            
        }

        /// <summary>
        /// Команда окна просмотра Подгруппы
        /// </summary>
        public ICommand AddWatchSubGroupCommand { get; set; }
        
    }
}
