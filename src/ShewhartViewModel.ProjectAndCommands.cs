/*
 * Loads the chromatograms and methods of a project folder and turns their named peaks into the
 * view model's peak, component, operator and filter collections. It also handles the commands that
 * build, redraw, save and open Shewhart control-card methods. SelectionProjectThread picks files
 * by ImportValue, deserializes them into AllChromatogramsProject and passes them to
 * CollectAllChromatograms. CheckingChromatograms reruns CollectAllChromatograms on only the
 * chromatograms the user ticks. Component choices are kept in CheckedViewComponent by the checked
 * and unchecked handlers and are reapplied whenever components are rebuilt. Periods are built by
 * CreationPeriod and drawn by DrawCard, with IsAddingPeriod raised around calls that append
 * periods; Save and Open move this state to and from a zip-based .mef file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ShewhartControlCards.HelperClasses;
using ShewhartControlCards.Properties;
using Rennodex.Chromatogram.Manager;
using Rennodex.Chromatogram.Model;
using Rennodex.Chromatogram.Project;
using ShewhartControlCards.CheckChromatogram;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using System.Xml.Serialization;
using Ionic.Zip;

namespace ShewhartControlCards
{
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        #region Collecting methods
        /// <summary>
        /// Сбор всех выбранных хроматограмм (маркер - булевое значение)
        /// </summary>
        private void SelectionProjectThread()
        {
            // With no project path nothing is cleared, so whatever was loaded before stays in
            // place.
            if (string.IsNullOrEmpty(ProjectPath))
                return;

            // The lists are emptied before loading starts, so a failure inside the try leaves them
            // empty or partly filled, never holding the previous project.
            ChromatogramsFileList.Clear();
            MethodsFileList.Clear();
            AllChromatogramsProject.Clear();
            AllPeaksCollections.Clear();
            // Loading is blocking, so a wait cursor is shown until the end of the method.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // MethodList is kept as a field because CollectAllChromatograms later copies it
                // into MethodFilterList.
                Project project = ProjectManager.CreateProject(ProjectPath);
                List<string> chromatograms = project.Chromatograms.ToList();
                MethodList = project.Methods.ToList();

                // Concentration, Area and Height take every chromatogram and every method.
                // ConcentrationInclGraduir drops Adjustment-purpose chromatograms, GraduirChrom
                // keeps only those and no methods, and GraduirMet takes only methods. Any other
                // value leaves both file lists empty.
                switch (ImportValue)
                {
                   case ValueImport.Concentration:
                        if (chromatograms.Count > 0)
                        {
                            ChromatogramsFileList.AddRange(chromatograms);
                        }

                        if (MethodList.Count > 0)
                        {
                            MethodsFileList.AddRange(MethodList);
                        }
                        break;
                    case ValueImport.Area:
                        if (chromatograms.Count > 0)
                        {
                            ChromatogramsFileList.AddRange(chromatograms);
                        }

                        if (MethodList.Count > 0)
                        {
                            MethodsFileList.AddRange(MethodList);
                        }
                        break;
                    case ValueImport.Height:
                        if (chromatograms.Count > 0)
                        {
                            ChromatogramsFileList.AddRange(chromatograms);
                        }

                        if (MethodList.Count > 0)
                        {
                            MethodsFileList.AddRange(MethodList);
                        }
                        break;
                    case ValueImport.ConcentrationInclGraduir:
                        if (chromatograms.Count > 0)
                        {
                            foreach (var chromatogram in chromatograms)
                            {
                                // The path is the project folder, then its ".chromatograms"
                                // subfolder, then the file name; only the properties are read to
                                // test the purpose.
                                var prop = ChromatogramPackageSerializer.Properties(ProjectPath + "\\" + ".chromatograms" + "\\" + chromatogram);
                                if (prop == null)
                                {
                                    Logger.Write(new Exception("ChromatogramProperty is null: " + ProjectPath + "\\" + ".chromatograms" + "\\" + chromatogram));
                                    continue;
                                }
                                // Adjustment chromatograms are excluded in this mode; the
                                // GraduirChrom branch below keeps exactly these instead.
                                if (prop.Purpose != ChromatogramPurpose.Adjustment)
                                {
                                    ChromatogramsFileList.Add(chromatogram);
                                }
                            }
                        }
                        if (MethodList.Count > 0)
                        {
                            MethodsFileList.AddRange(MethodList);
                        }
                        break;
                    case ValueImport.GraduirChrom:
                        if (chromatograms.Count > 0)
                        {
                            foreach (var chromatogram in chromatograms)
                            {
                                // As in the branch above, a chromatogram whose properties cannot be
                                // read is logged and skipped.
                                var prop = ChromatogramPackageSerializer.Properties(ProjectPath + "\\" + ".chromatograms" +"\\" + chromatogram);
                                if (prop == null)
                                {
                                    Logger.Write(new Exception("ChromatogramProperty is null: " + ProjectPath + "\\" + ".chromatograms" + "\\" + chromatogram));
                                    continue;
                                }
                                if (prop.Purpose == ChromatogramPurpose.Adjustment)
                                {
                                    ChromatogramsFileList.Add(chromatogram);
                                }
                            }
                        }
                        break;
                    case ValueImport.GraduirMet:
                        if (MethodList.Count > 0)
                        {
                            MethodsFileList.AddRange(MethodList);
                        }
                        break;
                }             

                // Every selected file is fully deserialized with peaks, calibration and data.
                // Chromatograms and methods go into the same AllChromatogramsProject list and are
                // told apart later only by IsMethod.
                foreach (var s in ChromatogramsFileList)
                {
                    ChromatogramPackage package = ChromatogramPackageSerializer.Deserialize(ProjectPath + "\\" + ".chromatograms" +"\\"+ s, ChromatogramPackageDepth.Peaks | ChromatogramPackageDepth.Calibration | ChromatogramPackageDepth.Data);
                    _allChromatogramsProject.Add(package.Chromatogram);
                }
                foreach (var s in MethodsFileList)
                {
                    // Method files are read from the ".methods" subfolder with the same depth as
                    // chromatograms.
                    ChromatogramPackage package = ChromatogramPackageSerializer.Deserialize(ProjectPath  +"\\" + ".methods" + "\\" + s, ChromatogramPackageDepth.Peaks | ChromatogramPackageDepth.Calibration | ChromatogramPackageDepth.Data);
                    _allChromatogramsProject.Add(package.Chromatogram);
                }

                // A snapshot of the loaded list is passed, so the collections built from it
                // reflect exactly this load.
                CollectAllChromatograms(AllChromatogramsProject.ToList());
            }
            catch (Exception e)
            {
                // Any failure stops the rest of the load; it is logged and shown, and the
                // collections keep what was added before it.
                Logger.Write(e);
                MessageBox.Show(e.Message, Resources.TitleMsg_Warning);
            }
            // The override is cleared after the try block, so the cursor returns to normal even
            // when loading fails.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Сбор данных хроматограмм
        /// </summary>
        /// <param name="allChromatograms"> Хроматограммы проекта </param>
        private void CollectAllChromatograms(List<Chromatogram> allChromatograms)
        {
            // Peaks and components are rebuilt from scratch on each call; the filter lists are
            // cleared only after sorting below.
            AllPeaksCollections.Clear();
            ViewComponentsCollection.Clear();

            foreach (var chromatogram in allChromatograms)
            {
                foreach (var channel in chromatogram.Channels)
                {
                    // Unnamed peaks are never collected, so they never become components.
                    foreach (var peak in channel.Peaks.Where(peak => peak.Name != null))
                    { 
                        // In GraduirChrom mode PeakNameWithGraduirK is the plain peak name, and
                        // the grouping below keys components on it.
                        if (ImportValue == ValueImport.GraduirChrom)
                        {
                            _allPeaksCollections.Add(new Peaks { ChromatogramData = chromatogram, PeakData = peak, IsMethod = chromatogram.IsMethod, PeakNameWithGraduirK = peak.Name });
                        }
                        else if (ImportValue == ValueImport.GraduirMet)
                        {
                            // In GraduirMet mode the coefficient comes from the calibration: an
                            // average function gives its K, otherwise the second polynomial
                            // coefficient is used when at least two exist, else 0. For example, K
                            // = [0.1, 2.5] gives 2.5.
                            double K = 0;
                            if (peak.CalibrationFunc.GetType().Equals(typeof(AverageCalibrationFunction)))
                            {
                                K = (peak.CalibrationFunc as AverageCalibrationFunction).K;
                            }
                            else
                            {
                                var calibration = (peak.CalibrationFunc as PolynomialCalibrationFunction);
                                if (calibration.K.Count >=2)
                                    K = calibration.K[1];
                            }
                            _allPeaksCollections.Add(new Peaks { ChromatogramData = chromatogram, PeakData = peak, IsMethod = chromatogram.IsMethod, PeakNameWithGraduirK = peak.Name, GraduirKoef = K });
                        }
                        else
                        {
                            // Other modes leave PeakNameWithGraduirK and GraduirKoef at their
                            // defaults and group by the peak name.
                            _allPeaksCollections.Add(new Peaks { ChromatogramData = chromatogram, PeakData = peak, IsMethod = chromatogram.IsMethod });
                        }
                    } 
                }
            }

            // AllPeaksCollections is put in order of analysis date.
            SortByDate();

            OperatorsList.Clear();
            UserFilterList.Clear();
            SampleNameFilterList.Clear();
            SamplePlaceFilterList.Clear();

            // One ViewComponent is made per distinct name, and its PeaksView is the first peak
            // with that name in date order. The inner loop keeps scanning after a match, but only
            // whether any match was found matters.
            foreach (var peaks in AllPeaksCollections)
            {
                int indexListComponent = -1;
                for (int compIndex = 0; compIndex < ViewComponentsCollection.Count; compIndex++)
                {
                    if (ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet)
                    {
                        if (peaks.PeakNameWithGraduirK== ViewComponentsCollection[compIndex].Name)
                        {
                            indexListComponent = compIndex;
                        }
                    }
                    else if (peaks.PeakData.Name == ViewComponentsCollection[compIndex].Name)
                    {
                        indexListComponent = compIndex;           
                    }
                }

                if (indexListComponent == -1)
                {
                    ViewComponentsCollection.Add(new ViewComponent
                    {
                        CheckedComponent = false,
                        PeaksView = peaks,
                        Name =  ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet ? peaks.PeakNameWithGraduirK : peaks.PeakData.Name
                    });
                }

                // Operators are listed once per distinct non-empty user, each represented by that
                // user's earliest peak.
                if (peaks.ChromatogramData.User != "")
                {
                    int index = -1;
                    for (int indexUsers = 0; indexUsers < OperatorsList.Count; indexUsers++)
                    {
                        if (peaks.ChromatogramData.User == OperatorsList[indexUsers].PeaksUser.ChromatogramData.User)
                        {
                            index = indexUsers;
                        }
                    }

                    if (index == -1)
                    {
                        _operatorsList.Add(new Operator { CheckedUser = false, PeaksUser = peaks });
                    }
                }
                // Unlike OperatorsList, UserFilterList also takes the empty user. Each filter list
                // holds distinct values in order of first appearance.
                bool isIn = false;
                foreach (var item in UserFilterList)
                {
                    if (item == peaks.ChromatogramData.User)
                        isIn = true;
                }
                if (!isIn)
                    UserFilterList.Add(peaks.ChromatogramData.User);


                bool isInN = false;
                foreach (var item in SampleNameFilterList)
                {
                    if (item == peaks.ChromatogramData.Sample.Name)
                        isInN = true;
                }
                if (!isInN)
                    SampleNameFilterList.Add(peaks.ChromatogramData.Sample.Name);

                bool isInP = false;
                foreach (var item in SamplePlaceFilterList)
                {
                    if (item == peaks.ChromatogramData.Sample.SamplingPlace)
                        isInP = true;
                }
                if (!isInP)                
                    SamplePlaceFilterList.Add(peaks.ChromatogramData.Sample.SamplingPlace);               
            }

            // While MethodFilterCheck is false the method names are listed afresh on every call.
            if (!MethodFilterCheck)
            {
                MethodFilterList.Clear();
                foreach (var item in MethodList)
                {
                    MethodFilterList.Add(item);
                }
            }

            // Rebuilt components start unchecked. One is checked again if its name equals a
            // component in CheckedViewComponent or the Name of a chromatogram in
            // FilteredCheckableChromatograms.
            foreach (var componentView in ViewComponentsCollection)
            {
                foreach (var checkedComponent in CheckedViewComponent)
                {
                    if (componentView.Name.Equals(checkedComponent.Name))
                    {
                        componentView.CheckedComponent = true;
                    }
                }

                foreach (var chromatogram in FilteredCheckableChromatograms)
                {
                    if (componentView.Name.Equals(chromatogram.Name))
                    {
                        componentView.CheckedComponent = true; 
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds components from the first chromatogram of the project only, and First throws on a
        /// project without chromatograms. The collection is appended to without being cleared
        /// first.
        /// </summary>
        private void GetViewComponents()
        {
            string fileName = ProjectManager.CreateProject(ProjectPath).Chromatograms.First();
            ChromatogramPackage package = ChromatogramPackageSerializer.Deserialize(ProjectPath + "\\" + ".chromatograms"+"\\" + fileName, ChromatogramPackageDepth.Peaks | ChromatogramPackageDepth.Calibration | ChromatogramPackageDepth.Data);

            foreach (var channel in package.Chromatogram.Channels)
            {
                // The degree counts named peaks within one channel from 0. Peaks A and B in one
                // channel give "A K0" and "B K1", while the component Name stays the plain peak
                // name.
                int degree = 0;
                foreach (var peak in channel.Peaks.Where(peak => peak.Name != null))
                {
                    ViewComponentsCollection.Add(new ViewComponent { CheckedComponent = false, PeaksView = new Peaks { ChromatogramData = package.Chromatogram, PeakData = peak, IsMethod = package.Chromatogram.IsMethod, PeakNameWithGraduirK = peak.Name + " K" + degree, GraduirKoef = 0 }, Name = peak.Name });
                    degree++;
                }
            }
        }

        /// <summary>
        /// Сортировка компонентов при выбранной градуировке методики от меньшей к большей степени
        /// </summary>
        private void SortGraduirByDegree()
        {
            // Appends each peak's Degree to its Name on the shared Peak objects, so every call
            // appends again. A peak "X" with degree 1 becomes "X1", and "X11" after a second call.
            foreach (var peaks in AllPeaksCollections)
            {
                peaks.PeakData.Name +=  peaks.Degree;
            }           
        }

        public bool IsAllSelectChromatogram
        {
            get => _isAllSelectChromatogram;
            set
            {
                // Setting true while already true returns without reloading or notifying. Setting
                // true from false reloads the project, while false only stores the value and
                // notifies.
                if (IsAllSelectChromatogram && value)
                {
                    return;
                }

                _isAllSelectChromatogram = value;

                if (value)
                {
                    SelectionProjectThread();
                }
                OnPropertyChanged("IsAllSelectChromatogram");
            }
        }

        public bool IsIndividualSelectChromatogram
        {
            get => _isIndividualSelectChromatogram;
            set
            {
                _isIndividualSelectChromatogram = value;
                OnPropertyChanged("IsIndividualSelectChromatogram");
            }
        }

        public List<Chromatogram> FilteredCheckableChromatograms { get; set; }
        
        public List<string> SavedFilteredIndividualChroms { get; set; }

        public ICommand CheckingChromatogramsCommand { get; set; }

        /// <summary>
        /// Выборка (маркировка) отдельных хроматограмм для анализа
        /// </summary>
        public void CheckingChromatograms()
        {

            // The check reads as (no path and not manual input) or no chromatograms loaded. With
            // manual input and an empty path it therefore goes on, as long as chromatograms exist.
            if (String.IsNullOrEmpty(ProjectPath) && !ManualInput || AllChromatogramsProject.Count == 0)
            {
                MessageBox.Show("Не выбран проект для выбора индивидуальных хроматограмм.");
                return;
            }

            // Every loaded chromatogram is offered unticked; those already in
            // FilteredCheckableChromatograms, matched by Equals, are ticked to show the previous
            // choice.
            var checkableChromatogramCollection = AllChromatogramsProject
                .Select(chromatogram => new CheckableChromatogram { ChromatogramData = chromatogram, IsChecked = false }).ToList();
            
            if (FilteredCheckableChromatograms.Count > 0)
            {
                foreach (CheckableChromatogram item in checkableChromatogramCollection)
                {
                    foreach (var chrom in FilteredCheckableChromatograms)
                    {
                        if (item.ChromatogramData.Equals(chrom))
                        {
                            item.IsChecked = true;
                        }
                    }
                }
            }
            
            var context = new CheckChromatogramControl { CheckableChromatograms = new ObservableCollection<CheckableChromatogram>(checkableChromatogramCollection) };
            // The callback receives the dialog result as a nullable bool, and only true counts as
            // OK.
            CheckChromatogramShower.Show(context, (value) =>
           {
               if (value != null && value == true)
               {
                   // The previous choice is replaced only on OK; Cancel keeps it and the
                   // components as they are.
                   FilteredCheckableChromatograms.Clear();
                   foreach (var chromatogram in context.CheckableChromatograms)
                   {
                       if (chromatogram.IsChecked)
                       {
                           FilteredCheckableChromatograms.Add(chromatogram.ChromatogramData);
                       }
                   }
                   // Components are rebuilt from the ticked chromatograms alone, while
                   // AllChromatogramsProject stays whole. If nothing was ticked, no components
                   // remain.
                   CollectAllChromatograms(FilteredCheckableChromatograms);
               }
           });
        }

        public ICommand ComponentCheckedCommand { get; set; }

        /// <summary>
        /// Привязка к событию выбора компонентов
        /// </summary>
        private void ComponentCheckedEvent(object value)
        {
            // Each checked event adds one entry, so checking the same component twice adds it
            // twice; an unchecked event removes only one occurrence.
            ViewComponent item = value as ViewComponent;
            CheckedViewComponent.Add(item);
        }

        public ICommand ComponentUncheckedCommand { get; set; }

        /// <summary>
        /// Привязка к событию снятия выбора компонентов
        /// </summary>
        private void ComponentUncheckedEvent(object value)
        {
            ViewComponent item = value as ViewComponent;
            CheckedViewComponent.Remove(item);
        }

        private void SortByDate()
        {
            // List.Sort is not stable, so peaks with equal analysis dates may change their
            // relative order.
            var sortList = AllPeaksCollections.ToList();
            // As in SortByChromatogramNumber, the collection is refilled from the sorted copy.
            sortList.Sort((a, b) => a.ChromatogramData.AnalyseDate.CompareTo(b.ChromatogramData.AnalyseDate));
            AllPeaksCollections.Clear();
            foreach (var peaks in sortList)
            {
                _allPeaksCollections.Add(peaks);
            }
        }

        /// <summary>
        /// Orders peaks by chromatogram Number in the same way as SortByDate.
        /// </summary>
        private void SortByChromatogramNumber()
        {
            var sortList = AllPeaksCollections.ToList();
            sortList.Sort((a, b) => a.ChromatogramData.Number.CompareTo(b.ChromatogramData.Number));
            AllPeaksCollections.Clear();
            foreach (var peaks in sortList)
            {
                _allPeaksCollections.Add(peaks);
            }          
        }

        public bool IsAddingPeriod { get; set; }
        /// <summary>
        /// Returns whether the caller may go on and discard the current card data.
        /// </summary>
        private bool LostDataSaveChanges()
        {
            if (OutputCart.Count > 0)
            {
                // Only Yes saves; No goes on and discards the data, and Cancel returns false so
                // the caller stops.
                var result = MessageBox.Show(Resources.Msg_LostData + Resources.Msg_SaveChanges, Resources.Msg_SaveChanges,
                        MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    Save();
                }
                return result != MessageBoxResult.Cancel;
            }
            // With no output cards there is nothing to lose, so no prompt is shown.
            return true;
        }

        /// <summary>
        /// Empties both the X and R plot models and redraws them; InvalidatePlot(true) makes
        /// OxyPlot refresh the data as well as the view.
        /// </summary>
        private void ClearGraphics()
        {
            OxyPlotModelX.Series.Clear();
            OxyPlotModelX.Axes.Clear();
            OxyPlotModelX.IsLegendVisible = false;
            OxyPlotModelX.InvalidatePlot(true);

            OxyPlotModelR.Series.Clear();
            OxyPlotModelR.Axes.Clear();
            OxyPlotModelR.IsLegendVisible = false;
            OxyPlotModelR.InvalidatePlot(true);
        }

        public ICommand CreateNewMethodCommand { get; set; }

        /// <summary>
        /// Создать новую методику
        /// </summary>
        public void CreateNewMethod()
        {
            // Cancel in the save prompt leaves the current method untouched.
            if (!LostDataSaveChanges())
                return;

            // The title loses the file name, since the new method has not been saved yet.
            TitleName = Resources.ShewhartViewModel_TitleName + " " + Version;

            PeriodCollection.Clear();
            AllPeaksCollections.Clear();
            ViewComponentsCollection.Clear();
            SelectedComponents.Clear();
            CheckedViewComponent.Clear();
            PeriodComponentCollection.Clear();
            SubGroups.Clear();
            IsEnabledNewComponent = true;
            // With an empty ProjectPath, SelectionProjectThread returns at once until a new
            // project is chosen.
            ProjectPath = "";
            TypeCartId = -1;
            // The defaults are 10 for the subgroup value and 2 for the watch number.
            SubGroupValue = 10;
            WatchNumber = 2;
            CartX = false;
            CartR = false;
            // A fresh, empty OutputCart means LostDataSaveChanges will not prompt until new cards
            // are produced.
            OutputCart = new ObservableCollection<PassportCart>();
            InsufficientData = "";
            ResultCart = "";
            ClearGraphics();
        }

        public ICommand AddPeriodCommand { get; set; }

        /// <summary>
        /// Добавить период
        /// </summary>
        public void AddPeriod()
        {
            // A period is added only while EndsOrActive is true. The current count becomes the new
            // index, so with 2 periods index 2 is created and then drawn for the current
            // component.
            if (EndsOrActive)
            {
                IsAddingPeriod = true;
                CreationPeriod(PeriodCollection.Count, false);
                DrawCard(PeriodCollection.Count - 1, IndexComponent);
                IsAddingPeriod = false;
            }
        }

        public ICommand DeletePeriodCommand { get; set; }

        /// <summary>
        /// Удалить период
        /// </summary>
        public void DeletePeriod()
        {
            // The first period is never removed. After removal the last remaining period is drawn,
            // but Refresh below rebuilds everything and redraws period 0.
            if (PeriodCollection.Count > 1)
            {
                _periodCollection.RemoveAt(PeriodCollection.Count - 1);
                DrawCard(PeriodCollection.Count - 1, IndexComponent);
            }
            EndsOrActive = true;
            Refresh();
        }

        public ICommand RefreshComand { get; set; }

        /// <summary>
        /// Обновить
        /// </summary>
        public void Refresh()
        {
            // With no peaks there is nothing to rebuild, and the periods stay as they are.
            if (AllPeaksCollections.Count < 1)
            {
                return;
            }

            // Manually entered periods are data in their own right, so they are only redrawn,
            // never rebuilt.
            if (ManualInput)
            {
                DrawCard(0, 0);
                return;
            }

            // The count is read before clearing, so the same number of periods is rebuilt, each
            // from index 0 upward and appended while IsAddingPeriod is raised.
            int period = PeriodCollection.Count;
            PeriodCollection.Clear();
            IsAddingPeriod = true;
            for (int d = 0; d < period; d++)
            {
                CreationPeriod(d, false);
            }
            IsAddingPeriod = false;
            DrawCard(0, 0);
        }

        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Сохранить методику
        /// </summary>
        public void Save()
        {
            try
            {
                // AnalyticPath returning an empty string means the dialog starts in the
                // application folder; otherwise it starts in the ShewhartCharts subfolder.
                string analyticPath = AnalyticPath(false);
                string path = analyticPath.Equals("") ? AppDomain.CurrentDomain.BaseDirectory : analyticPath + "\\ShewhartCharts";

                var saveDialog = new Microsoft.Win32.SaveFileDialog { InitialDirectory = path, Filter = "Method file (*.mef)|*.mef", AddExtension = true, RestoreDirectory = true };
                if (saveDialog.ShowDialog() == true)
                {
                    string fileName = saveDialog.FileName;

                    try
                    {
                        // Both XML parts are written to a folder under local application data
                        // first and then packed into the chosen file.
                        string tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Chromatec\\Shewhart\\";
                        if (!Directory.Exists(tempFolder))
                        {
                            Directory.CreateDirectory(tempFolder);
                        }
                        string pathFileMethod = tempFolder + "\\" + "_method.xml";
                        string pathFilePeriodCollection = tempFolder + "\\" + "_periods.xml";
                        FileInfo fileInfoMethod = new FileInfo(pathFileMethod);
                        FileInfo fileInfoPeriodCollection = new FileInfo(pathFilePeriodCollection);

                        //Save method file
                        CreateMethodFile(pathFileMethod);

                        //Save period file
                        var xmlSerializerCollection = new XmlSerializer(typeof(ObservableCollection<PeriodsCard>));
                        // Create truncates a _periods.xml left in the folder by an earlier save.
                        using (var fs = new FileStream(pathFilePeriodCollection, FileMode.Create))
                        {
                            xmlSerializerCollection.Serialize(fs, PeriodCollection);
                        }

                        // OpenFile uses only the file-name part of each entry name, so the folder
                        // stored with the added files does not matter when reading back.
                        using (ZipFile zip = new ZipFile())
                        {
                            zip.AddFile(pathFileMethod);
                            zip.AddFile(pathFilePeriodCollection);
                            zip.Save(fileName);
                        }
                        // The temporary files are deleted only after the zip is saved; if an error
                        // occurs they stay in the folder until the next save.
                        fileInfoMethod.Delete();
                        fileInfoPeriodCollection.Delete();
                        // The title shows the saved file name.
                        TitleName = Resources.ShewhartViewModel_TitleName + " " + Version + " - " + fileName;
                    }
                    catch (Exception e)
                    {
                        Logger.Write(e);
                        MessageBox.Show(e.Message, Resources.TitleMsg_Warning);
                    }
                }
            }
            catch(Exception e)
            {
                // Errors outside the inner try, such as from AnalyticPath or the dialog, are only
                // logged, with no message.
                Logger.Write(e);
            }
        }

        public ICommand OpenCommand { get; set; }

        /// <summary>
        /// Открыть сохраненную методику
        /// </summary>
        public void Open()
        {
            if (!LostDataSaveChanges())
                return;

            // The starting folder is chosen the same way as in Save.
            var path = AnalyticPath(false) == "" ? AppDomain.CurrentDomain.BaseDirectory : AnalyticPath(false) + "\\ShewhartCharts";
            var dialog = new Microsoft.Win32.OpenFileDialog { InitialDirectory = path, Filter = "Method file (*.mef)|*.mef", RestoreDirectory = true };
            if(dialog.ShowDialog() == true)
            {
                // The collections are cleared before reading, so a file that fails to load leaves
                // the method empty.
                PeriodCollection.Clear();
                PeriodComponentCollection.Clear();
                ViewComponentsCollection.Clear();
                CheckedComponentCollection.Clear();
                SelectedComponents.Clear();
                AllPeaksCollections.Clear();
                SavedFilteredIndividualChroms.Clear();
                FilteredCheckableChromatograms.Clear();

                OpenFile(dialog.FileName);
            }
        }

        private void OpenFile(string fileName)
        {
            try
            {
                // The title shows the file name before reading, so it stays even when reading
                // fails.
                TitleName = Resources.ShewhartViewModel_TitleName + " " + Version + " - " + fileName;

                using (ZipFile zip = ZipFile.Read(fileName))
                {

                    foreach (ZipEntry e in zip)
                    {
                        // Each entry is extracted by file name into a fixed folder under
                        // ProgramData, which is created if needed, and any earlier file there is
                        // overwritten.
                        using (FileStream stream = File.Open(Directory.CreateDirectory(@"C:\ProgramData\Chromatec\Shewhart\").FullName + Path.GetFileName(e.FileName), FileMode.Create, FileAccess.Write))
                        {
                            e.Extract(stream);
                        }
                    }
                }

                // The extracted method file is read before the ManualInput branch below.
                OpenFileXml(@"C:\ProgramData\Chromatec\Shewhart\_method.xml");

                if (ManualInput)
                {
                    var xmlSerializer = new XmlSerializer(typeof(ObservableCollection<PeriodsCard>));
                    // If _periods.xml is missing, OpenOrCreate makes an empty file and Deserialize
                    // throws; the error is caught below and only logged.
                    using (var fs = new FileStream(@"C:\ProgramData\Chromatec\Shewhart\_periods.xml", FileMode.OpenOrCreate))
                    {
                        PeriodCollection = (ObservableCollection<PeriodsCard>)xmlSerializer.Deserialize(fs);
                    }
                    // The first period's components become the component list, and First throws if
                    // the file holds no periods.
                    PeriodComponentCollection = PeriodCollection.First().CardComponents;

                    foreach (var v in PeriodCollection)
                    {
                        foreach (var c in v.CardComponents)
                        {
                            foreach (var subGroup in c.SubgroupCollection)
                            {
                                foreach (var z in subGroup.WatchGroupCollection)
                                {
                                    // Each stored observation becomes a new Peaks holding only the
                                    // component name, concentration value and analysis date. This
                                    // makes AllPeaksCollections non-empty, so Refresh can redraw.
                                    AllPeaksCollections.Add(
                                        new Peaks
                                        {
                                            PeakData = new Peak
                                            {
                                                Name = c.ComponentName,
                                                Calculation = new PeakCalculation
                                                {
                                                    Concentration = new PeakConcentration
                                                    {
                                                        Value = z.PeakData.Calculation.Concentration.Value
                                                    }
                                                }
                                            },
                                            ChromatogramData = new Chromatogram
                                            {
                                                AnalyseDate = z.ChromatogramData.AnalyseDate,
                                                Sample = new ChromatogramSample
                                                {
                                                    Name = Resources.Entered_manually,
                                                    SamplingPlace = Resources.Entered_manually
                                                },
                                                User = Resources.Entered_manually
                                            }
                                        });
                                }
                            }                            
                        }
                    }
                    DrawCard(0, 0);
                }
                else
                {
                    // Project-based files are rebuilt from the project data; only CountPeriod is
                    // restored from the method file. Each period is appended, as in AddPeriod.
                    IsAddingPeriod = true;
                    // Each period is built and drawn in turn for component 0, so the last drawn is
                    // the last period.
                    for (int z = 0; z < CountPeriod; z++)
                    {
                        CreationPeriod(z, false);
                        // The unit is taken as in ConfirmComponent, before the passport is drawn.
                        if (PeriodCollection.Count > 0 && PeriodCollection[0].CardComponents[0].SubgroupCollection.Count > 0)
                            MeasurementUnit = PeriodCollection[0].CardComponents[0].SubgroupCollection.First().WatchGroupCollection.First().PeakData.Concentration.Unit;
                        DrawCard(z, 0);
                    }
                    IsAddingPeriod = false;
                }

            }
            catch (Exception e)
            {
                Logger.Write(e);
            }
        }

        public ICommand SelectionComponentCommand { get; set; }

        public void HandleSelectionComponentEvent(object value)
        {
            try
            {
                if (value != null)
                {
                    // A value that is not a CardTable makes the cast throw, and the error is only
                    // logged. The component is matched by name within the current period, the last
                    // match wins, and without a match IndexComponent stays unchanged.
                    CardTable item = (CardTable)value;
                    for (int c = 0; c < PeriodCollection[IndexPeriod].CardComponents.Count; c++)
                    {
                        if (item.ComponentName == PeriodCollection[IndexPeriod].CardComponents[c].ComponentName)
                            IndexComponent = c;
                    }
                    DrawCard(IndexPeriod, IndexComponent);
                }
            }
            catch (Exception e)
            {
                Logger.Write(e);
            }
        }

        public ICommand SelectionPeriodCommand { get; set; }

        public void HandleSelectionPeriodEvent(object value)
        {
            if (value != null)
            {
                // The period is matched by PeriodName; the last match wins, and without a match
                // IndexPeriod stays unchanged.
                PeriodsCard item = (PeriodsCard)value;
                for (int c = 0; c < PeriodCollection.Count; c++)
                {
                    if (item.PeriodName == PeriodCollection[c].PeriodName)
                        IndexPeriod = c;
                }
                DrawCard(IndexPeriod, IndexComponent);
            }
        }

        private void GenerateGraduirAllPeaksCollection()
        {
            // Manually entered peaks have no calibration, so the filter is skipped for them.
            if (ManualInput)
                return;

            // nPeaks collects the polynomial-calibrated peaks once each.
            ObservableCollection<Peaks> nPeaks = new ObservableCollection<Peaks>();
            foreach (var peaks in AllPeaksCollections)
            {
                // GetType equality keeps only peaks whose calibration is exactly
                // PolynomialCalibrationFunction; derived types and average functions are dropped.
                if (peaks.PeakData.CalibrationFunc.GetType() == typeof(PolynomialCalibrationFunction))
                {
                    nPeaks.Add(peaks);
                }
            }
            AllPeaksCollections.Clear();
            // The property receives a new collection instance, while the old one is left cleared.
            AllPeaksCollections = new ObservableCollection<Peaks>(nPeaks);
        }

        public ICommand SelectionTypeCartCommand { get; set; }

        public void HandleSelectionTypeCartEvent(object value)
        {
            // Plots are cleared first, because the card type changes what DrawCard will render.
            ClearGraphics();

            // Если выбран другой режим отображения методики, перечитываем хроматограммы для получения информации о пиках
            if (OldTypeCart != 2 && TypeCartId == 2)
            { 
                // Switching to type 2 reloads the project only in the two calibration modes, and
                // switching away from type 2 always reloads it.
                if(ImportValue == ValueImport.GraduirChrom || ImportValue == ValueImport.GraduirMet )
                    SelectionProjectThread();
            }
            else if(OldTypeCart == 2 && TypeCartId !=2)
            {
                SelectionProjectThread();
            }
                

            // The current type is stored after the comparison, so the next switch is compared with
            // this one.
            _oldTypeCart = TypeCartId;

            // Types 1, 2 and 4 use a watch number of 1, and all other types use 2.
            if(TypeCartId == 4 || TypeCartId == 1 || TypeCartId == 2)
            {
                WatchNumber = 1;
            }
            else
            {
                WatchNumber = 2;
            }

            if (TypeCartId == 2)
            {
                Deviation = 30;
            }

            // Every type change resets AnalysedWatchNumber to 10.
            AnalysedWatchNumber = 10;
        }

        public ICommand SelectionGroupingCommand { get; set; }

        public void HandleSelectionGrouping(object value)
        {
            // Convert.ToInt32 gives 0 for null and throws on text that is not a number.
            WatchNumber = Convert.ToInt32(value);
        }

        public ICommand ConfirmComponentCommand { get; set; }

        /// <summary>
        /// Подтвердить компоненты 
        /// </summary>
        public void ConfirmComponent()
        {
            // Periods are cleared before validation, so a rejected confirm still leaves no
            // periods.
            PeriodCollection.Clear();

            IndexComponent = 0;

            if (ViewComponentsCollection.Count(viewComponent => viewComponent.CheckedComponent) < 1)
            {
                MessageBox.Show(Resources.Msg_NotSelectedComponent);
            }
            else
            {
                // After CreateNewMethod TypeCartId is -1, so a type must be picked first.
                if (TypeCartId < 0)
                {
                    MessageBox.Show(Resources.Msg_TypeCartNotSpecified);
                    return;
                }
                if (TypeCartId > 3) // Х_s, где нужна еще выборка карты Х или R
                {
                    if (!CartX && !CartR)
                    {
                        MessageBox.Show(Resources.Msg_TypeCartNotSpecified);
                        return;
                    }  
                }


                // The first period is built, and the measurement unit is taken from the first
                // observation of its first component's first subgroup. It is drawn only when that
                // subgroup exists.
                CreationPeriod(0, false);
                IndexComponent = 0;

                if (PeriodCollection.Count > 0 && PeriodCollection[0].CardComponents[IndexComponent].SubgroupCollection.Count > 0)
                {
                    MeasurementUnit = PeriodCollection[0].CardComponents[IndexComponent].SubgroupCollection.First().WatchGroupCollection.First().PeakData.Concentration.Unit;
                    DrawCard(0, 0);
                }

                // Type 1 gets a second period right away.
                if (TypeCartId == 1)
                {
                    AddPeriod();
                }
            }

            // This block is outside the else, so it runs even after the no-component message.
            // Unless NotLimit is set, periods keep being added until AddPeriod's work clears
            // EndsOrActive.
            if (!NotLimit)
            {
                while (EndsOrActive)
                {
                    AddPeriod();
                }
            }

        }

        private void SortComponents()
        {
            // Components are ordered by ComponentName using the culture-sensitive string
            // comparison of CompareTo.
            var sortList = PeriodComponentCollection.ToList();
            // PeriodComponentCollection is refilled from the sorted copy.
            sortList.Sort((a, b) => a.ComponentName.CompareTo(b.ComponentName));
            PeriodComponentCollection.Clear();
            foreach (var component in sortList)
            {
                PeriodComponentCollection.Add(component);
            }
        }
        #endregion
    }
}
