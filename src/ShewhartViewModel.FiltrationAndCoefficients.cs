/*
 * Builds the rows of a Shewhart control chart from the polynomial calibration coefficients of
 * chromatogram peaks. GetFiltration narrows AllPeaksCollections by the selected sample, user and
 * sampling place. CreationPeriodWithGraduirKoef then takes, for each checked component, the peaks
 * with that name and lines up their coefficients by index. It cuts them into subgroups of
 * WatchNumber and computes one period of the statistic chosen by TypeCartId. The results go into
 * view-model state shared with the rest of the class: SubGroupValue, EndsOrActive, XHeader,
 * RHeader and SubGroups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using ShewhartControlCards.HelperClasses;
using ShewhartControlCards.Properties;

namespace ShewhartControlCards
{
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        /// <summary>
        /// Returns the peaks to chart. When none of the sample, user or place checks is set,
        /// AllPeaksCollections itself is returned. Otherwise a peak passes if it matches any
        /// selected value (OR, not AND). When MethodFilterCheck is set, the full
        /// AllPeaksCollections is returned at the end, so the filtered list is used only while that
        /// flag is off.
        /// </summary>
        private IEnumerable<Peaks> GetFiltration()
        {
            var resFiltration = new List<Peaks>();

            if (SampleFilterCheck || UserFilterCheck || PlaceFilterCheck)
            {
                foreach (var peak in AllPeaksCollections)
                {
                    // A selected index below 0 means no selection, so the value is null and its
                    // condition drops out. A filter takes part whenever its index is 0 or more,
                    // whichever of the three check flags is on. An index past the end of its list
                    // is not checked here.
                    var sampleName = SampleFilter >= 0 ? SampleNameFilterList[SampleFilter] : null;
                    var userName = UserFilter >= 0 ? UserFilterList[UserFilter] : null;
                    var samplePlace = PlaceFilter >= 0 ? SamplePlaceFilterList[PlaceFilter] : null;
                    
                    // && binds tighter than ||, so each clause is its own null check plus
                    // comparison. Example: with sample "A" and user "B" selected, a peak of sample
                    // A recorded by user C still passes.
                    if (sampleName != null && sampleName.Equals(peak.ChromatogramData.Sample.Name)
                        || userName!=null && userName.Equals(peak.ChromatogramData.User)
                        || samplePlace!=null && samplePlace.Equals(peak.ChromatogramData.Sample.SamplingPlace))
                    {
                        resFiltration.Add(peak);
                    }
                }
            }
            else
            {
                return AllPeaksCollections;
            }

            if (!MethodFilterCheck)
            {
                // The matches are copied into a new ObservableCollection rather than returning the
                // working list.
                return new ObservableCollection<Peaks>(resFiltration);
            }

            return AllPeaksCollections;
        }

        /// <summary>
        /// Fills SubGroupValue rows for period indexPeriod of the chart type in TypeCartId. Each
        /// checked component is processed in turn, and the shared collections are cleared first, so
        /// only the last component's rows survive; they are kept in SubGroups.
        /// </summary>
        private void CreationPeriodWithGraduirKoef(int indexPeriod)
        {
//creation collections
            var listAllSubgroupListInPeriod = new ObservableCollection<GraduirKoefComponent>();
            // listSubGroupInPeriod holds the completed subgroups of one coefficient index, and
            // subGroupValue holds the chart rows built from them.
            var listSubGroupInPeriod = new ObservableCollection<CoefficientsSubgroup>();
            var subGroupValue = new ObservableCollection<SubGroup>();
            // Each checked component restarts from cleared collections, so the rows left at the
            // end come from the last checked component in ViewComponentsCollection order.
            foreach (var viewComponents in ViewComponentsCollection.Where(viewComponent => viewComponent.CheckedComponent))
            {
                CheckedComponentCollection.Clear();
                listSubGroupInPeriod.Clear();
                subGroupValue.Clear();
                // Filtering runs again for every component, and its result is copied before the
                // loop walks it. Peaks are tied to the component only by equal PeakData.Name.
                foreach (var peaks in new ObservableCollection<Peaks>(GetFiltration()))
                {
                    if (viewComponents.PeaksView.PeakData.Name == peaks.PeakData.Name)
                    {
                        _checkedComponentCollection.Add(peaks);
                    }
                }

                //Список компонентов с вычесленными коэффициентами, лежащие в основе периода
                //и список этих коэф-ов для данного компонента
                var componentWithKoefInPeriod = new List<ComponentWithKoef>();

                //Вычильсения коэфициентов для каждого компонента
                foreach (var component in CheckedComponentCollection)
                {
                    //define quantity of components for calculate
                    if (component.PeakData.CalibrationFunc.GetType() == typeof(Rennodex.Chromatogram.Model.PolynomialCalibrationFunction))
                    {
                        // The type test is exact. A peak whose calibration function is of any
                        // other type, including a subclass, contributes no coefficients. The order
                        // of K becomes the K0, K1, … numbering used below.
                        var koeffsOfComponent = (component.PeakData.CalibrationFunc as Rennodex.Chromatogram.Model.PolynomialCalibrationFunction).K;

                        componentWithKoefInPeriod.Add(new ComponentWithKoef
                        { Koeffs = koeffsOfComponent, PeakData = component });
                    }
                }

                //Создаем лист с пронумерованными подгруппами, разнесенными по X и R
                var listSubgroupSortedOfNumber = new List<List<GraduirKoefComponent>>();
                // The coefficient count is the smallest one among the components, so indexing
                // Koeffs[j] stays in range for every peak. With no components, no subgroups are
                // built.
                var koeffsCount = componentWithKoefInPeriod.Count > 0 ? componentWithKoefInPeriod.Min(c => c.Koeffs.Count) : 0;
                // Transposes the data so that list j holds coefficient j of every component, in
                // peak order. Example: peaks P and Q with K = [a0, a1] and [b0, b1, b2] give
                // koeffsCount 2 and the lists [P K0, Q K0] and [P K1, Q K1]; b2 is not used.
                for (int j = 0; j < koeffsCount; j++)
                {
                    var koefInSubgroup = new List<GraduirKoefComponent>();
                    for (int i = 0; i < componentWithKoefInPeriod.Count; i++)
                    {
                        //Создаем объект с именем пика которому соответствует вычесленный коэффициент
                        var graduirCoefComponent = new GraduirKoefComponent
                        {
                            PeakData = componentWithKoefInPeriod[i].PeakData,
                            Name =
                                componentWithKoefInPeriod[i].PeakData.PeakData.Name + " K" + j,
                            Koefficient = componentWithKoefInPeriod[i].Koeffs[j]
                        };
                        koefInSubgroup.Add(graduirCoefComponent);
                    }
                    listSubgroupSortedOfNumber.Add(koefInSubgroup);
                }
//======================Для строки X и R===========================
                foreach (var itemListSubgroupOfNumber in listSubgroupSortedOfNumber)
                {
                    // Every coefficient index starts from cleared lists, so after the loop
                    // subGroupValue holds only the rows for the highest coefficient index.
                    listSubGroupInPeriod.Clear();
                    subGroupValue.Clear();
                    foreach (var itemkoef in itemListSubgroupOfNumber)
                    {
                        listAllSubgroupListInPeriod.Add(itemkoef);

                        //Если список с коэффициентами заполнился, то заполняем следующий список и очищаем старый
                        if (listAllSubgroupListInPeriod.Count >= WatchNumber)
                        {
                            // Items are cut, in order, into subgroups of WatchNumber. Example: 7
                            // peaks with WatchNumber 3 give subgroups of peaks 1–3 and 4–6, and
                            // the 7th is dropped by the Clear after the loop. With WatchNumber 1
                            // or less each coefficient forms its own subgroup, so a subgroup never
                            // has fewer than one item.
                            listSubGroupInPeriod.Add(new CoefficientsSubgroup
                            {
                                ListSubgroup =
                                    new List<GraduirKoefComponent>(listAllSubgroupListInPeriod)
                            });
                            listAllSubgroupListInPeriod.Clear();
                        }
                    }
                    // Drops the incomplete tail so it is not carried into the next coefficient
                    // index.
                    listAllSubgroupListInPeriod.Clear();
                    
                    //if state NotLimit then convert collections to needed information view
                    if (NotLimit)
                    {
                        // In NotLimit mode the period length equals the number of subgroups, so
                        // period 0 covers all of them and any higher indexPeriod yields no rows.
                        SubGroupValue = listSubGroupInPeriod.Count;
                    }

                    //X
                    if (TypeCartId == 4)
                    {
                        //Названия столбцов графиков
                        XHeader = "X";

                        RHeader = "R";

                        double componentSum = 0, componentSumRanges = 0;
                        var componentRanges = new List<double>();
                        //Если число строк в периоде меньше параметра в "шестеренке", то число заполненных строк =
                        //полное число строк в периоде
                        int numberFillSubGroups;
                        int i = 0;
                        // The period covers subgroups from indexPeriod*SubGroupValue up to, but
                        // not including, (indexPeriod+1)*SubGroupValue. Example: SubGroupValue 5
                        // and indexPeriod 2 give subgroups 10–14. With only 12 subgroups the rows
                        // stop at 11 and EndsOrActive is false, marking the period as not yet
                        // full. The other three chart types use the same window.
                        if (listSubGroupInPeriod.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                        {
                            numberFillSubGroups = indexPeriod * SubGroupValue + SubGroupValue;
                            EndsOrActive = true;
                        }
                        else
                        {
                            EndsOrActive = false;
                            numberFillSubGroups = listSubGroupInPeriod.Count;
                        }
                        // The X chart reads only the first item of each subgroup. R is a moving
                        // range against the previous subgroup's first value, even when that
                        // subgroup lies in the previous period. Only subgroup 0 gets a range of 0.
                        for (int t = indexPeriod * SubGroupValue; t < numberFillSubGroups; t++)
                        {
                            //Сумма значений даного коэффициента
                            componentSum += listSubGroupInPeriod[t].ListSubgroup.First().Koefficient;

                            //Вычисляем размах
                            var currentRange = t == 0
                                ? 0
                                : Math.Abs(listSubGroupInPeriod[t - 1].ListSubgroup.First().Koefficient -
                                           listSubGroupInPeriod[t].ListSubgroup.First().Koefficient);

                            //Сумма размахов (нарастающим итогом)
                            componentSumRanges += currentRange;
                            componentRanges.Add(currentRange);
                        }

                        //Наполняем значениями строки X, R и информациями по строке (сумма и среднее)
                        var numberOfRowInPeriod = 1;
                        // Averages are divided by SubGroupValue, not by the number of rows filled.
                        // Example: period 0 with SubGroupValue 3 and first values 2, 5, 4 gives R
                        // 0, 3, 1, AvgX 11/3 and AvgR 4/3. In an unfinished period the averages
                        // fall below the mean of the rows shown. i indexes componentRanges from 0,
                        // while j runs over absolute subgroup indices.
                        for (int j = indexPeriod * SubGroupValue; j < numberFillSubGroups; j++)
                        {
                            //Данные сабгруппы с информацией по X, R, id
                            subGroupValue.Add(new SubGroup
                            {
                                IdRow = numberOfRowInPeriod,
                                XValue = listSubGroupInPeriod[j].ListSubgroup.First().Koefficient,
                                RValue = componentRanges[i],
                                AvgX = componentSum / SubGroupValue,
                                AvgR = AvgR = componentSumRanges / SubGroupValue,
                                CriterionX = new ObservableCollection<Criterion>(),
                                CriterionR = new ObservableCollection<Criterion>()
                            });
                            i++;
                            numberOfRowInPeriod++;
                        }
                    }

                    //XS
                    else if (TypeCartId == 5)
                    {
                        //Названия столбцов графиков
                        XHeader = "M";
                        RHeader = "R";

                        // Median chart: the X series is each subgroup's median and R is that
                        // subgroup's own range (largest minus smallest), not a moving range.
                        double componentSumOfList = 0;
                        double sumR = 0;
                        int numberFillSubGroups;
                        var currentMed = new List<double>();
                        var listStatisticRange = new List<double>();

                        if (listSubGroupInPeriod.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                        {
                            numberFillSubGroups = indexPeriod * SubGroupValue + SubGroupValue;
                            EndsOrActive = true;
                        }
                        else
                        {
                            numberFillSubGroups = listSubGroupInPeriod.Count;
                            EndsOrActive = false;
                        }
                    
                        var numberOfRowInPeriod = 1;
                        var numberSubgroup = 0;
                        // Sorting works on a copy, so the subgroup's own order is untouched. Each
                        // subgroup holds at least one item, so First and Last always exist.
                        for (int t = indexPeriod * SubGroupValue; t < numberFillSubGroups; t++)
                        {

                            //копирование списка в List<double> для дальнейших вычислений
                            var listKoeffOfSubgroup =
                                listSubGroupInPeriod[t].ListSubgroup.Select(t1 => t1.Koefficient).ToList();
                            
                            //!!!!!!!!!сортируем список коэффициентов одной подгруппы перед вычислением медианы!!!!
                            //ссылка на описание метода сортировки списка .Sort()
                            //<http://www.cyberguru.ru/microsoft-net/dotnet-framework-standard-library/method-list-t-sort.html>
                            listKoeffOfSubgroup.Sort();

                            //статистика распределения А3
                            listStatisticRange.Add(listKoeffOfSubgroup.Last() - listKoeffOfSubgroup.First());

                            //поиск медианы
                            if ((listKoeffOfSubgroup.Count)%2 == 0)
                            {
                                // Even count: the two middle elements are averaged, e.g. sorted 1,
                                // 2, 3, 4 uses indices 1 and 2, giving median 2.5 and range 3. Odd
                                // count: the single middle element is taken, e.g. 1, 3, 5 gives 3.
                                currentMed.Add((listKoeffOfSubgroup[listKoeffOfSubgroup.Count/2 - 1] +
                                                listKoeffOfSubgroup[listKoeffOfSubgroup.Count/2])/2);
                            }
                            else
                            {
                                currentMed.Add(listKoeffOfSubgroup[listKoeffOfSubgroup.Count/2]);
                            }
                        }
                        //суммируем текущую медиану и статистику А3
                        componentSumOfList = currentMed.Aggregate(componentSumOfList, (current, t) => current + t);
                        // As in the X branch, the sums of medians and ranges are divided by
                        // SubGroupValue below, so they are per full period length.
                        sumR =
                            listStatisticRange.Aggregate(sumR,
                                (current, t) => current + t);

                        // numberSubgroup indexes the per-period lists from 0, while j runs over
                        // absolute subgroup indices.
                        for (int j = indexPeriod*SubGroupValue; j < numberFillSubGroups; j++)
                        {
                            //Данные сабгруппы с информацией по X, R, id
                            subGroupValue.Add(new SubGroup
                            {
                                IdRow = numberOfRowInPeriod,
                                XValue = currentMed[numberSubgroup],
                                RValue = listStatisticRange[numberSubgroup],
                                AvgX = componentSumOfList/SubGroupValue,
                                AvgR = sumR/SubGroupValue,
                                CriterionX = new ObservableCollection<Criterion>(),
                                CriterionR = new ObservableCollection<Criterion>()
                            });
                            //медиана од одной подгруппы
                            numberSubgroup++;
                            //id row
                            numberOfRowInPeriod++;
                        }
                    }

                    //XSx
                    else if (TypeCartId == 6)
                    {
                        //Названия столбцов графиков
                        XHeader = Resources.XHeader_Xaverage;
                        RHeader = "R";

                        // Mean-and-range chart: X is the subgroup's arithmetic mean and R its
                        // range. Example: 1, 2, 6 gives mean 3 and range 5.
                        double sumX = 0;
                        double sumR = 0;

                        int numberFillSubGroups;
                        var listAverageSubgroup = new List<double>();
                        var listStatisticRange = new List<double>();

                        if (listSubGroupInPeriod.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                        {
                            numberFillSubGroups = indexPeriod * SubGroupValue + SubGroupValue;
                            EndsOrActive = true;
                        }
                        else
                        {
                            numberFillSubGroups = listSubGroupInPeriod.Count;
                            EndsOrActive = false;
                        }

                        for (int t = indexPeriod * SubGroupValue; t < numberFillSubGroups; t++)
                        {
                            var currentAvgSubgroup =0.0;
                            //вычисление среднего текущей подгруппы 
                            //Х = сумма элементов текущей подгруппы поделить на число элементов в подгруппе
                            currentAvgSubgroup = listSubGroupInPeriod[t].ListSubgroup.Aggregate(currentAvgSubgroup,
                                    (current, t1) => current + t1.Koefficient);
                            // Divides by the subgroup's own item count, which equals WatchNumber
                            // whenever WatchNumber is 1 or more.
                            listAverageSubgroup.Add(currentAvgSubgroup/listSubGroupInPeriod[t].ListSubgroup.Count);

                            //копирование списка в List<double> для дальнейших вычислений
                            var listKoeffOfSubgroup =
                                listSubGroupInPeriod[t].ListSubgroup.Select(t1 => t1.Koefficient).ToList();

                            //!!!!!!!!!сортируем список коэффициентов одной подгруппы перед вычислением статистики R!!!!
                            //ссылка на описание метода сортировки списка .Sort()
                            //<http://www.cyberguru.ru/microsoft-net/dotnet-framework-standard-library/method-list-t-sort.html>
                            listKoeffOfSubgroup.Sort();

                            //статистика распределения R
                            listStatisticRange.Add(listKoeffOfSubgroup.Last() - listKoeffOfSubgroup.First());
                        }

                        //суммируем текущее среднее Xср и текщий диапазон R
                        sumX =
                            listAverageSubgroup.Aggregate(sumX,
                                (current, t) => current + t);

                        // Both sums cover only the subgroups of this period, starting from 0.
                        sumR = listStatisticRange.Aggregate(sumR,
                            (current, t) => current + t);

                        //вывод в график
                        var numberOfRowInPeriod = 1;
                        var numberSubgroup = 0;
                        for (int j = indexPeriod * SubGroupValue; j < numberFillSubGroups; j++)
                        {
                            //Данные сабгруппы с информацией по X, R, id
                            subGroupValue.Add(new SubGroup
                            {
                                IdRow = numberOfRowInPeriod,
                                XValue = listAverageSubgroup[numberSubgroup],
                                RValue = listStatisticRange[numberSubgroup],
                                AvgX = sumX / SubGroupValue,
                                AvgR = sumR/SubGroupValue,
                                CriterionX = new ObservableCollection<Criterion>(),
                                CriterionR = new ObservableCollection<Criterion>()
                            });
                            //Xсредний от одной подгруппы
                            numberSubgroup++;
                            //id row
                            numberOfRowInPeriod++;
                        }
                    }

                    //XSs
                    else if (TypeCartId == 7)
                    {
                        // Mean-and-deviation chart: X is the subgroup mean and the second series,
                        // headed S, is the sample standard deviation with an n−1 divisor.
                        XHeader = Resources.XHeader_Xaverage;
                        RHeader = "S";
                        double sumX = 0;
                        double sumR = 0;

                        int numberFillSubGroups;
                        var listAverageSubgroup = new List<double>();
                        var listStatisticRange = new List<double>();

                        if (listSubGroupInPeriod.Count >= indexPeriod * SubGroupValue + SubGroupValue)
                        {
                            numberFillSubGroups = indexPeriod * SubGroupValue + SubGroupValue;
                            EndsOrActive = true;
                        }
                        else
                        {
                            numberFillSubGroups = listSubGroupInPeriod.Count;
                            EndsOrActive = false;
                        }
                        for (int t = indexPeriod * SubGroupValue; t < numberFillSubGroups; t++)
                        {
                            var currentAvgSubgroup = 0.0;
                            //вычисление среднего текущей подгруппы 
                            //Х = сумма элементов текущей подгруппы поделить на число элементов в подгруппе
                            currentAvgSubgroup = listSubGroupInPeriod[t].ListSubgroup.Aggregate(currentAvgSubgroup,
                                (current, t1) => current + t1.Koefficient);
                            listAverageSubgroup.Add(currentAvgSubgroup / listSubGroupInPeriod[t].ListSubgroup.Count);

                            //вычисление статистики распределения S
                            var listKoeffOfSubgroup = new List<double>();

                            var currentSum = 0.0;
                            for (int i = 0; i < listSubGroupInPeriod[t].ListSubgroup.Count; i++)
                            {
                                // The last entry of listAverageSubgroup is the mean just added for
                                // this same subgroup, so deviations are taken from it.
                                var x = Math.Pow(listSubGroupInPeriod[t].ListSubgroup[i].Koefficient - listAverageSubgroup[listAverageSubgroup.Count - 1], 2);
                                listKoeffOfSubgroup.Add(x);
                            }

                            currentSum = listKoeffOfSubgroup.Aggregate(currentSum, (current, t1) => current + t1);
                            
                            // Example: 2, 4, 6 has mean 4 and squared deviations 4, 0, 4. Their
                            // sum 8 divided by 2 is 4, so S = 2. With one coefficient per subgroup
                            // the divisor is 0, and the double division 0/0 gives NaN.
                            listStatisticRange.Add(Math.Sqrt(currentSum / (listSubGroupInPeriod[t].ListSubgroup.Count - 1)));
                        }

                        //суммируем текущее среднее Xср и текщий диапазон R
                        sumX =
                            listAverageSubgroup.Aggregate(sumX,
                                (current, t) => current + t);

                        // Here sumR sums S values, not ranges.
                        sumR = listStatisticRange.Aggregate(sumR,
                            (current, t) => current + t);

                        //вывод в график
                        var numberOfRowInPeriod = 1;
                        var numberSubgroup = 0;
                        // numberSubgroup indexes the per-period lists from 0, while j walks the
                        // absolute window. The row ids restart at 1 for each period.
                        for (int j = indexPeriod * SubGroupValue; j < numberFillSubGroups; j++)
                        {
                            //Данные сабгруппы с информацией по X, R, id
                            subGroupValue.Add(new SubGroup
                            {
                                IdRow = numberOfRowInPeriod,
                                XValue = listAverageSubgroup[numberSubgroup],
                                RValue = listStatisticRange[numberSubgroup],
                                AvgX = sumX / SubGroupValue,
                                AvgR = sumR / SubGroupValue,
                                CriterionX = new ObservableCollection<Criterion>(),
                                CriterionR = new ObservableCollection<Criterion>()
                            });
                            //Xсредний от одной подгруппы
                            numberSubgroup++;
                            //id row
                            numberOfRowInPeriod++;
                        }
                    }
                }
            }
            // The collection instance itself is published. SubGroups is empty when no component is
            // checked, no checked component has exactly polynomial coefficients, or TypeCartId is
            // outside 4–7.
            SubGroups = subGroupValue;
        }
    }
}
