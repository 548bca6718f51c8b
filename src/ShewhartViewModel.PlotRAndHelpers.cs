/*
 * Builds the OxyPlot model for the R chart, exposes the bindable view-model state, and handles the
 * startup arguments, the help launch, opening a measurement in an external analysis program, and
 * project reloading. SetupPlotModelR reads the already computed PointsR, CentralPointsR,
 * UclPointsR, LclPointsR, UWarningLineR and LWarningLineR lists. It rebuilds axes, series and text
 * labels from scratch on every call, then redraws. Most properties store a backing field and raise
 * OnPropertyChanged so the view refreshes. The help and analysis launchers read program paths from
 * the local-machine registry, and any exception they raise is only logged.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Rennodex.Chromatogram.Project;
using Microsoft.Win32;
using ShewhartControlCards.HelperClasses;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace ShewhartControlCards
{
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {

        /// <summary>
        /// Rebuilds the whole R chart from the current point lists. CentralPointsR, UclPointsR,
        /// LclPointsR, UWarningLineR and LWarningLineR must each hold at least one point, since
        /// their first element is read with [0] or First() and empty lists throw here.
        /// </summary>
        private void SetupPlotModelR()
        {
            // Clearing first lets repeated calls replace the chart rather than stack duplicate
            // axes, series and labels. It also makes the bottom axis added next Axes[0] and the
            // left axis Axes[1].
            OxyPlotModelR.Axes.Clear();
            OxyPlotModelR.Series.Clear();
            OxyPlotModelR.Annotations.Clear();
            OxyPlotModelR.LegendTitle = LegendTitleR;
            OxyPlotModelR.LegendOrientation = LegendOrientation.Horizontal;
            OxyPlotModelR.LegendPlacement = LegendPlacement.Outside;
            OxyPlotModelR.LegendPosition = LegendPosition.RightTop;
            OxyPlotModelR.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            OxyPlotModelR.LegendBorder = OxyColors.Black;
            OxyPlotModelR.IsLegendVisible = ShowLegendProp;
            // The X axis either shows dates (PointsByDateProp) or plain measurement indices. The
            // index axis reaches 0.9 past the last point so the last marker and its text labels
            // are not clipped.
            if (PointsByDateProp)
            {
                OxyPlotModelR.Axes.Add(new DateTimeAxis
                {
                    MajorGridlineStyle = GridLine,
                    Position = AxisPosition.Bottom,
                    StringFormat = "yyyy-MM-dd\nHH:mm:ss",
                    IntervalType = DateTimeIntervalType.Days,
                    IntervalLength = IntervalLengthPlot,
                    Title = Properties.Resources.SetupPlotModel_Title_Date,
                    AxisTitleDistance = 0.2,
                });
            }
            else
            {
                OxyPlotModelR.Axes.Add(new LinearAxis
                {
                    MajorGridlineStyle = GridLine,
                    Position = AxisPosition.Bottom,
                    AxisTitleDistance = 0.2,
                    Maximum = PointsR.Count + 0.9,
                    Minimum = 0.5,
                });
                // The absolute limits bound panning and zooming on the index axis. For example,
                // with 10 points the axis may not move past 10.9.
                OxyPlotModelR.Axes[0].AbsoluteMinimum = 0.9;
                OxyPlotModelR.Axes[0].AbsoluteMaximum = PointsR.Count + 0.9;
            }

            // The Y range must show every point and both control limits. Points above UCL raise
            // the top of the range; if none exceed it, the range stops at UCL. For example, with
            // UCL 5 and points up to 7, maxValue is 7.
            var maxValues =
                PointsR.Where(p => p.Y > UclPointsR[0].Y);
            double maxValue = maxValues.Count() > 0
                ? maxValues.Max(p => p.Y)
                : UclPointsR[0].Y;

            // Points below LCL extend the bottom of the range in the same way; otherwise the range
            // stops at LCL.
            var minValues =
                PointsR.Where(p => p.Y < LclPointsR[0].Y);
            double minValue = minValues.Count() > 0
                ? minValues.Min(p => p.Y)
                : LclPointsR[0].Y;


            // A 10% margin is added on both sides. For example, with LCL 0 and maxValue 7 the
            // margin is 0.7, so the axis spans -0.7 to 7.7.
            double diffPoints = (maxValue - minValue) * 0.1;

            OxyPlotModelR.Axes.Add(new LinearAxis
            {
                MajorGridlineStyle = GridLine,
                Position = AxisPosition.Left,
                Title = RHeader,
                AxisTitleDistance = 0.5,
                TitleFontSize = 14,
            });

            // задаем минимальное, максимальное значение
            // если задать при создании, то будет ограничение при прокручивании и масштабировании графиков
            OxyPlotModelR.Axes[1].AbsoluteMinimum = 0 - diffPoints;

            OxyPlotModelR.Axes[1].Minimum = minValue - diffPoints;
            OxyPlotModelR.Axes[1].Maximum = maxValue + diffPoints;

            // The data series has no Title, so OxyPlot leaves it out of the legend. Only the
            // reference lines below show up there, each with its value rounded to RoundProp
            // decimals.
            var seriesPointsR = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 0, 150),
                MarkerSize = 4,
                MarkerType = MarkerType.Cross,
                MarkerStroke = OxyColor.FromRgb(0, 0, 0),
                MarkerFill = OxyColor.FromRgb(255, 255, 0)
            };

            // The CL, UCL, LCL, Uw and Lw legend titles read only the first point of each line.
            // The lines are expected to be horizontal, with the same Y at every point.
            var centerLineR = new LineSeries
            {
                Title = "CL=" + Math.Round(CentralPointsR[0].Y, RoundProp),
                Color = OxyColor.FromRgb(0, 0, 0),
                LineStyle = LineStyle.Dot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            var upperLineR = new LineSeries
            {
                Title = "UCL=" + Math.Round(UclPointsR[0].Y, RoundProp),
                Color = OxyColor.FromRgb(150, 0, 0),
                LineStyle = LineStyle.LongDash,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2
            };

            var lowerLineR = new LineSeries
            {
                Title = "LCL=" + Math.Round(LclPointsR[0].Y, RoundProp),
                Color = OxyColor.FromRgb(150, 0, 0),
                LineStyle = LineStyle.LongDash,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2
            };

            var warningLineR = new LineSeries
            {

                Title = "Uw=" + Math.Round(UWarningLineR[0].Y, RoundProp),
                Color = OxyColor.FromRgb(0, 100, 0),
                LineStyle = LineStyle.DashDotDot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2
            };

            var lowWarningLineR = new LineSeries
            {
                Title = "Lw=" + Math.Round(LWarningLineR[0].Y, RoundProp),
                Color = OxyColor.FromRgb(0, 100, 0),
                LineStyle = LineStyle.DashDotDot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2
            };

            // Each series copies the DataPoint values from its source list. Later changes to the
            // lists do not reach the chart until this method runs again.
            foreach (var dataPoint in PointsR)
            {
                seriesPointsR.Points.Add(dataPoint);
            }
            foreach (var dataPoint in CentralPointsR)
            {
                centerLineR.Points.Add(dataPoint);
            }
            // The label sits 0.1 units right of the line's last point, vertically centred on it,
            // so it reads as a tag at the line's end.
            if (CentralPointsR.First().Y != 0) //убираю текст если нет цвета линии в легенде
            {
                OxyPlotModelR.Annotations.Add(new TextAnnotation
                {
                    Text = "CL",
                    TextPosition = new DataPoint(CentralPointsR.LastOrDefault().X + 0.1,
                        CentralPointsR.LastOrDefault().Y),
                    TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0,
                });
            }


            foreach (var dataPoint in UclPointsR)
            {
                upperLineR.Points.Add(dataPoint);
            }
            if (UclPointsR.First().Y != 0) //убираю текст если нет цвета линии в легенде
            {
                OxyPlotModelR.Annotations.Add(new TextAnnotation
                {
                    Text = "UCL",
                    TextPosition = new DataPoint(UclPointsR.LastOrDefault().X + 0.1,
                        UclPointsR.LastOrDefault().Y),
                    TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0,
                });
            }

            foreach (var dataPoint in LclPointsR)
            {
                lowerLineR.Points.Add(dataPoint);
            }
            // Unlike the CL, UCL and warning labels, the LCL label is added even when the LCL
            // value is 0.
            OxyPlotModelR.Annotations.Add(new TextAnnotation
            {
                Text = "LCL",
                TextPosition = new DataPoint(LclPointsR.LastOrDefault().X + 0.1,
                        LclPointsR.LastOrDefault().Y),
                TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
                Font = "Times New Roman",
                FontSize = 12,
                TextColor = OxyColors.Black,
                StrokeThickness = 0,
            });

            foreach (var linePoint in UWarningLineR)
            {
                warningLineR.Points.Add(linePoint);
            }
            if (UWarningLineR.First().Y != 0) //убираю текст если нет цвета линии в легенде
            {
                OxyPlotModelR.Annotations.Add(new TextAnnotation
                {
                    Text = "Uw",
                    TextPosition = new DataPoint(UWarningLineR.LastOrDefault().X + 0.1,
                        UWarningLineR.LastOrDefault().Y),
                    TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0,
                });
            }

            foreach (var linePoint in LWarningLineR)
            {
                lowWarningLineR.Points.Add(linePoint);
            }
            if (LWarningLineR.First().Y != 0) //убираю текст если нет цвета линии в легенде
            {
                OxyPlotModelR.Annotations.Add(new TextAnnotation
                {
                    Text = "Lw",
                    TextPosition = new DataPoint(LWarningLineR.LastOrDefault().X + 0.1,
                        LWarningLineR.LastOrDefault().Y),
                    TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0,
                });
            }

            // Series are drawn and listed in the legend in the order they are added. The data
            // points come first, so the reference lines are drawn on top of them.
            OxyPlotModelR.Series.Add(seriesPointsR);
            OxyPlotModelR.Series.Add(centerLineR);
            OxyPlotModelR.Series.Add(upperLineR);
            OxyPlotModelR.Series.Add(lowerLineR);
            OxyPlotModelR.Series.Add(warningLineR);
            OxyPlotModelR.Series.Add(lowWarningLineR);

            // Passing true makes OxyPlot re-read series data before redrawing. Without it the
            // newly filled series would not be shown.
            OxyPlotModelR.InvalidatePlot(true);

        }

        #region PublicProperty

        //Название компонента 
        public string TitleName
        {
            get
            {
                return _titleName;
            }
            set
            {
                _titleName = value;
                OnPropertyChanged("TitleName");
            }
        }

        //Индекс выбранного компонента
        public int IndexComponent
        {
            get { return _indexComponent; }
            set
            {
                _indexComponent = value;
                OnPropertyChanged("IndexComponent");
            }
        }

        public int IndexPeriod
        {
            get { return _indexPeriod; }
            set
            {
                _indexPeriod = value;
                OnPropertyChanged("IndexPeriod");
            }
        }

        //Количество карт (например 'C2H2' + 'C2H4' = 2  карты)
        public int CountPeriod
        {
            get { return _countPeriod; }
            set
            {
                _countPeriod = value;
                OnPropertyChanged("CountPeriod");
            }
        }

        //Максимальный размер подгруппы
        public int SubGroupValue
        {
            // A stored 0, the default for an unset field, reads back as 20. The maximum subgroup
            // size therefore never comes out as 0.
            get
            {
                if (_subGroupValue == 0)
                    return 20;

                return _subGroupValue;
            }
            set
            {
                _subGroupValue = value;
                OnPropertyChanged("SubGroupValue");
            }
        }

        //Количество измерений всех хроматограмм 
        public int WatchNumber
        {
            get { return _watchNumber; }
            set
            {
                _watchNumber = value;
                OnPropertyChanged("WatchNumber");
            }
        }

        //Количество подгрупп
        public int AnalysedWatchNumber
        {
            get { return _analysedWatchNumber; }
            set
            {
                _analysedWatchNumber = value;
                OnPropertyChanged("AnalysedWatchNumber");
            }
        }

        //Свойство отвечает за выделение чекобоксов для каждого компонента
        public bool AllSelected
        {
            // Setting this pushes the value to every item's CheckedComponent. It does not raise a
            // change notification for AllSelected itself.
            get
            {
                return _allSelected;
            }
            //Прокидывется метод для каждого чекбокса
            set
            {
                _allSelected = value;
                ViewComponentsCollection.ToList().ForEach(x => x.CheckedComponent = value);
            }
        }
        /// <summary>
        /// Ticks or clears CheckedUser on every entry in OperatorsList. Like AllSelected, it raises
        /// no notification for itself.
        /// </summary>
        public bool AllSelectedUser
        {
            get
            {
                return _allSelectedUser;
            }
            //Прокидывется метод для каждого чекбокса
            set
            {
                _allSelectedUser = value;
                OperatorsList.ToList().ForEach(x => x.CheckedUser = value);
            }
        }
        //Свойство отвечает за выделение чекобоксов для каждого критерия
        public bool AllCriterionSelected
        {
            // Ticks or clears IsChecked on every criterion in Criterions. No notification is
            // raised for AllCriterionSelected.
            get
            {
                return _allCriterionSelected;
            }
            //Прокидывется метод для каждого чекбокса
            set
            {
                _allCriterionSelected = value;
                Criterions.ToList().ForEach(x => x.IsChecked = value);
            }
        }

        //Название выбранного компонента (для X карты)
        public string XHeader
        {
            get { return _xHeader; }
            set
            {
                _xHeader = value;
                OnPropertyChanged("XHeader");
            }
        }

        //Название выбранного компонента (для R карты)
        public string RHeader
        {
            get { return _rHeader; }
            set
            {
                _rHeader = value;
                OnPropertyChanged("RHeader");
            }
        }

        //Название
        public string CriterionsHeaderX
        {
            // The getter rebuilds the text from the resource prefix and XHeader and overwrites the
            // backing field on each read. A value assigned through the setter is replaced at the
            // next read.
            get { return _criterionsHeaderX = Properties.Resources.CriterionsHeader_SpecialReasons + XHeader; }
            set
            {
                _criterionsHeaderX = value;
                OnPropertyChanged("CriterionsHeaderX");
            }
        }

        //Название
        public string CriterionsHeaderR
        {
            // Same as CriterionsHeaderX, built from RHeader. The stored value always reflects the
            // current RHeader when read.
            get { return _criterionsHeaderR = Properties.Resources.CriterionsHeader_SpecialReasons + RHeader; }
            set
            {
                _criterionsHeaderR = value;
                OnPropertyChanged("CriterionsHeaderR");
            }
        }

        public bool EndsOrActive
        {
            get { return _endsOrActive; }
            set
            {
                _endsOrActive = value;
                OnPropertyChanged("EndsOrActive");
            }
        }

        //Вся информация
        public string OutputText
        {
            get { return _outputText; }
            set
            {
                _outputText = value;
                OnPropertyChanged("OutputText");
            }
        }

        //Заключение по карте
        public string ResultCart
        {
            get { return _resultCart; }
            set
            {
                _resultCart = value;
                OnPropertyChanged("ResultCart");
            }
        }

        //Цвет заключения
        public Brush OutputColor
        {
            get { return _outputColor; }
            set
            {
                _outputColor = value;
                OnPropertyChanged("OutputColor");
            }
        }

        //Занимаемое положение Х карты (в строчках таблицы)
        public int XSpanRow
        {
            get { return _xSpanRow; }
            set
            {
                _xSpanRow = value;
                OnPropertyChanged("XSpanRow");
            }
        }

        //Занимаемое положение R карты (в строчках таблицы)
        public int RSpanRow
        {
            get { return _rSpanRow; }
            set
            {
                _rSpanRow = value;
                OnPropertyChanged("RSpanRow");
            }
        }

        //Строка таблицы, в которой расположена R карта
        public int RGridRow
        {
            get { return _rGridRow; }
            set
            {
                _rGridRow = value;
                OnPropertyChanged("RGridRow");
            }
        }

        //Видимость графика Х-карты
        public Visibility XPlotVisibility
        {
            get { return _xPlotVisibility; }
            set
            {
                _xPlotVisibility = value;
                OnPropertyChanged("XPlotVisibility");
            }
        }

        //Видимость графика R-карты
        public Visibility RPlotVisibility
        {
            get { return _rPlotVisibility; }
            set
            {
                _rPlotVisibility = value;
                OnPropertyChanged("RPlotVisibility");
            }
        }

        //Выбранная подгруппа в Xaml комбобоксе
        public int SelectedSubGroup
        {
            get
            {
                return _selectedSubGroup;
            }
            set
            {
                _selectedSubGroup = value;
                OnPropertyChanged("SelectedSubGroup");
            }
        }

        /// <summary>
        /// A null assignment is stored as an empty string, so bindings and string joins never see
        /// null here.
        /// </summary>
        public string MeasurementUnit
        {
            get { return _measurementUnit; }
            set
            {
                if (value == null)
                {
                    _measurementUnit = "";
                }
                else
                {
                    _measurementUnit = value;
                }
                OnPropertyChanged("MeasurementUnit");
            }
        }

        public bool IsEnabledNewComponent
        {
            get { return _isEnabledNewComponent; }
            set
            {
                _isEnabledNewComponent = value;
                OnPropertyChanged("IsEnabledNewComponent");
            }
        }

        //Текст для добавления в лог файл
        public string LogText
        {
            get { return _logText; }
            set
            {
                _logText = value;
                OnPropertyChanged("LogText");
            }
        }

        public int SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                OnPropertyChanged("SelectedTab");
            }
        }
        /// <summary>
        /// Rsd and PeriodAvgX are auto-properties with no change notification. Bound views do not
        /// refresh when they are set.
        /// </summary>
        public double Rsd { get; set; }
        public double PeriodAvgX { get; set; }
        #endregion
        /// <summary>
        /// метод позволяет открыть файл карты из проводника приложения без
        /// выбора файл - ассоциация приложения с файлом
        /// </summary>
        private void AssociatedFile()
        {
            // GetCommandLineArgs puts the executable path at index 0, so _args[1] is the first
            // user argument. Only that argument is examined; any after it are ignored.
            _args = Environment.GetCommandLineArgs();
            if (_args.Count() >= 2 && _args[1] != null && _args[1] != "")
            {
                // "/rus" and "/eng" switch the current thread's UI and formatting culture.
                // Resource strings and number and date formats looked up afterwards on this thread
                // follow the new culture.
                if (_args[1].Equals("/rus"))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ru-RU");
                    Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("ru-RU");
                }
                else if (_args[1].Equals("/eng"))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
                    Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
                }
                else
                {
                    // Any other first argument is treated as the path of a card file to open. This
                    // is how a file opened from the file explorer is passed in.
                    OpenFile(_args[1]);
                }
            }
        }


        /// <summary>
        /// Вызов вспомогательных команд - открытие HELP приложения
        /// выполняется метод ShowHelp 
        /// </summary>
        #region Helper

        public ICommand HelpShowCommand { get; set; }
        public void ShowHelp()
        {
            try
            {

                // On a 64-bit system the key is read from the Wow6432Node branch, where 32-bit
                // programs are registered. If the key is missing the path stays empty and
                // process.Start throws. If the AppProgram value is missing, ToString on null
                // throws. Both cases end in the catch block and are only logged.
                var appProgramPath = "";
                using var registryKey = Registry.LocalMachine.OpenSubKey((Environment.Is64BitOperatingSystem ? "SOFTWARE\\Wow6432Node\\Rennodex\\Browser" : "SOFTWARE\\Rennodex\\Browser"));
                if (registryKey != null)
                    appProgramPath = registryKey.GetValue("AppProgram").ToString();

                // The "/Shewhart" argument is passed to the help program.
                var process = new Process { StartInfo = { FileName = appProgramPath, Arguments = "/Shewhart" } };
                process.Start();
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
        }

        /// <summary>
        /// Вызов программы Аналитик
        /// выполняется метод OpenChromatogramInAnalytic
        /// </summary>
        public ICommand OpenChromatogramInAnalyticCommand { get; set; }
        public void OpenChromatogramInAnalytic()
        {
            try
            {
                // The measurement to open is the first entry of the selected subgroup, in the
                // selected component of the selected period. An index out of range or an empty
                // group throws and is only logged.
                var statusChrom = PeriodCollection[IndexPeriod].CardComponents[IndexComponent].SubgroupCollection[SelectedSubGroup].WatchGroupCollection.First().ChromatogramData;
                var chrPath = statusChrom.Provider;

                var component = RegistryHelper.GetRegistryValue("Rennodex\\Analytic30", "Data");
                var pathAnalytic = RegistryHelper.GetRegistryValue("Rennodex\\Analytic31", "Path");

                // With UseShellExecute false, FileName must be an executable, here the analysis
                // program path read from the registry.
                var startInfo = new ProcessStartInfo
                {
                    FileName = pathAnalytic,
                    UseShellExecute = false
                };

                // When the measurement names a source file, that file is opened where it lies
                // inside the project folder; otherwise the file of that name inside the
                // project's .chromatograms folder is opened.
                if (!String.IsNullOrEmpty(chrPath))
                {
                    // The name after the last backslash is joined to the project's .chromatograms
                    // folder. For example, "D:\data\run1.chrx" becomes
                    // "<ProjectPath>\.chromatograms\run1.chrx".
                    var chromPath = Path.Combine(ProjectPath, ".chromatograms", chrPath.Substring(chrPath.LastIndexOf("\\") + 1));
                    // The path is wrapped in quotes so that spaces in folder names do not split it
                    // into several arguments.
                    startInfo.Arguments = chrPath.StartsWith(ProjectPath) ?
                        "\"" + chrPath + "\"" :
                        "\"" + chromPath + "\"";

                }
                else
                {
                    // Without a source path, the file name is rebuilt from the analysis time.
                    // Hyphens replace colons in the time part because colons are not allowed in
                    // Windows file names.
                    var chromName = statusChrom.AnalyseDate.ToString("yyyy-MM-dd HH-mm-ss");
                    var chromPath = Path.Combine(ProjectPath, ".chromatograms", chromName + ".chrx");
                    startInfo.Arguments = "\"" + chromPath + "\"";
                }

                Process.Start(startInfo);

            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
        }


        /// <summary>
        /// Returns the "Path" value when pathOrData is true and the "Data" value when false, from
        /// the same registry key. It returns an empty string when the key is missing or reading
        /// fails; a missing value throws inside the try and is logged.
        /// </summary>
        private string AnalyticPath(bool pathOrData)
        {
            var pathAnalytic = "";
            try
            {
                using var registryKey = Registry.LocalMachine.OpenSubKey((Environment.Is64BitOperatingSystem ? "SOFTWARE\\Wow6432Node\\Rennodex\\Analytic30" : "SOFTWARE\\Rennodex\\Analytic30"));
                if (pathOrData == true)
                {
                    if (registryKey != null)
                        pathAnalytic = registryKey.GetValue("Path").ToString();
                }
                else
                {
                    if (registryKey != null)
                        pathAnalytic = registryKey.GetValue("Data").ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
            return pathAnalytic;
        }

        /// <summary>
        /// метод позволяет открыть файл проекта
        /// </summary>
        public ICommand SelectionProjectCommand { get; set; }
        public void SelectionProject()
        {
            // An empty or null result, as when the dialog is closed without a choice, keeps the
            // current ProjectPath.
            var path = ProjectManager.ShowSelectProjectDialog(null, null);
            ProjectPath = string.IsNullOrEmpty(path) ? ProjectPath : path;
            // All project-derived collections are cleared even when the path did not change.
            // SelectionProjectThread then rebuilds them, so the current project is reloaded from
            // scratch in that case.
            AllChromatogramsProject.Clear();
            PeriodCollection.Clear();
            AllPeaksCollections.Clear();
            ViewComponentsCollection.Clear();
            SelectedComponents.Clear();
            PeriodComponentCollection.Clear();
            SubGroups.Clear();
            ChromatogramsFileList.Clear();
            MethodsFileList.Clear();
            CheckedViewComponent.Clear();

            //Обработка загрузки проекта
            SelectionProjectThread();
        }
        #endregion

    }
}
