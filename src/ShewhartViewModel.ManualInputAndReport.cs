/*
 * Adds, edits and deletes subgroups of manually entered concentrations for the Shewhart chart view
 * model, writes an HTML report of the chart on screen, and saves the chart settings as XML. Adding
 * and editing both show a ManualInputViewModel through ViewShower and read the accepted values
 * from ReturnManualComponents. Adding, editing and deleting all update the flat
 * AllPeaksCollections list, clear PeriodCollection, rebuild it with CreationPeriod and redraw with
 * DrawCard. AllPeaksCollections is the source the periods are rebuilt from. SubGroups,
 * PeriodCollection, IndexPeriod and IndexComponent describe what is on screen. The report and
 * settings writers read this state and produce files, and the public operations and
 * CreateMethodFile log exceptions instead of passing them on.
 */
using System.Globalization;
using ShewhartControlCards.Properties;
using System.Windows.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ShewhartControlCards.HelperClasses;
using ShewhartControlCards.ManualInput;
using Rennodex.Chromatogram.Model;

namespace ShewhartControlCards
{
    /// <summary>
    /// Логика взаимодействия модели представления и контрола построения карт Шухгарта.
    /// </summary>
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        /// <summary>
        /// Добавление результатов анализа в группы для обработки и построения карт.
        /// </summary>
        #region AddWatches

        /// <summary>
        /// Добавление результатов анализа в группы для обработки и построения карт.
        /// </summary>
        public void AddWatchSubGroup()
        {
            try
            {
                // The subgroup cap applies only while NotLimit is off: with SubGroupValue 25 and
                // 25 rows already present, adding is refused, and with NotLimit on it goes ahead.
                if (SubGroups.Count >= SubGroupValue && !NotLimit)
                {
                    MessageBox.Show(Resources.Msg_MaxValueSubgroup + SubGroupValue);
                    return;
                }
                if (ViewComponentsCollection.Count(viewComponent => viewComponent.CheckedComponent) < 1)
                {
                    MessageBox.Show(Resources.Msg_NotSelectedComponent);
                    return;
                }
                if (TypeCartId < 0)
                {
                    MessageBox.Show(Resources.Msg_TypeCartNotSpecified);
                    return;
                }
                // Card types with an id above 3 have separate X and R charts, so at least one of
                // CartX or CartR must be chosen; ids 0 to 3 pass without this check.
                if (TypeCartId > 3 && !CartX && !CartR)
                {
                    MessageBox.Show(Resources.Msg_MustChooseCards + TypeCart[TypeCartId]);
                    return;
                }
                // Builds one zero-filled input list per checked component, WatchNumber values
                // each, for the dialog to fill in.
                CreateManualComponentsCollection();
                var vmInput = new ManualInputViewModel
                {
                    NumberColumns = WatchNumber,
                    InputComponentCollection = InputManualComponents
                };
                // An accepted dialog hands back its edited collection; any other result empties
                // ReturnManualComponents, so the count check below skips adding anything.
                ViewShower.Show(vmInput, b =>
                {
                    if (b.HasValue && b.Value)
                        ReturnManualComponents = vmInput.InputComponentCollection;
                    else ReturnManualComponents.Clear();
                });
                if (ReturnManualComponents.Count > 0)
                {
                    // Every entered value of every component becomes a new Peaks in
                    // AllPeaksCollections, stamped with the "entered manually" user and the
                    // current time, because periods are later rebuilt from this list.
                    foreach (var t in ReturnManualComponents)
                        foreach (var t1 in t.ComponentInputDataList)
                            AllPeaksCollections.Add
                                (new Peaks
                                {
                                    PeakData = new Peak
                                    {
                                        Name = t.NameComponent,
                                        Calculation = new PeakCalculation
                                        {
                                            Concentration = new PeakConcentration
                                            {
                                                Value =
                                                    t1.PeakData.Calculation
                                                        .Concentration.Value
                                            }
                                        }
                                    },
                                    ChromatogramData = new Chromatogram
                                    {
                                        User = Resources.Entered_manually,
                                        AnalyseDate = DateTime.Now,
                                    }
                                });
                    // Only the component at IndexComponent goes into the visible subgroup row, and
                    // the row number is one-based: with three rows present the new one gets IdRow
                    // 4. The list holds the dialog's own Peaks objects, while AllPeaksCollections
                    // got separate copies above.
                    SubGroups.Add
                        (new SubGroup
                        {
                            IdRow = SubGroups.Count + 1,
                            WatchGroupCollection =
                                new ObservableCollection<Peaks>(
                                    ReturnManualComponents[IndexComponent].ComponentInputDataList),
                            CriterionX = new ObservableCollection<Criterion>(),
                            CriterionR = new ObservableCollection<Criterion>()
                        });
                    // Grid columns are created only once, when the first subgroup appears.
                    if (DataGridColumns.Count == 0)
                        CreateDataGridColumns();
                }
                // Periods are rebuilt and the chart redrawn even after a cancelled dialog, so the
                // view always matches AllPeaksCollections.
                PeriodCollection.Clear();
                CreationPeriod(IndexPeriod, true);
                DrawCard(0, 0);
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
            finally
            {
                // ConfirmComponent also runs after the early returns of the validation messages
                // and after a logged exception, since finally runs on every exit.
                ConfirmComponent();
            }
        }

        /// <summary>
        /// Создание коллекции ввода ручных результатов, на основании выбранных компонентов.
        /// </summary>
        private void CreateManualComponentsCollection()
        {
            // Previous input rows are dropped so the dialog shows only the currently checked
            // components.
            InputManualComponents.Clear();
            var checkedComponents = new ObservableCollection<ViewComponent>();
            foreach (var viewComponent in ViewComponentsCollection)
            {
                if (viewComponent.CheckedComponent)
                    checkedComponents.Add(viewComponent);
            }
            var watchGroup = new ObservableCollection<Peaks>();
            foreach (var viewComponent in checkedComponents)
            {
                // The same buffer is reused for each component. Clearing it is safe because each
                // InputManualComponent below gets its own copy of the list, not the buffer itself.
                watchGroup.Clear();
                for (var i = 0; i < WatchNumber; i++)
                {
                    watchGroup.Add(new Peaks
                    {
                        PeakData = new Peak
                        {
                            Calculation = new PeakCalculation
                            {
                                Concentration = 0d
                            }
                        }
                    });
                }
                // With two checked components and WatchNumber 5, this yields two entries of five
                // zero-valued Peaks each, named after the components' peaks.
                InputManualComponents.Add(
                    new InputManualComponent
                    {
                        NameComponent = viewComponent.PeaksView.PeakData.Name,
                        ComponentInputDataList = new ObservableCollection<Peaks>(watchGroup)
                    }
                    );

            }
        }
        #endregion
       
        #region Edit Subgroup
        /// <summary>
        /// Редактирование подгруппы.
        /// </summary>
        public ICommand EditWatchSubGroupCommand { get; set; }

        /// <summary>
        /// Редактирование выбранной подгруппы.
        /// </summary>
        public void EditWatchSubGroup()
        {
            try
            {
                // SelectedSubGroup is a row index into SubGroups, and a negative value means no
                // row is selected.
                var indexRow = SelectedSubGroup;
                if (indexRow < 0)
                {
                    MessageBox.Show(Resources.Msg_NotSelectedEditRow);
                    return;
                }
                InputManualComponents.Clear();
                var checkedComponents = new ObservableCollection<ViewComponent>();
                foreach (var viewComponent in ViewComponentsCollection)
                {
                    if (viewComponent.CheckedComponent)
                        checkedComponents.Add(viewComponent);
                }

                // Every checked component's input list is copied from the watch group of the
                // selected row in the period and component now shown. The copy is a new collection
                // that holds the same Peaks objects.
                foreach (var viewComponent in checkedComponents)
                    InputManualComponents.Add(
                        new InputManualComponent()
                        {
                            NameComponent = viewComponent.PeaksView.PeakData.Name,
                            ComponentInputDataList =
                                new ObservableCollection<Peaks>(PeriodCollection[IndexPeriod]
                                    .CardComponents[IndexComponent]
                                    .SubgroupCollection[indexRow].WatchGroupCollection)
                        }
                        );
                var vmInput = new ManualInputViewModel
                {
                    NumberColumns = WatchNumber,
                    InputComponentCollection = InputManualComponents
                };
                // Only an accepted dialog replaces ReturnManualComponents. Otherwise it keeps its
                // previous content, and the copy loop below works on that.
                ViewShower.Show(vmInput, b =>
               {
                   if (b.HasValue && b.Value)
                       ReturnManualComponents = vmInput.InputComponentCollection;
               });
                // Values are copied only for the returned component whose name matches the
                // displayed card component. Both lists must hold at least WatchNumber entries; a
                // shorter one throws and ends in the catch below.
                foreach (var t in ReturnManualComponents)
                    if (PeriodCollection[IndexPeriod].CardComponents[IndexComponent].ComponentName ==
                        t.NameComponent)
                        for (var k = 0; k < WatchNumber; k++)
                            SubGroups[indexRow].WatchGroupCollection[k].PeakData.Calculation.Concentration.Value =
                                t.ComponentInputDataList[k].PeakData.Calculation.Concentration.Value;
                // AllPeaksCollections is rebuilt from every period, component, subgroup and watch
                // so the edited values take part in the new periods. This must happen before
                // PeriodCollection is cleared, because it reads from it. Only the date, user,
                // component name and concentration are carried over; fields such as identification
                // or chromatogram number are not.
                AllPeaksCollections.Clear();
                for (var i = 0; i < PeriodCollection.Count; i++)
                for (var j = 0; j < PeriodCollection[i].CardComponents.Count; j++)
                    for (var k = 0;
                        k < PeriodCollection[i].CardComponents[j].SubgroupCollection.Count;
                        k++)
                        for (var l = 0;
                            l < PeriodCollection[i].CardComponents[j].SubgroupCollection[k].WatchGroupCollection.Count;
                            l++)
                            AllPeaksCollections.Add
                                (new Peaks
                                {
                                    ChromatogramData = new Chromatogram
                                    {
                                        AnalyseDate =
                                            PeriodCollection[i].CardComponents[j].SubgroupCollection[k].WatchGroupCollection[l].ChromatogramData.AnalyseDate,
                                        User = PeriodCollection[i].CardComponents[j].SubgroupCollection[k].WatchGroupCollection[l].ChromatogramData.User
                                    },
                                    PeakData = new Peak
                                    {
                                        Name = PeriodCollection[i].CardComponents[j].ComponentName,
                                        Calculation = new PeakCalculation
                                        {
                                            Concentration = new PeakConcentration
                                            {
                                                Value =
                                                    PeriodCollection[i].CardComponents[j].SubgroupCollection[k].WatchGroupCollection[l].PeakData.Calculation.Concentration.Value
                                            }
                                        }
                                    }
                                });
                // The rebuild starts from period 0 with false as the second argument, unlike
                // AddWatchSubGroup, which passes IndexPeriod and true.
                PeriodCollection.Clear();
                CreationPeriod(0, false);
                DrawCard(0, 0);
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
        }
    #endregion

        /// <summary>
        /// Удаление подгруппы.
        /// </summary>
        public ICommand DeleteWatchSubGroupCommand { get; set; }

        /// <summary>
        /// Удаление выбранной подгруппы.
        /// </summary>
        public void DeleteWatchSubGroup()
        {
            try
            {
                var indexRow = SelectedSubGroup;
                if (indexRow < 0)
                {
                    MessageBox.Show(Resources.Msg_NotSelectedDeleteRow);
                    return;
                }
                // The row is kept before removal because its watches are needed to find the
                // matching entries in AllPeaksCollections.
                var selSubGroup = SubGroups[indexRow];
                SubGroups.RemoveAt(indexRow);
                // Removals go to a copy, because removing from AllPeaksCollections while the loop
                // enumerates it would make the enumeration throw.
                var watchGroup = new ObservableCollection<Peaks>(AllPeaksCollections);
                // An entry is removed when its concentration and analysis date both equal those of
                // any watch in the deleted row, whatever its component name. With a deleted value
                // of 1.5 at date D, every entry holding 1.5 at D is removed.
                foreach (var t1 in AllPeaksCollections)
                    foreach (var t2 in selSubGroup.WatchGroupCollection)
                        if (t2.PeakData.Calculation.Concentration.Value ==
                            t1.PeakData.Calculation.Concentration.Value &&
                            t2.ChromatogramData.AnalyseDate == t1.ChromatogramData.AnalyseDate)
                            watchGroup.Remove(t1);
                AllPeaksCollections.Clear();
                // The filtered copy replaces the list, and the periods are then rebuilt from it.
                AllPeaksCollections = new ObservableCollection<Peaks>(watchGroup);
                PeriodCollection.Clear();
                CreationPeriod(0, false);
                DrawCard(0, 0);
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
        }

        /// <summary>
        /// Команда вывода отчета в формате Html.
        /// </summary>
        #region Report
        public ICommand GenerateHtmlReportCommand { get; set; }
        /// <summary>
        /// Метод создает отчет в формате html, в котором указывается значения компонентов хроматограмм, 
        /// статистические характеристики и графики карт.
        /// </summary>
        public void GenerateHtmlReport()
        {
            
            try
            {
                // Without periods there is no card to report, so no file is created.
                if (PeriodCollection.Count == 0) return;

                // Reports go to a Reports subfolder of the analytic path, or to the program folder
                // when that path is empty.
                var reportPath = AnalyticPath(false).Equals("")
                    ? AppDomain.CurrentDomain.BaseDirectory
                    : AnalyticPath(false) + "\\Reports";
                // Hyphens instead of colons in the time keep the folder name valid on Windows and
                // make each run's folder unique to the second.
                var nameDate = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
                var type = MethodListDisplay[TypeCartId];
                // For project input the folder uses the last segment of ProjectPath: a path ending
                // in \Proj gives "Proj". A path without a backslash gives -1 + 1 = 0, so the whole
                // string is used.
                var nameProject = ManualInput ? Resources.Content_ManualInput : ProjectPath.Substring(ProjectPath.LastIndexOf("\\") + 1);
                var dirForSavedFilesPath =
                    Path.Combine(reportPath, "Shewhart", Path.Combine(type, nameProject, nameDate));
                var dirInfo = new DirectoryInfo(dirForSavedFilesPath);
                // DirectoryInfo.Create makes the whole Shewhart\type\project\time chain at once
                // and does nothing for levels that already exist.
                dirInfo.Create();
                var filePath = Path.Combine(dirInfo.FullName, @"report.html");
                // The report file is overwritten if present and written as UTF-8, matching the
                // charset in the meta tag.
                using (var sw = new StreamWriter(filePath, false, Encoding.UTF8))
                {

                    #region Html header
                    sw.WriteLine(@"<HTML>");
                    sw.WriteLine(@"<HEAD>");
                    sw.WriteLine(@"<meta content=""text/html; charset=UTF-8"">");
                    sw.WriteLine(@"<TITLE>" + Resources.Html_ControlCard + @"</TITLE>");
                    sw.WriteLine(@"<STYLE>");

                    string css;
                    // Style.css lies in the program's folder, whatever the current directory is.
                    using (var reader = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Style.css")))
                    {
                        css = reader.ReadToEnd();
                    }
                    // If Style.css can't be read, the exception reaches the outer catch, and the
                    // partly written report stays on disk without being opened.
                    sw.WriteLine(css + @"</STYLE></HEAD>");
                    #endregion

                    sw.WriteLine(@"<BODY>");
                    sw.WriteLine(@"<H1>" + Resources.Html_ControlCard + Resources.Html_Shewhart + DateTime.Now.ToShortDateString() + @"</H1>");
                    // The heading names the component and period currently selected by
                    // IndexComponent and IndexPeriod, the same ones the tables and images below
                    // describe.
                    sw.WriteLine(@"<H2>" + Resources.Html_ResearchData + PeriodCollection[IndexPeriod].CardComponents[IndexComponent].ComponentName + "<br>"
                                 + PeriodCollection[IndexPeriod].PeriodName + @"</H2>");
                    sw.WriteLine(@"<P>");
                    sw.WriteLine(@"<Table>");
                    // Writes exactly four key and value rows, so _outputKey and _outputValue must
                    // each hold at least four entries.
                    for (int i = 0; i < 4; i++)
                    {
                        sw.WriteLine(@"<TR>");
                        sw.WriteLine(@"<TD>" + _outputKey[i] + @"</TD>");
                        sw.WriteLine(@"<TD>" + _outputValue[i]);
                        sw.WriteLine(@"</TR>");
                    }
                    sw.WriteLine(@"</Table>");
                    sw.WriteLine(@"<BR>");
                    sw.WriteLine(@"<Table><TR>");
                    // Any point beyond the limits for the current period and component switches
                    // the text from the statistical-control message to a warning.
                    if (DetectedBeyondPoints(IndexPeriod, IndexComponent).Count > 0
                        || DetectedBeyondPoints(IndexPeriod, IndexComponent).Count > 0
                        || DetectedBeyondPoints(IndexPeriod, IndexComponent).Count > 0)
                    {
                        sw.WriteLine(@"<TD><H2>" + Resources.Html_Warning + "<BR>");
                        sw.WriteLine(Resources.Html_ProcessNotStatisticContol);
                    }
                    else
                        sw.WriteLine(Resources.Html_ProcessStatisticContol);
                    sw.WriteLine(@"<BR>");

                    sw.WriteLine(@"<Table class=data>");
                    sw.WriteLine(@"<TR>");
                    sw.WriteLine(@"<TD class=header>" + Resources.DgColumnHeader_Subgroup + @"</TD>");
                    // The header has one column group per watch of the first subgroup: three
                    // watches with dates and users enabled give X1, Date1, User1, X2, and so on,
                    // nine columns in all. With no subgroups, First throws and the report ends in
                    // the catch.
                    for (int i = 0; i < SubGroups.First().WatchGroupCollection.Count; i++)
                    {
                        sw.WriteLine(@"<TD class=header>X" + (i + 1) + @"</TD>");
                        if (DateProp)
                            sw.WriteLine(@"<TD class=header>" + Resources.DgColumnHeader_Date + (i + 1) + @"</TD>");
                        if (IdProp)
                            sw.WriteLine(@"<TD class=header>" + Resources.DgColumnHeader_Id + (i + 1) + @"</TD>");
                        if (NumberProp)
                            sw.WriteLine(@"<TD class=header>" + Resources.DgColumnHeader_NumberChromatogram + (i + 1) + @"</TD>");
                        if (UserProp)
                            sw.WriteLine(@"<TD class=header>" + Resources.DgColumnHeader_User + (i + 1) + @"</TD>");
                    }
                    sw.WriteLine(@"<TD class=header>" + XHeader + @"</TD>");
                    sw.WriteLine(@"<TD class=header>" + RHeader + @"</TD>");
                    if (CartX)
                        sw.WriteLine(@"<TD class=header>" + Resources.CriterionsHeader_SpecialReasons + XHeader + @"</TD>");
                    if (CartR)
                        sw.WriteLine(@"<TD class=header>" + Resources.CriterionsHeader_SpecialReasons + RHeader + @"</TD>");
                    sw.WriteLine(@"<TD class=header>" + Resources.DgColumnHeader_Note + @"</TD>");
                    sw.WriteLine(@"</TR>");

                    foreach (var sg in SubGroups)
                    {
                        sw.WriteLine(@"<TR>");
                        sw.WriteLine(@"<TD>" + sg.IdRow + @"</TD>");
                        foreach (var t in sg.WatchGroupCollection)
                        {
                            // Math.Round rounds midpoints to even by default, so with RoundProp 0
                            // the value 2.5 prints as 2 and 3.5 as 4. The number is formatted with
                            // the current culture's decimal separator.
                            sw.WriteLine(@"<TD>" + Math.Round(t.PeakData.Calculation.Concentration.Value, RoundProp) + @"</TD>");
                            if (DateProp)
                                sw.WriteLine(@"<TD>" + t.ChromatogramData.AnalyseDate + @"</TD>");
                            if(IdProp)
                                sw.WriteLine(@"<TD>" + t.PeakData.Identification + @"</TD>");
                            if (NumberProp)
                                sw.WriteLine(@"<TD>" + t.ChromatogramData.Number + @"</TD>");
                            if (UserProp)
                                sw.WriteLine(@"<TD>" + t.ChromatogramData.User + @"</TD>");
                        }
                        sw.WriteLine(@"<TD>" + Math.Round(sg.XValue, RoundProp) + @"</TD>");
                        sw.WriteLine(@"<TD>" + Math.Round(sg.RValue, RoundProp) + @"</TD>");
                        if (CartX)
                        {
                            // The cell shows the "yes" text when any special-cause criterion was
                            // recorded for the row, and stays empty otherwise.
                            var html = sg.CriterionX.Count > 0 ? Resources.BtnCriterion_Yes : "";
                            sw.WriteLine(@"<TD>" + html + @"</TD>");
                        }
                        if (CartR)
                        {
                            var html = sg.CriterionR.Count > 0 ? Resources.BtnCriterion_Yes : "";
                            sw.WriteLine(@"<TD>" + html + @"</TD>");
                        }
                        sw.WriteLine(@"<TD>" + sg.NoteLimitOut + @"</TD>");
                        sw.WriteLine(@"</TR>");
                    }
                    sw.WriteLine(@"</TR>");
                    sw.WriteLine(@"</Table>");
                    sw.WriteLine(@"<BR>");

                    sw.WriteLine(@"<Table>");
                    foreach (var t in PassCart)
                    {
                        sw.WriteLine(@"<TR>");
                        sw.WriteLine(@"<TD>" + t.PassportKey + @"</TD>");
                        sw.WriteLine(@"<TD>" + t.PassportValue + @"</TD>");
                        sw.WriteLine(@"</TR>");
                    }
                    sw.WriteLine(@"</Table><BR>");
                    // Card types 0 to 3 get only the X chart image; higher ids get an X image, an
                    // R image, or both, according to CartX and CartR. Images are saved next to the
                    // report as reportX.png and reportR.png.
                    if (TypeCartId < 4)
                    {
                        var imagePath = CreateImagePlot(OxyPlotModelX, filePath.Replace(".html", "X.png"));
                        sw.WriteLine(@"<P Align=Center><IMG SRC=" + imagePath + ">");
                    }
                    else
                    {
                        if (CartX)
                        {
                            var imagePath = CreateImagePlot(OxyPlotModelX, filePath.Replace(".html", "X.png"));
                            sw.WriteLine(@"<P Align=Center><IMG SRC=" + imagePath + ">");
                        }
                        sw.WriteLine("<BR>");
                        if (CartR)
                        {
                            var imagePath = CreateImagePlot(OxyPlotModelR, filePath.Replace(".html", "R.png"));
                            sw.WriteLine(@"<P Align=Center><IMG SRC=" + imagePath + ">");
                        }
                    }
                    sw.WriteLine("<BR>");
                    sw.WriteLine(@"</BODY>");
                    sw.WriteLine(@"</HTML>");
                }
                // With preview on, setting ReportUrl raises a change notification for the view to
                // show the file. Otherwise the shell opens the file in the default program, which
                // needs UseShellExecute because a document is not an executable.
                if (ShowReportPreviewProp)
                    ReportUrl = filePath;
                else
                    Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
            }
            catch (Exception ex)
                {
                Logger.Write(ex);
            }
            
        }

        /// <summary>
        /// Url - адрес отчета.
        /// </summary>
        public string ReportUrl
        {
            get { return _reportUrl; }
            // The change notification is raised on every set, even when the value is unchanged.
            set
            {
                _reportUrl = value; 
                OnPropertyChanged("ReportUrl");
            }
        }
        #endregion
        
        #region Методика
        /// <summary>
        /// Создать XML файл настроек в методике.
        /// </summary>
        private void CreateMethodFile(string nameFile)
        {
            // The settings are collected into one Shewhart root element whose Name attribute
            // repeats the target file name.
            try
            {
                var xDoc = new XDocument();
                var root = new XElement("Shewhart");
                var critCollection = new XElement("Criterions");
                // Only the ids of checked criteria are stored, one CriterionId element each.
                var checkedCriterions = Criterions.Where(criterion => criterion.IsChecked);
                foreach (var checkedCriterion in checkedCriterions)
                {
                    var critElem = new XElement("CriterionId", checkedCriterion.Criterion.IdCriterion);
                    critCollection.Add(critElem);
                }
                root.Add(critCollection);
                var methodName = new XAttribute("Name", nameFile);
                root.Add(methodName);
                var path = new XElement("Project", ProjectPath);
                root.Add(path);
                var periods = new XElement("Periods", PeriodCollection.Count);
                root.Add(periods);
                var typecart = new XElement("TypeCart");
                // TypeCart, Project and ConsiderProcess are filled after being attached. This
                // works because LINQ to XML attaches an element without a parent as the same
                // object, so later additions show up in the saved tree.
                root.Add(typecart);
                var manInput = new XAttribute("ManualInput", ManualInput);
                path.Add(manInput);
                var typeId = new XAttribute("Id", TypeCartId);
                typecart.Add(typeId);
                var subgroup = new XElement("SubGroup", SubGroupValue);
                typecart.Add(subgroup);
                var noLimit = new XElement("NotLimit", NotLimit);
                typecart.Add(noLimit);
                var watch = new XElement("Watch", WatchNumber);
                typecart.Add(watch);
                var deviation = new XElement("Deviation", Deviation);
                typecart.Add(deviation);
                var cartX = new XElement("CartX", CartX);
                typecart.Add(cartX);
                var cartR = new XElement("CartR", CartR);
                typecart.Add(cartR);
                var considerProcess = new XElement("ConsiderProcess");
                typecart.Add(considerProcess);
                var preMeasurement = new XElement("PreAnalysedWatchNum", AnalysedWatchNumber);
                typecart.Add(preMeasurement);
                var processChk = new XAttribute("IsChecked", ConsiderProcess);
                // Boolean settings such as IsChecked, CartX and NotLimit are written by LINQ to
                // XML as true or false.
                considerProcess.Add(processChk);
                var ltl = new XElement("LTL", Ltl);
                considerProcess.Add(ltl);
                var utl = new XElement("UTL", Utl);
                considerProcess.Add(utl);
                var standartVal = new XElement("StandartVal");
                var standartValChk = new XAttribute("IsChecked", StandartVal);
                standartVal.Add(standartValChk);
                var xType = new XElement("XType", XType);
                standartVal.Add(xType);
                var rType = new XElement("RType");
                var zeroR = new XElement("ZeroR", ZeroR);
                rType.Add(zeroR);
                var zeroMu = new XElement("ZeroMu", ZeroMu);
                rType.Add(zeroMu);
                standartVal.Add(rType);
                var dataCol = new XElement("DataCollection", DataCollection);
                standartVal.Add(dataCol);
                typecart.Add(standartVal);
                var chroms = new XElement("Chromatograms");
                foreach (var fc in FilteredCheckableChromatograms)
                {
                    // Analysis dates use the invariant culture, so the stored text does not depend
                    // on the regional settings of the machine that writes it.
                    var xFcElem = new XElement("Chromatogram", fc.AnalyseDate.ToString(CultureInfo.InvariantCulture));
                    chroms.Add(xFcElem);
                }
                root.Add(chroms);
                var component = new XElement("Components");
                // For manual input every listed component name is stored, checked or not. For
                // project data the SelectedComponents names are stored instead.
                if (ManualInput)
                {
                    foreach (var p in ViewComponentsCollection)
                    {
                        var manComponent = new XElement("Component", p.PeaksView.PeakData.Name);
                        component.Add(manComponent);
                    }
                }
                else
                {
                    foreach (var compName in SelectedComponents)
                    {
                        var manComponent = new XElement("Component", compName);
                        component.Add(manComponent);
                    }
                }
                root.Add(component);
                var grouping = new XElement("Grouping");
                var orderGroup = new XElement("Order", OrderGrouping);
                var dataGroup = new XElement("Data", DataGrouping);
                var users = new XElement("Users");
                foreach (var chk in CheckedUser)
                {
                    var usersName = new XElement("CheckedUser", chk);
                    users.Add(usersName);
                }
                grouping.Add(orderGroup);
                grouping.Add(dataGroup);
                grouping.Add(users);
                root.Add(grouping);
                // The saved order is Criterions, Project, Periods, TypeCart, Chromatograms,
                // Components, Grouping, ImportVal and Filter, and the filter block keeps the four
                // text filters plus the two chromatogram selection flags.
                var impVal = new XElement("ImportVal", ImportValue);
                root.Add(impVal);
                var filter = new XElement("Filter");
                root.Add(filter);
                var method = new XElement("Method", MethodFilter);
                filter.Add(method);
                var sample = new XElement("Sample", SampleFilter);
                filter.Add(sample);
                var user = new XElement("User", UserFilter);
                filter.Add(user);
                var place = new XElement("Place", PlaceFilter);
                filter.Add(place);
                var all = new XElement("AllChromsFiltration", IsAllSelectChromatogram);
                filter.Add(all);
                var indiv = new XElement("IndividualChromsFiltration", IsIndividualSelectChromatogram);
                filter.Add(indiv);

                xDoc.Add(root);
                // Save overwrites an existing file. A failure is only logged, so callers get no
                // sign that the settings were not written.
                xDoc.Save(nameFile);
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }

        }

        #endregion
    }
}
