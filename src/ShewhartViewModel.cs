/*
 * Keeps the bindable state and commands behind a Shewhart control-chart window, and draws the X
 * chart with OxyPlot. The constructor creates every collection empty, builds the eight criterion
 * entries and the eight card-type names, loads factor tables for subgroup sizes 2 to 25, sets
 * defaults, wires each RelayCommand to a handler, and finally calls AssociatedFile. Properties
 * store a field and raise a change notice through the base class so bound controls refresh.
 * SetupPlotModelX reads the point and limit-line collections, so they must be filled before it
 * runs; it then rebuilds OxyPlotModelX's axes, series and text labels from scratch.
 */
namespace ShewhartControlCards
{
    using OxyPlot;
    using OxyPlot.Annotations;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using ShewhartControlCards.HelperClasses;
    using ShewhartControlCards.ManualInput;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using ShewhartControlCards.Properties;

    /// <summary>
    /// The Shewhart view model.
    /// </summary>
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        #region Fields
        /// <summary>
        /// Backing fields for the properties below; writes that go through a property setter raise
        /// a change notice, while direct writes to a field do not.
        /// </summary>
        private string _titleName;
        private int _indexComponent;
        private int _indexPeriod;
        private int _countPeriod;
        private int _subGroupValue;
        private int _watchNumber;
        private int _analysedWatchNumber;
        private bool _allSelected;
        private bool _allSelectedUser;
        private bool _allCriterionSelected;
        private string _xHeader;
        private string _rHeader;
        private string _criterionsHeaderX;
        private string _criterionsHeaderR;
        private bool _endsOrActive;
        private string _outputText;
        private string _resultCart;
        private System.Windows.Media.Brush _outputColor;
        private int _xSpanRow;
        private int _rSpanRow;
        private int _rGridRow;
        private System.Windows.Visibility _xPlotVisibility;
        private System.Windows.Visibility _rPlotVisibility;
        private int _selectedSubGroup;
        private string _measurementUnit;
        private bool _isEnabledNewComponent;
        private string _logText;
        private int _selectedTab;
        private bool _isAllSelectChromatogram;
        private bool _isIndividualSelectChromatogram;
        private string _insufficientData;
        private string _reportUrl;
        private string[] _args;
        private int _logCount;
        /// <summary>
        /// Only the read-only OldTypeCart property exposes this value, so bindings can read it but
        /// never set it.
        /// </summary>
        private int _oldTypeCart;
        /// <summary>
        /// Paired by index with _outputValue: entry i of the key list belongs with entry i of the
        /// value list, so both must keep the same length.
        /// </summary>
        private List<string> _outputKey;
        private List<string> _outputValue;
        /// <summary>
        /// Every collection field is created in the constructor, so it is non-null from then on
        /// unless a setter is handed null.
        /// </summary>
        private ObservableCollection<PeriodsCard> _periodCollection;
        private ObservableCollection<Peaks> _allPeaksCollections;
        private ObservableCollection<Rennodex.Chromatogram.Model.Chromatogram> _allChromatogramsProject;
        private ObservableCollection<Peaks> _checkedComponentCollection;
        private ObservableCollection<string> _selectedComponents;
        private ObservableCollection<string> _checkedUser;
        private ObservableCollection<Operator> _operatorsList;
        private ObservableCollection<PassportCart> _passCart;
        private ObservableCollection<PassportCart> _outputCart;
        private ObservableCollection<CardTable> _periodComponentCollection;
        private ObservableCollection<ViewComponent> _viewComponentsCollection;
        private ObservableCollection<string> _userFilterList;
        private ObservableCollection<string> _sampleNameFilterList;
        private ObservableCollection<string> _samplePlaceFilterList;
        private ObservableCollection<string> _methodFilterList;
        private ObservableCollection<CheckedCriterion> _criterions;
        private ObservableCollection<System.Windows.Controls.DataGridColumn> _dataGridColumns;
        private ObservableCollection<SubGroup> _subGroups;
        private List<string> _methodListDisplay;
        /// <summary>
        /// One plot model per chart. SetupPlotModelX changes the X model in place rather than
        /// assigning a new one, so anything bound to OxyPlotModelX keeps the same object.
        /// </summary>
        private PlotModel _oxyPlotModelX;
        private PlotModel _oxyPlotModelR;
        private bool _manualInput;
        private string _projectPath;
        /// <summary>
        /// Starts at -1 in the constructor, one below 0, the first card-type index in
        /// _methodListDisplay.
        /// </summary>
        private int _typeCartId;
        private ValueImport _importValue;
        private bool _cartX;
        private bool _cartR;
        private bool _notLimit;
        private int _deviation;
        private bool _considerProcess;
        private double _ltl;
        private double _utl;
        private bool _standartVal;
        private bool _dataCollection;
        private double _xType;
        private double _zeroR;
        private double _zeroMu;
        private int _orderGrouping;
        private int _dataGrouping;
        /// <summary>
        /// The four filter indexes start at -1, below every list index. Each one is paired with a
        /// matching ...FilterCheck flag, which starts false.
        /// </summary>
        private int _methodFilter;
        private int _sampleFilter;
        private int _userFilter;
        private int _placeFilter;
        private bool _methodFilterCheck;
        private bool _sampleFilterCheck;
        private bool _userFilterCheck;
        private bool _placeFilterCheck;
        private string _labProp;
        private bool _showLegendProp;
        private bool _pointsByDateProp;
        /// <summary>
        /// Number of decimal digits passed to Math.Round for the limit values shown in the legend;
        /// it defaults to 3.
        /// </summary>
        private int _roundProp;
        private bool _dateProp;
        private bool _numberProp;
        #endregion

        /// <summary>
        /// AssociatedFile is called last, after every collection, table, default and command has
        /// been set.
        /// </summary>
        public ShewhartViewModel()
        {
            // Collections start empty rather than null, so handlers and bindings can add items or
            // count them straight away.
            _periodCollection = new ObservableCollection<PeriodsCard>();
            _periodComponentCollection = new ObservableCollection<CardTable>();
            _allPeaksCollections = new ObservableCollection<Peaks>();
            _allChromatogramsProject = new ObservableCollection<Rennodex.Chromatogram.Model.Chromatogram>();
            _viewComponentsCollection = new ObservableCollection<ViewComponent>();
            CheckedViewComponent = new ObservableCollection<ViewComponent>();
            _checkedComponentCollection = new ObservableCollection<Peaks>();
            _selectedComponents = new ObservableCollection<string>();
            _checkedUser = new ObservableCollection<string>();
            _operatorsList = new ObservableCollection<Operator>();
            _userFilterList = new ObservableCollection<string>();
            _sampleNameFilterList = new ObservableCollection<string>();
            _samplePlaceFilterList = new ObservableCollection<string>();
            _methodFilterList = new ObservableCollection<string>();
            ChromatogramsFileList = new List<string>();
            MethodsFileList = new List<string>();
            MethodList = new List<string>();
            _dataGridColumns = new ObservableCollection<System.Windows.Controls.DataGridColumn>();
            _subGroups = new ObservableCollection<SubGroup>();
            _passCart = new ObservableCollection<PassportCart>();
            _outputCart = new ObservableCollection<PassportCart>();
            InputManualComponents = new ObservableCollection<InputManualComponent>();
            ReturnManualComponents = new ObservableCollection<InputManualComponent>();
            FilteredCheckableChromatograms = new List<Rennodex.Chromatogram.Model.Chromatogram>();
            SavedFilteredIndividualChroms = new List<string>();
            // CreateOutput fills rows 0-5 by index.
            _outputKey = Enumerable.Repeat("", 6).ToList();
            _outputValue = Enumerable.Repeat("", 6).ToList();

            // Правила 1-8 с теми же IdCriterion, что дают OneCriterion ... EightCriterion (по ним ищет Open).
            var criterionNames = new[]
            {
                Resources.NameCriterion_Criterion1, Resources.NameCriterion_Criterion2,
                Resources.NameCriterion_Criterion3, Resources.NameCriterion_Criterion4,
                Resources.NameCriterion_Criterion5, Resources.NameCriterion_Criterion6,
                Resources.NameCriterion_Criterion7, Resources.NameCriterion_Criterion8
            };
            _criterions = new ObservableCollection<CheckedCriterion>();
            // Resources.Txt_Criterion + (i + 1) appends the number to the text. The parentheses
            // make the addition happen first: for i = 0 the id ends in 1, and without them it
            // would end in "01". The last entry, i = 7, ends in 8.
            for (int i = 0; i < criterionNames.Length; i++)
            {
                _criterions.Add(new CheckedCriterion
                {
                    Criterion = new Criterion { IdCriterion = Resources.Txt_Criterion + (i + 1), NameCriterion = criterionNames[i] }
                });
            }

            // Названия типов карт в порядке CardType (0-7).
            _methodListDisplay = new List<string>
            {
                Resources.MethodListDisplay_GOST_30536_2013,
                Resources.MethodListDisplay_GOST_31371_1_2008,
                Resources.MethodListDisplay_GOST_31371_7_2008,
                Resources.MethodListDisplay_GOST_R_51698_2000,
                Resources.MethodListDisplay_Individual_Value,
                Resources.MethodListDisplay_Median_Magnitude,
                Resources.MethodListDisplay_Average_Magnitude,
                Resources.MethodListDisplay_Average_Deviation
            };
            // TypeCart is a new list copied from _methodListDisplay. Adding to or removing from
            // one list afterwards does not change the other.
            TypeCart = new List<string>(_methodListDisplay);

            // Both plot models and all sixteen point collections, eight for the X chart and eight
            // for R, start empty. SetupPlotModelX reads element [0] of the X limit collections, so
            // it cannot run until they hold points.
            _oxyPlotModelX = new PlotModel();
            _oxyPlotModelR = new PlotModel();
            Points = new ObservableCollection<DataPoint>();
            CentralPoints = new ObservableCollection<DataPoint>();
            UclPoints = new ObservableCollection<DataPoint>();
            LclPoints = new ObservableCollection<DataPoint>();
            UWarningLine = new ObservableCollection<DataPoint>();
            LWarningLine = new ObservableCollection<DataPoint>();
            BZoneUp = new ObservableCollection<DataPoint>();
            BZoneDown = new ObservableCollection<DataPoint>();
            PointsR = new ObservableCollection<DataPoint>();
            CentralPointsR = new ObservableCollection<DataPoint>();
            UclPointsR = new ObservableCollection<DataPoint>();
            LclPointsR = new ObservableCollection<DataPoint>();
            UWarningLineR = new ObservableCollection<DataPoint>();
            LWarningLineR = new ObservableCollection<DataPoint>();
            BZoneUpR = new ObservableCollection<DataPoint>();
            BZoneDownR = new ObservableCollection<DataPoint>();

            // Control chart factors for subgroup size n = 2..25, index n - 2: ISO 7870-2:2013, Table 2 (the
            // same figures as the ASTM table). CoefA1 is A = 3/sqrt(n), used with given standard values.
            // CoefA4 is the median chart factor: published values for n = 2..10; for n = 11..25, which the
            // tables do not give, it is computed the same way, as A2 * sqrt(n * Var(median)) for normal data.
            Coefd2 = new[]
            {
                1.128, 1.693, 2.059, 2.326, 2.534, 2.704, 2.847, 2.970, 3.078, 3.173, 3.258, 3.336,
                3.407, 3.472, 3.532, 3.588, 3.640, 3.689, 3.735, 3.778, 3.819, 3.858, 3.895, 3.931
            };
            // Like every factor table here it holds 24 entries, one per subgroup size from 2 to
            // 25. The index is n - 2, so n = 7 reads index 5 and gets 0.204. The first five
            // entries, for n = 2 to 6, are 0.
            CoefD1 = new[]
            {
                0, 0, 0, 0, 0, 0.204, 0.388, 0.547, 0.687, 0.811, 0.922, 1.025,
                1.118, 1.203, 1.282, 1.356, 1.424, 1.487, 1.549, 1.605, 1.659, 1.710, 1.759, 1.806
            };
            // For n = 5 the index is 3, which gives 4.918. The values rise with n, from 3.686 at n
            // = 2 to 6.056 at n = 25.
            CoefD2 = new[]
            {
                3.686, 4.358, 4.698, 4.918, 5.078, 5.204, 5.306, 5.393, 5.469, 5.535, 5.594, 5.647,
                5.696, 5.741, 5.782, 5.820, 5.856, 5.891, 5.921, 5.951, 5.979, 6.006, 6.031, 6.056
            };
            // Zero for n = 2 to 6, like CoefD1; the first non-zero entry is 0.076 at n = 7 (index
            // 5).
            CoefD3 = new[]
            {
                0, 0, 0, 0, 0, 0.076, 0.136, 0.184, 0.223, 0.256, 0.283, 0.307,
                0.328, 0.347, 0.363, 0.378, 0.391, 0.403, 0.415, 0.425, 0.434, 0.443, 0.451, 0.459
            };
            // Falls as n grows, from 3.267 at n = 2 to 1.541 at n = 25; n = 5 (index 3) gives
            // 2.114.
            CoefD4 = new[]
            {
                3.267, 2.574, 2.282, 2.114, 2.004, 1.924, 1.864, 1.816, 1.777, 1.744, 1.717, 1.693,
                1.672, 1.653, 1.637, 1.622, 1.608, 1.597, 1.585, 1.575, 1.566, 1.557, 1.548, 1.541
            };
            // The entries match 3/sqrt(n) to three places. n = 4 is index 2, and 3/2 gives 1.500.
            // n = 9 is index 7, and 3/3 gives 1.000.
            CoefA1 = new[]
            {
                2.121, 1.732, 1.500, 1.342, 1.225, 1.134, 1.061, 1.000, 0.949, 0.905, 0.866, 0.832,
                0.802, 0.775, 0.750, 0.728, 0.707, 0.688, 0.671, 0.655, 0.640, 0.626, 0.612, 0.600
            };
            // n = 5 (index 3) gives 0.577; the last entry, for n = 25, is 0.153.
            CoefA2 = new[]
            {
                1.880, 1.023, 0.729, 0.577, 0.483, 0.419, 0.373, 0.337, 0.308, 0.285, 0.266, 0.249,
                0.235, 0.223, 0.212, 0.203, 0.194, 0.187, 0.180, 0.173, 0.167, 0.162, 0.157, 0.153
            };
            CoefA3 = new[]
            {
                2.659, 1.954, 1.628, 1.427, 1.287, 1.182, 1.099, 1.032, 0.975, 0.927, 0.886, 0.850,
                0.817, 0.789, 0.763, 0.739, 0.718, 0.698, 0.680, 0.663, 0.647, 0.633, 0.619, 0.606
            };
            // The first entry equals CoefA2's 1.880, because for a subgroup of two the median is
            // the mean.
            CoefA4 = new[]
            {
                1.880, 1.187, 0.796, 0.691, 0.548, 0.508, 0.433, 0.412, 0.362, 0.350, 0.316, 0.307,
                0.281, 0.276, 0.255, 0.251, 0.235, 0.231, 0.218, 0.215, 0.204, 0.201, 0.192, 0.190
            };
            // Zero for n = 2 to 5; the first non-zero entry is 0.030 at n = 6 (index 4).
            CoefB3 = new[]
            {
                0, 0, 0, 0, 0.030, 0.118, 0.185, 0.239, 0.284, 0.321, 0.354, 0.382,
                0.406, 0.428, 0.448, 0.466, 0.482, 0.497, 0.510, 0.523, 0.534, 0.545, 0.555, 0.565
            };
            CoefB4 = new[]
            {
                3.267, 2.568, 2.266, 2.089, 1.970, 1.882, 1.815, 1.761, 1.716, 1.679, 1.646, 1.618,
                1.594, 1.572, 1.552, 1.534, 1.518, 1.503, 1.490, 1.477, 1.466, 1.455, 1.445, 1.435
            };
            // Zero for n = 2 to 5, like CoefB3; n = 6 gives 0.029.
            CoefB5 = new[]
            {
                0, 0, 0, 0, 0.029, 0.113, 0.179, 0.232, 0.276, 0.313, 0.346, 0.374,
                0.399, 0.421, 0.440, 0.458, 0.475, 0.490, 0.504, 0.516, 0.528, 0.539, 0.549, 0.559
            };
            // Falls from 2.606 at n = 2 to 1.420 at n = 25.
            CoefB6 = new[]
            {
                2.606, 2.276, 2.088, 1.964, 1.874, 1.806, 1.751, 1.707, 1.669, 1.637, 1.610, 1.585,
                1.563, 1.544, 1.526, 1.511, 1.496, 1.483, 1.470, 1.459, 1.448, 1.438, 1.429, 1.420
            };

            // -1 is the starting card-type id, below the first valid index 0.
            _typeCartId = -1;
            _watchNumber = 2;
            _analysedWatchNumber = 10;
            // All four filters start at -1, below any list index.
            _methodFilter = -1;
            _sampleFilter = -1;
            _userFilter = -1;
            _placeFilter = -1;
            _projectPath = "";
            // Dotted major gridlines. SetupPlotModelX applies this style to both the bottom and
            // the left axis.
            GridLine = LineStyle.Dot;
            // Used only by the date axis as its IntervalLength, which in OxyPlot is the target
            // screen distance between major ticks.
            IntervalLengthPlot = 60;
            // With 3 digits a legend value of 12.34567 is shown as 12.346.
            _roundProp = 3;
            // SetupPlotModelX copies this into IsLegendVisible each time it runs.
            _showLegendProp = true;
            AutoDateProp = true;
            ShowReportPreviewProp = true;
            _isEnabledNewComponent = true;
            _xSpanRow = 1;
            _rSpanRow = 1;
            _rGridRow = 1;
            // The executing assembly's version rendered as text in the four-part
            // major.minor.build.revision form.
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The window title is the resource text, a space, and then the version string.
            _titleName = Resources.ShewhartViewModel_TitleName + " " + Version;

            // Each RelayCommand wraps one handler method of this class. The property names,
            // including RefreshComand as spelled, are the names bindings must use.
            HelpShowCommand = new RelayCommand(ShowHelp);
            OpenChromatogramInAnalyticCommand = new RelayCommand(OpenChromatogramInAnalytic);
            SelectionProjectCommand = new RelayCommand(SelectionProject);
            CheckingChromatogramsCommand = new RelayCommand(CheckingChromatograms);
            ComponentCheckedCommand = new RelayCommand(ComponentCheckedEvent);
            ComponentUncheckedCommand = new RelayCommand(ComponentUncheckedEvent);
            CreateNewMethodCommand = new RelayCommand(CreateNewMethod);
            AddPeriodCommand = new RelayCommand(AddPeriod);
            DeletePeriodCommand = new RelayCommand(DeletePeriod);
            RefreshComand = new RelayCommand(Refresh);
            SaveCommand = new RelayCommand(Save);
            OpenCommand = new RelayCommand(Open);
            SelectionComponentCommand = new RelayCommand(HandleSelectionComponentEvent);
            SelectionPeriodCommand = new RelayCommand(HandleSelectionPeriodEvent);
            SelectionTypeCartCommand = new RelayCommand(HandleSelectionTypeCartEvent);
            SelectionGroupingCommand = new RelayCommand(HandleSelectionGrouping);
            ConfirmComponentCommand = new RelayCommand(ConfirmComponent);
            ShowCriterionCommand = new RelayCommand(ShowCriterion);
            ShowRCriterionCommand = new RelayCommand(ShowRCriterion);
            NewComponentCommand = new RelayCommand(NewComponent);
            AddWatchSubGroupCommand = new RelayCommand(AddWatchSubGroup);
            EditWatchSubGroupCommand = new RelayCommand(EditWatchSubGroup);
            DeleteWatchSubGroupCommand = new RelayCommand(DeleteWatchSubGroup);
            GenerateHtmlReportCommand = new RelayCommand(GenerateHtmlReport);
            ClearLogCommand = new RelayCommand(ClearLog);

            // Runs only after all state and commands above exist.
            AssociatedFile();
        }

        #region Properties
        /// <summary>
        /// Every settable property here follows one pattern: store the value, then call
        /// OnPropertyChanged with the property's own name. Nothing checks for equality, so
        /// assigning the same value still raises the notice. Replacing a collection raises this
        /// notice; adding or removing items relies on ObservableCollection's own change events
        /// instead. The name string must match the property name exactly, or bindings miss the
        /// update.
        /// </summary>
        public ObservableCollection<PeriodsCard> PeriodCollection
        {
            get { return _periodCollection; }
            set
            {
                _periodCollection = value;
                OnPropertyChanged("PeriodCollection");
            }
        }

        public ObservableCollection<CardTable> PeriodComponentCollection
        {
            get { return _periodComponentCollection; }
            set
            {
                _periodComponentCollection = value;
                OnPropertyChanged("PeriodComponentCollection");
            }
        }

        public ObservableCollection<Peaks> AllPeaksCollections
        {
            get { return _allPeaksCollections; }
            set
            {
                _allPeaksCollections = value;
                OnPropertyChanged("AllPeaksCollections");
            }
        }

        public ObservableCollection<ViewComponent> ViewComponentsCollection
        {
            get { return _viewComponentsCollection; }
            set
            {
                _viewComponentsCollection = value;
                OnPropertyChanged("ViewComponentsCollection");
            }
        }

        public ObservableCollection<Operator> OperatorsList
        {
            get { return _operatorsList; }
            set
            {
                _operatorsList = value;
                OnPropertyChanged("OperatorsList");
            }
        }

        public ObservableCollection<string> UserFilterList
        {
            get { return _userFilterList; }
            set
            {
                _userFilterList = value;
                OnPropertyChanged("UserFilterList");
            }
        }

        public ObservableCollection<string> SampleNameFilterList
        {
            get { return _sampleNameFilterList; }
            set
            {
                _sampleNameFilterList = value;
                OnPropertyChanged("SampleNameFilterList");
            }
        }

        public ObservableCollection<string> SamplePlaceFilterList
        {
            get { return _samplePlaceFilterList; }
            set
            {
                _samplePlaceFilterList = value;
                OnPropertyChanged("SamplePlaceFilterList");
            }
        }

        public ObservableCollection<string> MethodFilterList
        {
            get { return _methodFilterList; }
            set
            {
                _methodFilterList = value;
                OnPropertyChanged("MethodFilterList");
            }
        }

        public ObservableCollection<CheckedCriterion> Criterions
        {
            get { return _criterions; }
            set
            {
                _criterions = value;
                OnPropertyChanged("Criterions");
            }
        }

        public ObservableCollection<System.Windows.Controls.DataGridColumn> DataGridColumns
        {
            get { return _dataGridColumns; }
            set
            {
                _dataGridColumns = value;
                OnPropertyChanged("DataGridColumns");
            }
        }

        public ObservableCollection<SubGroup> SubGroups
        {
            get { return _subGroups; }
            set
            {
                _subGroups = value;
                OnPropertyChanged("SubGroups");
            }
        }

        public ObservableCollection<PassportCart> PassCart
        {
            get { return _passCart; }
            set
            {
                _passCart = value;
                OnPropertyChanged("PassCart");
            }
        }

        public ObservableCollection<PassportCart> OutputCart
        {
            get { return _outputCart; }
            set
            {
                _outputCart = value;
                OnPropertyChanged("OutputCart");
            }
        }

        /// <summary>
        /// A plain List, so changes to its items raise no notice; only assigning a new list does.
        /// Replacing it does not update the separate TypeCart copy.
        /// </summary>
        public List<string> MethodListDisplay
        {
            get { return _methodListDisplay; }
            set
            {
                _methodListDisplay = value;
                OnPropertyChanged("MethodListDisplay");
            }
        }

        /// <summary>
        /// SetupPlotModelX clears and refills this model in place and does not call this setter.
        /// </summary>
        public PlotModel OxyPlotModelX
        {
            get { return _oxyPlotModelX; }
            set
            {
                _oxyPlotModelX = value;
                OnPropertyChanged("OxyPlotModelX");
            }
        }

        public PlotModel OxyPlotModelR
        {
            get { return _oxyPlotModelR; }
            set
            {
                _oxyPlotModelR = value;
                OnPropertyChanged("OxyPlotModelR");
            }
        }

        public bool ManualInput
        {
            get { return _manualInput; }
            set
            {
                _manualInput = value;
                OnPropertyChanged("ManualInput");
            }
        }

        public string ProjectPath
        {
            get { return _projectPath; }
            set
            {
                _projectPath = value;
                OnPropertyChanged("ProjectPath");
            }
        }

        /// <summary>
        /// -1 until a card type is chosen; valid values index the eight card-type names.
        /// </summary>
        public int TypeCartId
        {
            get { return _typeCartId; }
            set
            {
                _typeCartId = value;
                OnPropertyChanged("TypeCartId");
            }
        }

        /// <summary>
        /// Set by SetImportValue from stored text; GetValueImport turns it into the label text.
        /// </summary>
        public ValueImport ImportValue
        {
            get { return _importValue; }
            set
            {
                _importValue = value;
                OnPropertyChanged("ImportValue");
            }
        }

        public bool CartX
        {
            get { return _cartX; }
            set
            {
                _cartX = value;
                OnPropertyChanged("CartX");
            }
        }

        public bool CartR
        {
            get { return _cartR; }
            set
            {
                _cartR = value;
                OnPropertyChanged("CartR");
            }
        }

        public bool NotLimit
        {
            get { return _notLimit; }
            set
            {
                _notLimit = value;
                OnPropertyChanged("NotLimit");
            }
        }

        public int Deviation
        {
            get { return _deviation; }
            set
            {
                _deviation = value;
                OnPropertyChanged("Deviation");
            }
        }

        public bool ConsiderProcess
        {
            get { return _considerProcess; }
            set
            {
                _considerProcess = value;
                OnPropertyChanged("ConsiderProcess");
            }
        }

        public double Ltl
        {
            get { return _ltl; }
            set
            {
                _ltl = value;
                OnPropertyChanged("Ltl");
            }
        }

        public double Utl
        {
            get { return _utl; }
            set
            {
                _utl = value;
                OnPropertyChanged("Utl");
            }
        }

        public bool StandartVal
        {
            get { return _standartVal; }
            set
            {
                _standartVal = value;
                OnPropertyChanged("StandartVal");
            }
        }

        public bool DataCollection
        {
            get { return _dataCollection; }
            set
            {
                _dataCollection = value;
                OnPropertyChanged("DataCollection");
            }
        }

        public double XType
        {
            get { return _xType; }
            set
            {
                _xType = value;
                OnPropertyChanged("XType");
            }
        }

        public double ZeroR
        {
            get { return _zeroR; }
            set
            {
                _zeroR = value;
                OnPropertyChanged("ZeroR");
            }
        }

        public double ZeroMu
        {
            get { return _zeroMu; }
            set
            {
                _zeroMu = value;
                OnPropertyChanged("ZeroMu");
            }
        }

        public int OrderGrouping
        {
            get { return _orderGrouping; }
            set
            {
                _orderGrouping = value;
                OnPropertyChanged("OrderGrouping");
            }
        }

        public int DataGrouping
        {
            get { return _dataGrouping; }
            set
            {
                _dataGrouping = value;
                OnPropertyChanged("DataGrouping");
            }
        }

        /// <summary>
        /// Index into MethodFilterList, -1 by default. It is paired with MethodFilterCheck; the
        /// sample, user and place filters follow the same pair pattern.
        /// </summary>
        public int MethodFilter
        {
            get { return _methodFilter; }
            set
            {
                _methodFilter = value;
                OnPropertyChanged("MethodFilter");
            }
        }

        public int SampleFilter
        {
            get { return _sampleFilter; }
            set
            {
                _sampleFilter = value;
                OnPropertyChanged("SampleFilter");
            }
        }

        public int UserFilter
        {
            get { return _userFilter; }
            set
            {
                _userFilter = value;
                OnPropertyChanged("UserFilter");
            }
        }

        public int PlaceFilter
        {
            get { return _placeFilter; }
            set
            {
                _placeFilter = value;
                OnPropertyChanged("PlaceFilter");
            }
        }

        public bool MethodFilterCheck
        {
            get { return _methodFilterCheck; }
            set
            {
                _methodFilterCheck = value;
                OnPropertyChanged("MethodFilterCheck");
            }
        }

        public bool SampleFilterCheck
        {
            get { return _sampleFilterCheck; }
            set
            {
                _sampleFilterCheck = value;
                OnPropertyChanged("SampleFilterCheck");
            }
        }

        public bool UserFilterCheck
        {
            get { return _userFilterCheck; }
            set
            {
                _userFilterCheck = value;
                OnPropertyChanged("UserFilterCheck");
            }
        }

        public bool PlaceFilterCheck
        {
            get { return _placeFilterCheck; }
            set
            {
                _placeFilterCheck = value;
                OnPropertyChanged("PlaceFilterCheck");
            }
        }

        public string LabProp
        {
            get { return _labProp; }
            set
            {
                _labProp = value;
                OnPropertyChanged("LabProp");
            }
        }

        /// <summary>
        /// Read by SetupPlotModelX on each call, so a change takes effect the next time the chart
        /// is rebuilt.
        /// </summary>
        public bool ShowLegendProp
        {
            get { return _showLegendProp; }
            set
            {
                _showLegendProp = value;
                OnPropertyChanged("ShowLegendProp");
            }
        }

        /// <summary>
        /// When true, SetupPlotModelX builds a date-time bottom axis; otherwise it builds a
        /// numbered linear axis.
        /// </summary>
        public bool PointsByDateProp
        {
            get { return _pointsByDateProp; }
            set
            {
                _pointsByDateProp = value;
                OnPropertyChanged("PointsByDateProp");
            }
        }

        /// <summary>
        /// Passed to Math.Round as the digit count, so it must stay between 0 and 15; outside that
        /// range Math.Round throws ArgumentOutOfRangeException.
        /// </summary>
        public int RoundProp
        {
            get { return _roundProp; }
            set
            {
                _roundProp = value;
                OnPropertyChanged("RoundProp");
            }
        }

        public bool DateProp
        {
            get { return _dateProp; }
            set
            {
                _dateProp = value;
                OnPropertyChanged("DateProp");
            }
        }

        public bool NumberProp
        {
            get { return _numberProp; }
            set
            {
                _numberProp = value;
                OnPropertyChanged("NumberProp");
            }
        }

        /// <summary>
        /// Get-only collections: callers can add and remove items but cannot swap the instance, so
        /// no replacement notice is needed.
        /// </summary>
        public ObservableCollection<Rennodex.Chromatogram.Model.Chromatogram> AllChromatogramsProject
        {
            get { return _allChromatogramsProject; }
        }

        public ObservableCollection<Peaks> CheckedComponentCollection
        {
            get { return _checkedComponentCollection; }
        }

        public ObservableCollection<string> SelectedComponents
        {
            get { return _selectedComponents; }
        }

        public ObservableCollection<string> CheckedUser
        {
            get { return _checkedUser; }
        }

        public int OldTypeCart
        {
            get { return _oldTypeCart; }
        }

        //Подпись импортируемой величины для паспорта (перед именем компонента)
        public string GetValueImport
        {
            // The value is computed on every read from ImportValue and has no field of its own.
            get
            {
                switch (ImportValue)
                {
                    // The two graduation kinds share one label. Area and Height get a space
                    // appended here, while the other two labels are used exactly as the resources
                    // give them. Any other ImportValue, including an unlisted one, falls to the
                    // concentration label.
                    case ValueImport.GraduirChrom:
                    case ValueImport.GraduirMet:
                        return Resources.GetValueImport_Graduirov_Koeff;
                    case ValueImport.Area:
                        return Resources.UI_Area + " ";
                    case ValueImport.Height:
                        return Resources.UI_Height + " ";
                    default:
                        return Resources.GetValueImport_Component_Concentration;
                }
            }
        }

        /// <summary>
        /// Auto-properties raise no change notice. Assigning a new instance does not refresh
        /// bindings, but item changes in the ObservableCollection ones still do.
        /// </summary>
        public ObservableCollection<ViewComponent> CheckedViewComponent { get; set; }
        public List<string> ChromatogramsFileList { get; set; }
        public List<string> MethodsFileList { get; set; }
        public List<string> MethodList { get; set; }
        public ObservableCollection<InputManualComponent> InputManualComponents { get; set; }
        public ObservableCollection<InputManualComponent> ReturnManualComponents { get; set; }
        public List<string> TypeCart { get; set; }
        public ObservableCollection<DataPoint> Points { get; set; }
        public ObservableCollection<DataPoint> CentralPoints { get; set; }
        public ObservableCollection<DataPoint> UclPoints { get; set; }
        public ObservableCollection<DataPoint> LclPoints { get; set; }
        public ObservableCollection<DataPoint> UWarningLine { get; set; }
        public ObservableCollection<DataPoint> LWarningLine { get; set; }
        public ObservableCollection<DataPoint> BZoneUp { get; set; }
        public ObservableCollection<DataPoint> BZoneDown { get; set; }
        public ObservableCollection<DataPoint> PointsR { get; set; }
        public ObservableCollection<DataPoint> CentralPointsR { get; set; }
        public ObservableCollection<DataPoint> UclPointsR { get; set; }
        public ObservableCollection<DataPoint> LclPointsR { get; set; }
        public ObservableCollection<DataPoint> UWarningLineR { get; set; }
        public ObservableCollection<DataPoint> LWarningLineR { get; set; }
        public ObservableCollection<DataPoint> BZoneUpR { get; set; }
        public ObservableCollection<DataPoint> BZoneDownR { get; set; }
        /// <summary>
        /// Shared by both axes that SetupPlotModelX creates.
        /// </summary>
        public LineStyle GridLine { get; set; }
        public double IntervalLengthPlot { get; set; }
        /// <summary>
        /// SetupPlotModelX copies LegendTitle into the X model on each call; LegendTitleR is not
        /// read here.
        /// </summary>
        public string LegendTitle { get; set; }
        public string LegendTitleR { get; set; }
        /// <summary>
        /// Each factor table has 24 entries indexed by subgroup size minus 2. A size below 2 or
        /// above 25 falls outside the arrays.
        /// </summary>
        public double[] Coefd2 { get; set; }
        public double[] CoefD1 { get; set; }
        public double[] CoefD2 { get; set; }
        public double[] CoefD3 { get; set; }
        public double[] CoefD4 { get; set; }
        public double[] CoefA1 { get; set; }
        public double[] CoefA2 { get; set; }
        public double[] CoefA3 { get; set; }
        public double[] CoefA4 { get; set; }
        public double[] CoefB3 { get; set; }
        public double[] CoefB4 { get; set; }
        public double[] CoefB5 { get; set; }
        public double[] CoefB6 { get; set; }
        public string Version { get; set; }
        public string ImportVal { get; set; }
        public double WiAvg { get; set; }
        public double AvgR { get; set; }
        public int SelectedRangeType { get; set; }
        public bool ShowReportPreviewProp { get; set; }
        public bool AutoDateProp { get; set; }
        public bool IdProp { get; set; }
        public bool UserProp { get; set; }
        #endregion

        // Читает имя вида импорта, записанное CreateMethodFile (ShewhartViewModel.ManualInputAndReport.cs), в ImportValue.
        public void SetImportValue(string value)
        {
            // Enum.TryParse is case-sensitive here. Text that does not parse leaves ImportValue
            // unchanged and raises no notice. A numeric string such as "2" also parses, even when
            // no member has that number.
            ValueImport importValue;
            if (Enum.TryParse(value, out importValue))
                ImportValue = importValue;
        }

        #region PlotModelX
        // setup plot model x
        /// <summary>
        /// The setup plot model x.
        /// </summary>
        private void SetupPlotModelX()
        {
            // Clearing first makes the method repeatable: a second call replaces the axes, series
            // and labels instead of stacking new ones on the old. It also ensures that Axes[0] and
            // Axes[1] below refer to the two axes added in this call.
            OxyPlotModelX.Axes.Clear();
            OxyPlotModelX.Series.Clear();
            OxyPlotModelX.Annotations.Clear();
            OxyPlotModelX.LegendTitle = LegendTitle;
            OxyPlotModelX.LegendOrientation = LegendOrientation.Horizontal;
            OxyPlotModelX.LegendPlacement = LegendPlacement.Outside;
            OxyPlotModelX.LegendPosition = LegendPosition.RightTop;
            // Alpha 200 out of 255 gives a mostly opaque white legend background.
            OxyPlotModelX.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            OxyPlotModelX.LegendBorder = OxyColors.Black;
            OxyPlotModelX.IsLegendVisible = ShowLegendProp;

            // The date axis puts ticks at week intervals and shows each label as the date over the
            // time.
            if (PointsByDateProp == true)
            {
                // Создание объекта оси DateTimeAxis
                OxyPlotModelX.Axes.Add(new DateTimeAxis
                {
                    MajorGridlineStyle = GridLine,
                    Position = AxisPosition.Bottom,
                    StringFormat = "yyyy-MM-dd\nHH:mm:ss",
                    IntervalType = DateTimeIntervalType.Weeks,
                    IntervalLength = IntervalLengthPlot,
                    Title = Resources.SetupPlotModel_Title_Date,
                    AxisTitleDistance = 0.2
                });
            }
            else
            {
                // Создание объекта оси OxyPlot
                OxyPlotModelX.Axes.Add(new LinearAxis
                {
                    MajorGridlineStyle = GridLine,
                    Position = AxisPosition.Bottom,
                    AxisTitleDistance = 0.2,
                    Maximum = Points.Count + 0.9,
                    Minimum = 0.5
                });

                // Axes[0] is the bottom axis just added. With 10 points the initial view runs from
                // 0.5 to 10.9, and panning is limited to 0.9 to 10.9.
                OxyPlotModelX.Axes[0].AbsoluteMinimum = 0.9;
                OxyPlotModelX.Axes[0].AbsoluteMaximum = Points.Count + 0.9;
            }

            // Проверка, есть ли значения больше UclPoints[0].Y
            double max;

            // Only the first UCL point's Y is compared, so UclPoints must hold at least one point.
            // The result is the larger of UCL and the highest point: with UCL 11 and points 9 and
            // 12.5, max is 12.5; with every point below 11, or no points at all, max is 11.
            var exceededPoints = Points.Where(p => p.Y > UclPoints[0].Y);
            if (exceededPoints.Count() > 0)
            {
                // Поиск максимального значения среди превышающих UclPoints[0].Y
                max = exceededPoints.Max(p => p.Y);
            }
            else
            {
                // Если нет значений больше UclPoints[0].Y, использовать UclPoints[0].Y
                max = UclPoints[0].Y;
            }

            // Проверка, есть ли значения меньше LclPoints[0].Y
            double min;

            // Mirrors the max step and needs at least one LCL point. With LCL 7 and a lowest point
            // of 6.2, min is 6.2; with every point at or above 7, min is 7.
            var belowPoints = Points.Where(p => p.Y < LclPoints[0].Y);
            if (belowPoints.Count() > 0)
            {
                // Поиск минимального значения среди значений меньше LclPoints[0].Y
                min = belowPoints.Min(p => p.Y);
            }
            else
            {
                // Если нет значений меньше LclPoints[0].Y, использовать LclPoints[0].Y
                min = LclPoints[0].Y;
            }

            // Расчет отступов
            var step = (max - min) * 0.1;

            // Создание объекта оси значений
            OxyPlotModelX.Axes.Add(new LinearAxis
            {
                MajorGridlineStyle = GridLine,
                Position = AxisPosition.Left,
                Title = XHeader,
                AxisTitleDistance = 0.5,
                TitleFontSize = 14
            });

            // The value axis is padded by a tenth of the span between the extremes. With max 12
            // and min 8, step is 0.4 and the axis shows 7.6 to 12.4. If max equals min, step is 0
            // and there is no padding. AbsoluteMinimum stops panning below zero, or below the
            // lowest value when that is negative, minus one step.
            OxyPlotModelX.Axes[1].AbsoluteMinimum = Math.Min(0d, min) - step;
            // Axes[1] is the left value axis, the second one added after the clear.
            OxyPlotModelX.Axes[1].Minimum = min - step;
            OxyPlotModelX.Axes[1].Maximum = max + step;

            // Создание объектов линий
            var pointsPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 0, 150),
                MarkerSize = 4,
                MarkerType = MarkerType.Cross,
                MarkerStroke = OxyColor.FromRgb(0, 0, 0),
                MarkerFill = OxyColor.FromRgb(255, 255, 0),
                LineStyle = LineStyle.Solid
            };

            // The legend text is the label plus the rounded value. With a centre of 10.04567 and
            // RoundProp 3, it reads "CL=10.046". CentralPoints must be non-empty for the [0] read.
            var centralPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 0, 0),
                Title = "CL=" + Math.Round(CentralPoints[0].Y, RoundProp),
                MarkerType = MarkerType.Cross,
                LineStyle = LineStyle.Dot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            // UCL and LCL share the same dark red colour and long-dash style, so only the legend
            // text tells them apart.
            var upperPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(150, 0, 0),
                Title = "UCL=" + Math.Round(UclPoints[0].Y, RoundProp),
                LineStyle = LineStyle.LongDash,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            var lowerPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(150, 0, 0),
                Title = "LCL=" + Math.Round(LclPoints[0].Y, RoundProp),
                LineStyle = LineStyle.LongDash,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            // Both warning lines use the same dark green dash-dot-dot style; UWarningLine and
            // LWarningLine each need at least one point.
            var uWarningPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 100, 0),
                Title = "Uw=" + Math.Round(UWarningLine[0].Y, RoundProp),
                LineStyle = LineStyle.DashDotDot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            var lWarningPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 100, 0),
                Title = "Lw=" + Math.Round(LWarningLine[0].Y, RoundProp),
                LineStyle = LineStyle.DashDotDot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            // Добавление точек в соответствующие серии
            foreach (var point in Points)
            {
                // Points are copied into the series. OxyPlot's DataPoint is a struct, so later
                // edits to Points show only after SetupPlotModelX runs again.
                pointsPlot.Points.Add(point);
            }
            foreach (var point in CentralPoints)
            {
                centralPlot.Points.Add(point);
            }
            // Проверяем, что у первого элемента значение Y не равно 0
            if (CentralPoints.First().Y != 0)
            {
                // Создаём текстовую аннотацию для линии CentralPlot
                OxyPlotModelX.Annotations.Add(new TextAnnotation
                {
                    Text = "CL",
                    TextPosition = new DataPoint(CentralPoints.LastOrDefault().X + 0.1, CentralPoints.LastOrDefault().Y),
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextVerticalAlignment = VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0
                });
            }

            // UCL points are copied the same way as the centre line.
            foreach (var point in UclPoints)
            {
                upperPlot.Points.Add(point);
            }

            // The UCL label is skipped when the first UCL value is exactly 0, but the line itself
            // is still drawn. The label sits 0.1 to the right of the line's last point and is
            // left-aligned, so the text starts just past the line end. On the date axis X is
            // measured in days, so 0.1 is about 2.4 hours.
            if (UclPoints.First().Y != 0)
            {
                OxyPlotModelX.Annotations.Add(new TextAnnotation
                {
                    Text = "UCL",
                    TextPosition = new DataPoint(UclPoints.LastOrDefault().X + 0.1, UclPoints.LastOrDefault().Y),
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextVerticalAlignment = VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0
                });
            }

            foreach (var point in LclPoints)
            {
                lowerPlot.Points.Add(point);
            }

            // Unlike the CL, UCL and warning labels, the LCL label is always added, even when the
            // LCL value is 0.
            OxyPlotModelX.Annotations.Add(new TextAnnotation
            {
                Text = "LCL",
                TextPosition = new DataPoint(LclPoints.LastOrDefault().X + 0.1, LclPoints.LastOrDefault().Y),
                TextHorizontalAlignment = HorizontalAlignment.Left,
                TextVerticalAlignment = VerticalAlignment.Middle,
                Font = "Times New Roman",
                FontSize = 12,
                TextColor = OxyColors.Black,
                StrokeThickness = 0
            });

            foreach (var point in UWarningLine)
            {
                uWarningPlot.Points.Add(point);
            }
            // Same zero check and placement as the UCL label.
            if (UWarningLine.First().Y != 0)
            {

                OxyPlotModelX.Annotations.Add(new TextAnnotation
                {
                    Text = "Uw",
                    TextPosition = new DataPoint(UWarningLine.LastOrDefault().X + 0.1, UWarningLine.LastOrDefault().Y),
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextVerticalAlignment = VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0
                });
            }
            foreach (var point in LWarningLine)
            {
                lWarningPlot.Points.Add(point);
            }
            // Same zero check and placement as the UCL label.
            if (LWarningLine.First().Y != 0)
            {
                OxyPlotModelX.Annotations.Add(new TextAnnotation
                {
                    Text = "Lw",
                    TextPosition = new DataPoint(LWarningLine.LastOrDefault().X + 0.1, LWarningLine.LastOrDefault().Y),
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextVerticalAlignment = VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0
                });
            }

            // Добавление линий на график
            OxyPlotModelX.Series.Add(pointsPlot);
            // Series are drawn in the order they are added, so the limit lines paint over the data
            // line, and the legend lists them in this order. The data series has no Title, so it
            // does not appear in the legend.
            OxyPlotModelX.Series.Add(centralPlot);
            OxyPlotModelX.Series.Add(upperPlot);
            OxyPlotModelX.Series.Add(lowerPlot);
            OxyPlotModelX.Series.Add(uWarningPlot);
            OxyPlotModelX.Series.Add(lWarningPlot);
            // Passing true makes OxyPlot re-read the series data before redrawing, so the new
            // points and limits appear.
            OxyPlotModelX.InvalidatePlot(true);
        }
        #endregion
    }
}
