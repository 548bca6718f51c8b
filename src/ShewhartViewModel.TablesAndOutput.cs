/*
 * Builds the tables and text that the control-card view model shows: legend titles, per-subgroup
 * notes on limit crossings, the data-grid column set, the passport table of card settings and
 * limits, and the conclusion table. Every method reads shared view-model state (the card type id,
 * the CartX and CartR flags, the limit and warning line point collections, PeriodCollection) and
 * writes its results into bound collections and properties. The limit collections need their
 * points before NoteCheckOutLimit, AddPassportValue or CreateOutput run, because each reads the
 * first point of those lines. SetLegendTitle should run before CreateOutput, which copies
 * LegendTitle and LegendTitleR into its keys and values. CreateAutoTable removes existing grid
 * columns and then has CreateDataGridColumns build the new set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using OxyPlot;
using ShewhartControlCards.HelperClasses;
using ShewhartControlCards.Properties;

namespace ShewhartControlCards
{
    /// <summary>
    /// View-Model of ShewhartControlCards.dll
    /// </summary>
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        #region Private Methods

        /// <summary>
        /// Picks the legend titles from the card type. For the first four types the X title is a
        /// shared prefix joined to the name of the type's standard. For the remaining paired types
        /// it sets only the title of each chart (X or R) that is enabled, so a disabled chart keeps
        /// whatever title it had before.
        /// </summary>
        private void SetLegendTitle()
        {
            // TypeCartId is compared against CardType values cast to int; an id matching no case
            // leaves both titles untouched.
            switch (TypeCartId)
            {
                case (int)CardType.Shewhart:
                    LegendTitle = Resources.SetLegendTitle_Cart + Resources.MethodListDisplay_GOST_30536_2013;
                    break;
                case (int)CardType.IndividualRayleighLorenz:
                    LegendTitle = Resources.SetLegendTitle_Cart + Resources.MethodListDisplay_GOST_31371_1_2008;
                    // This type also switches the X chart on, so every later step that checks
                    // CartX (notes, passport limits, output text) treats it as having an X chart.
                    CartX = true;
                    break;
                case (int)CardType.Clean3Sigma:
                    LegendTitle = Resources.SetLegendTitle_Cart + Resources.MethodListDisplay_GOST_31371_7_2008;
                    break;
                case (int)CardType.Q:
                    LegendTitle = Resources.SetLegendTitle_Cart + Resources.MethodListDisplay_GOST_R_51698_2000;
                    break;
                // For this case and the three below, the X and R titles are set independently, so
                // both change when both charts are enabled and neither changes when both are off.
                case (int)CardType.MedianRange:
                    if (CartX) LegendTitle = Resources.LegendTitle_IndividualValueCart;
                    if (CartR) LegendTitleR = Resources.LegendTitle_SlideMagnitudeCart;
                    break;
                case (int)CardType.MedianR:
                    if (CartX) LegendTitle = Resources.LegendTitle_MedianCart;
                    if (CartR) LegendTitleR = Resources.LegendTitle_MagnitudeCart;
                    break;
                case (int)CardType.Measurement:
                    if (CartX) LegendTitle = Resources.LegendTitle_AverageCart;
                    if (CartR) LegendTitleR = Resources.LegendTitle_MagnitudeCart;
                    break;
                case (int)CardType.XAverageXStdDev:
                    if (CartX) LegendTitle = Resources.LegendTitle_AverageCart;
                    if (CartR) LegendTitleR = Resources.LegendTitle_DeviationCart;
                    break;
            }
        }

        /// <summary>
        /// Примечание для точек вышедших за критерии для X и R
        /// </summary>
        /// <param name="subGroupList"></param>
        /// <param name="indexPeriod"></param>
        /// <param name="indexComponent"></param>
        private void NoteCheckOutLimit(ObservableCollection<SubGroup> subGroupList, int indexPeriod, int indexComponent)
        {
            // Each subgroup i gets a fresh note, which is stored on the subgroup at the same index
            // i of the chosen period and component, so subGroupList is expected to match that
            // SubgroupCollection in order and count.
            for (var i = 0; i < subGroupList.Count; i++)
            {
                // An empty note means no line was crossed; the X part and then the R part are
                // appended to it, so one note can carry both.
                var note = "";
                //для X
                if (UclPoints.Count > 0 && CartX)
                {
                    // For Shewhart and Q cards the value tested against the X limits is RValue; for
                    // every other type it is XValue.
                    if (TypeCartId == (int)CardType.Shewhart || TypeCartId == (int)CardType.Q)
                    {
                        if (subGroupList[i].RValue > UWarningLine.First().Y && subGroupList[i].RValue <= UclPoints.First().Y)
                        {
                            // For these two card types the X chart compares RValue rather than
                            // XValue, as the branch above states.
                            note += "X" + Resources.Note_Higher + Resources.Note_LimitWarning;
                        }
                        else if (subGroupList[i].RValue < LWarningLine.First().Y && subGroupList[i].RValue >= LclPoints.First().Y)
                        {
                            note += "X" + Resources.Note_Lower + Resources.Note_LimitWarning;
                        }
                        // A separate if rather than else-if: a value above the action limit
                        // already fails the warning test's <= check, so it receives only the
                        // action note. Example: with limit 12, a value of 13 yields only the
                        // higher-action note.
                        if (subGroupList[i].RValue > UclPoints.First().Y)
                        {
                            note += "X" + Resources.Note_Higher + Resources.Note_LimitAction;
                        }
                        else if (subGroupList[i].RValue < LclPoints.First().Y)
                        {
                            note += "X" + Resources.Note_Lower + Resources.Note_LimitAction;
                        }
                    }
                    else
                    {
                        // The same two-stage test, warning zone first and action limit second,
                        // applied to XValue for every other card type.
                        if (subGroupList[i].XValue > UWarningLine.First().Y && subGroupList[i].XValue <= UclPoints.First().Y)
                        {
                            note += "X" + Resources.Note_Higher + Resources.Note_LimitWarning;
                        }
                        else if (subGroupList[i].XValue < LWarningLine.First().Y && subGroupList[i].XValue >= LclPoints.First().Y)
                        {
                            note += "X" + Resources.Note_Lower + Resources.Note_LimitWarning;
                        }
                        if (subGroupList[i].XValue > UclPoints.First().Y)
                        {
                            note += "X" + Resources.Note_Higher + Resources.Note_LimitAction;
                        }
                        else if (subGroupList[i].XValue < LclPoints.First().Y)
                        {
                            note += "X" + Resources.Note_Lower + Resources.Note_LimitAction;
                        }
                    }
                }
                //для R
                if (UclPointsR.Count > 0 && CartR)
                {
                    // The R chart uses its own R warning and action lines and always tests RValue;
                    // its text is appended after any X text with the same warning-then-action
                    // logic.
                    if (subGroupList[i].RValue > UWarningLineR.First().Y && subGroupList[i].RValue <= UclPointsR.First().Y)
                    {
                        note += "R" + Resources.Note_Higher + Resources.Note_LimitWarning;
                    }
                    else if (subGroupList[i].RValue < LWarningLineR.First().Y && subGroupList[i].RValue >= LclPointsR.First().Y)
                    {
                        note += "R" + Resources.Note_Lower + Resources.Note_LimitWarning;
                    }
                    if (subGroupList[i].RValue > UclPointsR.First().Y)
                    {
                        note += "R" + Resources.Note_Higher + Resources.Note_LimitAction;
                    }
                    else if (subGroupList[i].RValue < LclPointsR.First().Y)
                    {
                        note += "R" + Resources.Note_Lower + Resources.Note_LimitAction;
                    }
                }
                // Overwrites the stored note every time, so a subgroup that no longer crosses any
                // line has its old note cleared to empty.
                PeriodCollection[indexPeriod].CardComponents[indexComponent].SubgroupCollection[i].NoteLimitOut = note;
            }
        }

        /// <summary>
        /// Скомпанировать строки таблицы с авторасчетом
        /// </summary>
        private void CreateAutoTable(int indexPeriod, int indexComponent)
        {
            // The grid rows now come from the selected component's subgroup collection, the same
            // collection that NoteCheckOutLimit writes its notes into.
            SubGroups = PeriodCollection[indexPeriod].CardComponents[indexComponent].SubgroupCollection;
            // Columns are collected first and removed in a second loop, because removing items
            // from a standard .NET collection while a foreach runs over it throws an
            // InvalidOperationException.
            var removeHeaders = new List<DataGridColumn>();
            foreach (var column in DataGridColumns)
            {
                // Columns whose header is null are never collected here; CreateDataGridColumns
                // removes those at its end.
                if (column.Header != null && (
                    !column.Header.ToString().Equals("№") ||
                    !column.Header.ToString().Equals(XHeader) ||
                    !column.Header.ToString().Equals(RHeader) ||
                    !column.Header.ToString().Equals(Resources.DgColumnHeader_CriterionX) ||
                    !column.Header.ToString().Equals(Resources.DgColumnHeader_CriterionR) ||
                    !column.Header.ToString().Equals(Resources.DgColumnHeader_Note) ||
                    !column.Header.ToString().Equals(Rm) ||
                    !column.Header.ToString().Equals(Xavg) ||
                    !column.Header.ToString().Equals("R")
                    ))
                    removeHeaders.Add(column);
            }
            foreach (var column in removeHeaders)
            {
                DataGridColumns.Remove(column);
            }
            // The new column set is built only after the old columns are gone, so the grid gets
            // fresh bindings that match the current card type and observation count.
            CreateDataGridColumns();
        }

        /// <summary>
        /// Adds columns in a fixed order: the X and R value columns, two extra columns for Shewhart
        /// and Q cards, then a block of five columns for each observation. Numeric value columns
        /// format through DoubleRoundConverter with RoundProp as its parameter, so they follow the
        /// rounding setting at creation time.
        /// </summary>
        private void CreateDataGridColumns()
        {
            //Добавляем столбцы для X и R
            if (TypeCartId != (int)CardType.Clean3Sigma)
            {
                // Clean3Sigma cards get no X and R columns; for every other type these two ask for
                // display indices 1 and 2.
                var gridColumn = new DataGridTextColumn
                {
                    Header = XHeader,
                    Binding = new Binding("XValue")
                    {
                        Converter = new DoubleRoundConverter(),
                        ConverterParameter = RoundProp
                    },
                    DisplayIndex = 1
                };
                DataGridColumns.Add(gridColumn);
                gridColumn = new DataGridTextColumn
                {
                    Header = RHeader,
                    Binding = new Binding("RValue")
                    {
                        Converter = new DoubleRoundConverter(),
                        ConverterParameter = RoundProp
                    },
                    DisplayIndex = 2
                };
                DataGridColumns.Add(gridColumn);
            }
            // Shewhart and Q cards get two more columns: the one headed Wi^2 shows AvgX and the
            // one headed Wi % shows AvgR. Neither has a rounding converter or a display index.
            if (TypeCartId == (int)CardType.Shewhart || TypeCartId == (int)CardType.Q)
            {
                var gridColumnR = new DataGridTextColumn
                {
                    Header = "Wi^2",
                    Binding = new Binding("AvgX")
                };
                var gridColumnX = new DataGridTextColumn
                {
                    Header = "Wi %",
                    Binding = new Binding("AvgR")
                };
                DataGridColumns.Add(gridColumnR);
                DataGridColumns.Add(gridColumnX);
            }
            // Runs WatchNumber times, so zero or a negative count adds no observation columns.
            // Example: WatchNumber 3 adds 15 columns, with headers X1 to X3 and their date, id,
            // number and user columns.
            for (var i = 0; i < WatchNumber; i++)
            {
                // For both graduation import kinds every X column binds to the subgroup's XValue.
                // Otherwise column i binds through an indexed path to the concentration of
                // observation i. A WatchGroupCollection that is too short leaves the cell empty,
                // because a failed WPF binding does not throw.
                var gridColumn = new DataGridTextColumn
                {
                    Header = "X" + (i + 1),
                    Binding = new Binding((ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet) ? "XValue" : "WatchGroupCollection[" + i + "].PeakData.Calculation.Concentration.Value")
                    {
                        Converter = new DoubleRoundConverter(),
                        ConverterParameter = RoundProp
                    },
                    DisplayIndex = 3 + i
                };
                // The analysis date is formatted by DateCultureConverter in the current thread's
                // UI culture and is shown only while DateProp is set. The value column of
                // observation i asks for display index 3+i, and its date column asks for 4+i.
                var gridColumnDate = new DataGridTextColumn
                {
                    Header = Resources.DgColumnHeader_Date + (i + 1),
                    Binding = new Binding("WatchGroupCollection[" + i + "].ChromatogramData.AnalyseDate")
                    {
                        Converter = new DateCultureConverter(),
                        ConverterCulture = Thread.CurrentThread.CurrentUICulture
                    },
                    Visibility = DateProp ? Visibility.Visible : Visibility.Hidden,
                    DisplayIndex = 3 + i + 1
                };
                // The id, number and user columns depend on their flags alone and set no display
                // index.
                var gridColumnID = new DataGridTextColumn
                {
                    Header = Resources.DgColumnHeader_Id + (i + 1),
                    Binding = new Binding("WatchGroupCollection[" + i + "].PeakData.Identification"),
                    Visibility = IdProp ? Visibility.Visible : Visibility.Hidden
                };
                var gridColumnNum = new DataGridTextColumn
                {
                    Header = Resources.DgColumnHeader_NumberChromatogram + (i + 1),
                    Binding = new Binding("WatchGroupCollection[" + i + "].ChromatogramData.Number"),
                    Visibility = NumberProp ? Visibility.Visible : Visibility.Hidden
                };
                var gridColumnUser = new DataGridTextColumn
                {
                    Header = Resources.DgColumnHeader_User + (i + 1),
                    Binding = new Binding("WatchGroupCollection[" + i + "].ChromatogramData.User"),
                    Visibility = UserProp ? Visibility.Visible : Visibility.Hidden
                };
                // The five columns of one observation are added together in this order before the
                // next observation's block.
                DataGridColumns.Add(gridColumn);
                DataGridColumns.Add(gridColumnDate);
                DataGridColumns.Add(gridColumnID);
                DataGridColumns.Add(gridColumnNum);
                DataGridColumns.Add(gridColumnUser);
            }
            // ToList takes a snapshot, so removing columns from DataGridColumns inside the loop
            // does not disturb the query being enumerated. Every column without a header is
            // dropped, including any left from an earlier build.
            var n = DataGridColumns.Where(c => c.Header == null).ToList();
            if (n.Count() != 0)
            {
                foreach (var c in n)
                {
                    DataGridColumns.Remove(c);
                }
            }
        }

        /// <summary>
        /// Добавить значение в паспорт
        /// </summary>
        private void AddPassportValue(int indexPeriod)
        {
            // Fills the passport with key/value rows in a fixed order: lab, component, import
            // source, card type, certified-value flag, observation and subgroup counts, input
            // mode, project path, status, unit, and then the limits of each enabled chart. Any
            // exception is logged and ends the method, for example an empty limit list read by
            // index. Rows added before the exception stay in the list.
            try
            {
                // Fixed-point format string. Example: RoundProp 3 gives "F3", so 12.34567 is
                // written as 12.346.
                string format = $"F{RoundProp}";
                PassCart.Clear();
                // Uses the IndexComponent property, not a parameter; a negative selection is reset
                // to 0 so the first component is read.
                if (IndexComponent < 0) IndexComponent = 0;

                //Лаборатория
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_Lab, PassportValue = LabProp });

                // The component name appears in two rows; the import row appends it to the
                // GetValueImport text.
                string component = PeriodCollection[indexPeriod].CardComponents[IndexComponent].ComponentName;
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_Component, PassportValue = component });
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_ValueImport, PassportValue = GetValueImport + component });
                //1.Тип карты
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_CartType, PassportValue = TypeCart[TypeCartId] });
                //2.Аттестованное ли значение
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_StandartValue, PassportValue = StandartVal ? Resources.PassportValue_StandartValue_Yes : Resources.PassportValue_StandartValue_Not });
                //3.Кол-во наблюдений
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_WatchNumber, PassportValue = WatchNumber.ToString(CultureInfo.InvariantCulture) });
                //4.Кол-во подгрупп
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_SubgroupValue, PassportValue = SubGroupValue.ToString(CultureInfo.InvariantCulture) });
                //5.Ввод данных
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_InputMode, PassportValue = ProjectPath.Equals("") ? Resources.PassportValue_Input_Manually : Resources.PassportValue_Input_ImportRennodex });
                //6.Путь к проекту
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_ProjectPath, PassportValue = ProjectPath });
                //7.Статус Карты
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_StatusCart, PassportValue = EndsOrActive ? Resources.PassportValue_Status_End : Resources.PassportValue_Status_Active });
                //8.Единица измерения
                _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_MeasuremantUnit, PassportValue = MeasurementUnit == null || MeasurementUnit != null && MeasurementUnit.Equals("") ? "Молярные %" : MeasurementUnit });
                // Each enabled chart lists its lines top to bottom: upper action limit, upper
                // warning line, central line, lower warning line, lower action limit. Keys carry
                // an X or R suffix, and each value is the Y of the line's first point in invariant
                // culture, so the decimal separator is always a point. With both charts the five X
                // rows come before the five R rows; with neither there are no limit rows.
                if (CartX && CartR)
                {
                    //Верхний контрольный предел для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitActionUcl + "X", PassportValue = UclPoints[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Верхние пред.предупр. для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitWarningUcl + "X", PassportValue = UWarningLine[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Центральная линия для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_CentralLine + "X", PassportValue = CentralPoints[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Нижние пред.предупр для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitWarningLcl + "X", PassportValue = LWarningLine[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Нижний контрольный предел для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitActionLcl + "X", PassportValue = LclPoints[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Верхний контрольный предел для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitActionUcl + "R", PassportValue = UclPointsR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Верхние пред.предупр. для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitWarningUcl + "R", PassportValue = UWarningLineR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Центральная линия для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_CentralLine + "R", PassportValue = CentralPointsR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Нижние пред.предупр для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitWarningLcl + "R", PassportValue = LWarningLineR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Нижний контрольный предел для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitActionLcl + "R", PassportValue = LclPointsR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                }
                else if (CartX)
                {
                    //Верхний контрольный предел для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitActionUcl + "X", PassportValue = UclPoints[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Верхние пред.предупр. для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitWarningUcl + "X", PassportValue = UWarningLine[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Центральная линия для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_CentralLine + "X", PassportValue = CentralPoints[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Нижние пред.предупр для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitWarningLcl + "X", PassportValue = LWarningLine[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Нижний контрольный предел для X
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitActionLcl + "X", PassportValue = LclPoints[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                }
                else if (CartR)
                {
                    //Верхний контрольный предел для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitActionUcl + "R", PassportValue = UclPointsR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Верхние пред.предупр. для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitWarningUcl + "R", PassportValue = UWarningLineR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Центральная линия для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_CentralLine + "R", PassportValue = CentralPointsR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Нижние пред.предупр для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitWarningLcl + "R", PassportValue = LWarningLineR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                    //Нижний контрольный предел для R
                    _passCart.Add(new PassportCart { PassportKey = Resources.PassportKey_LimitActionLcl + "R", PassportValue = LclPointsR[0].Y.ToString(format, CultureInfo.InvariantCulture) });
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller carries on with a passport
                // that may be partial.
                Logger.Write(e);
            }
        }

        /// <summary>
        /// Создание выходных данных
        /// </summary>
        private void CreateOutput(int indexPeriod, int indexComponent)
        {
            // Builds the conclusion table as six key/value slots: 0 research method, 1
            // out-of-limit points, 2 and 3 criteria texts, 4 tolerance remark, 5 conclusion. It
            // also sets OutputText, OutputColor and InsufficientData.
            try
            {
                // Rows are added only by the final loop, so an exception anywhere before it leaves
                // the table empty.
                _outputCart.Clear();
                // These are the criteria triggered on the X chart and the R chart for this period
                // and component; their counts decide the colour and the conclusion below.
                var listX = FoundCriterionX(indexPeriod, indexComponent);
                var listR = FoundCriterionR(indexPeriod, indexComponent);
                // Both texts start from the same resource prefix and are used only when their list
                // is non-empty.
                string textX = Resources.FindedCriterion;
                string textR = Resources.FindedCriterion;
                if (listX.Count > 0)
                {
                    // Joins the criterion names with commas and no trailing comma, removes the
                    // standard's prefix from each name and closes with "]". Example: names ending
                    // in "- A" and "- B" give the prefix followed by "A,B]".
                    for (int i = 0; i < listX.Count; i++)
                    {
                        if (i == listX.Count - 1)
                        {
                            textX += listX[i].NameCriterion.Replace("ГОСТ Р ИСО 7870-2-2015 - ", "");
                            continue;
                        }
                        textX += listX[i].NameCriterion.Replace("ГОСТ Р ИСО 7870-2-2015 - ", "") + ",";
                    }
                    textX += "]";
                }
                if (listR.Count > 0)
                {
                    // The same joining for the R criteria list.
                    for (int i = 0; i < listR.Count; i++)
                    {
                        if (i == listR.Count - 1)
                        {
                            textR += listR[i].NameCriterion.Replace("ГОСТ Р ИСО 7870-2-2015 - ", "");
                            continue;
                        }
                        textR += listR[i].NameCriterion.Replace("ГОСТ Р ИСО 7870-2-2015 - ", "") + ",";
                    }
                    textR += "]";
                }
                // The summary sentence is built from three resource fragments placed around the
                // component name and the period name.
                OutputText = Resources.CreateOutput_OutputText1 + PeriodCollection[indexPeriod].CardComponents[indexComponent].ComponentName + Resources.CreateOutput_OutputText2 + PeriodCollection[indexPeriod].PeriodName + Resources.CreateOutput_OutputText3;

                //Определяем наличие точек выходящих за пределы
                var foundBeyondPoints = DetectedBeyondPoints(indexPeriod, indexComponent);
                // Turns zero-based point indices into a one-based list with a trailing comma; the
                // null seed concatenates as empty. Example: indices 2 and 5 give "3,6,". An empty
                // list yields null, but the text is used only when the count is above zero.
                var strPoints = foundBeyondPoints.Aggregate((string)null, (current, t) => current + (t + 1) + ",");
                //Заполняем ключи
                _outputKey[0] = Resources.CreateOutput_ResearchMethod;
                // The keys of slots 0 and 1 are fixed; the key of slot 2 is set in the branches
                // below, and the key of slot 5 is set near the end.
                _outputKey[1] = Resources.CreateOutput_BeyondLimitPoints;
                // Slots 3 and 4 are filled only in some of the cases below, so they start empty.
                _outputKey[3] = _outputValue[3] = _outputKey[4] = _outputValue[4] = "";
                //Заполняем Значения
                _outputValue[1] = foundBeyondPoints.Count > 0 ? Resources.CreateOutput_Founded + foundBeyondPoints.Count + Resources.CreateOutput_PointsInSubgroup + strPoints + Resources.CreateOutput_BeyondLimitAction : Resources.CreateOutput_NotFound;

                // Slot 2 holds the X criteria text here, whichever branch follows.
                _outputValue[2] = listX.Count > 0 ? textX : Resources.CreateOutput_NotFound;
                // Card type ids up to 3 use the single legend title both as the method name and in
                // the criteria key; slot 3 stays empty for them.
                if (TypeCartId <= 3)
                {
                    _outputKey[2] = LegendTitle + Resources.CreateOutput_Criterions;
                    _outputValue[0] = LegendTitle;
                }
                else if (CartX && CartR)
                {
                    // With both charts enabled, slot 3 holds the R criteria, and the method names
                    // both titles joined by " и ".
                    _outputKey[2] = LegendTitle + Resources.CreateOutput_Criterions;
                    _outputKey[3] = LegendTitleR + Resources.CreateOutput_Criterions;
                    _outputValue[0] = Resources.Gost_Iso + " " + LegendTitle + " и " + LegendTitleR;
                    // Recomputes slot 1 with the same expression used above, so its value does not
                    // change.
                    _outputValue[1] = foundBeyondPoints.Count > 0 ? Resources.CreateOutput_Founded + foundBeyondPoints.Count + Resources.CreateOutput_PointsInSubgroup + strPoints + Resources.CreateOutput_BeyondLimitAction : Resources.CreateOutput_NotFound;
                    _outputValue[3] = listR.Count > 0 ? textR : Resources.CreateOutput_NotFound;
                }
                else
                {
                    // With one chart enabled, the method name and the criteria key use that
                    // chart's title. If neither flag is set, neither slot is written here.
                    if (CartX)
                    {
                        _outputKey[2] = LegendTitle + Resources.CreateOutput_Criterions;
                        _outputValue[0] = Resources.Gost_Iso + " " + LegendTitle;
                    }
                    if (CartR)
                    {
                        _outputKey[2] = LegendTitleR + Resources.CreateOutput_Criterions;
                        _outputValue[0] = Resources.Gost_Iso + " " + LegendTitleR;
                    }
                }
                // Slot 5 holds the conclusion; its value and the colour are chosen below.
                _outputKey[5] = "Заключение";
                // Any out-of-limit point or any triggered criterion on either chart marks the
                // process in red, except for the tolerated case of the Rayleigh-Lorenz type.
                if (foundBeyondPoints.Count > 0 || listX.Count > 0 || listR.Count > 0)
                {
                    if (TypeCartId == (int)CardType.IndividualRayleighLorenz)
                    {
                        // Tolerated case: exactly one point beyond the limits, at most 20
                        // subgroups, and no triggered criteria. Example: 18 subgroups with one
                        // outlier gives green and the tolerance remark in slot 4; 25 subgroups, or
                        // two outliers, gives red.
                        if (foundBeyondPoints.Count == 1 && SubGroupValue <= 20 && listX.Count==0 && listR.Count == 0)
                        {
                            // Slot 4 is filled only in this tolerated case; otherwise it stays
                            // empty.
                            _outputKey[4] = "";
                            _outputValue[4] = "Удовлетворяет критерию допуска одного выброса на каждые 20 точек карты.";
                            OutputColor = new SolidColorBrush(Colors.Green);
                            _outputValue[5] = Resources.CreateOutput_NotControlProcess;
                        }
                        else
                        {
                            OutputColor = new SolidColorBrush(Colors.Red);
                            _outputValue[5] = Resources.ResultCart_ControlProcess;
                        }
                    }
                    else
                    {
                        OutputColor = new SolidColorBrush(Colors.Red);
                        _outputValue[5] = Resources.ResultCart_ControlProcess;
                    }

                }
                else
                {
                    // Nothing was found, so the result is green with the not-controlled-process
                    // conclusion.
                    OutputColor = new SolidColorBrush(Colors.Green);
                    _outputValue[5] = Resources.CreateOutput_NotControlProcess;
                }
                // Reset on every call, so the notice appears only while its condition below holds.
                InsufficientData = "";
                if (!EndsOrActive)//Если карта активна
                {
                    // The notice is shown for an active card only, and only when the IndexPeriod
                    // property (not the indexPeriod parameter) points at the last period in
                    // PeriodCollection.
                    if (PeriodCollection.Count == IndexPeriod + 1)//Если период последний
                    {

                        InsufficientData = Resources.CreateOutput_InsufficientData;
                    }
                }
                // Copies every slot in index order, including empty slots 3 and 4, so the table
                // always has _outputValue.Count rows; _outputKey needs at least that many entries.
                for (int i = 0; i < _outputValue.Count; i++)
                {
                    _outputCart.Add(new PassportCart { PassportKey = _outputKey[i], PassportValue = _outputValue[i] });
                }
            }
            catch (Exception e)
            {
                Logger.Write(e);
            }
        }

        #endregion Private Methods

        #region Properties

        #region Строковые свойства

        //Строковые свойства
        public string InsufficientData
        {
            get { return _insufficientData; }
            set
            {
                // The value is stored before PropertyChanged is raised, so bound views read the
                // new text when they are notified.
                _insufficientData = value;
                OnPropertyChanged("InsufficientData");
            }
        }

        #endregion Строковые свойства

        #endregion Properties
    }
}
