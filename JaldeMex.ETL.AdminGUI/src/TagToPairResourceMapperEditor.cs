/*
 * A WinForms user control that shows a DevExpress grid of tag-to-pair mapping rows held by a
 * MapperController, where the user sets each row's target device, target measurement, time zone
 * and scale, includes or excludes rows, and sees rows whose device and measurement pair is shared.
 * The constructor builds the controller, gives it progress and message callbacks, and binds the
 * grid to the controller's CellData list. ListChanged events from CellData and from the device and
 * measurement sources flow back into the grid's lookup editors. Each cell edit, batch edit or
 * include toggle hands the changed row to the controller to save. Assigning an ExtractTask chooses
 * tag-based or pair-based controller logic and renames captions, and a duplicate-count dictionary
 * is rebuilt from the grid's data and read while cells are drawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Localization;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.AdminTool;
using JaldeMex.ETL.AdminGUI.Dialogs;
using JaldeMex.ETL.Configuration.Common;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Interfaces;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// ResourceMapperEditor displays a GUI table to configure a resource mapping object.
    /// </summary>
    public class TagToPairResourceMapperEditor : UserControlBase, IResourceMapperEditor
    {
        /// <summary>
        /// Text color for rows whose target device and measurement pair occurs more than once; the
        /// constructor also applies it to the legend label, replacing the designer's plain red.
        /// </summary>
        private static readonly Color DuplicateAlertColor = Color.FromArgb(205, 0, 0);
        /// <summary>
        /// Background painted behind the PmeMeasurement cell of a duplicated row, so the alert also
        /// shows on the button column whose text is a button caption.
        /// </summary>
        private static readonly Color DuplicateAlertColorButtonBackground = Color.FromArgb(252, 231, 231);
        /// <summary>
        /// Number of mapping rows per composite key from CreateCompositeKey;
        /// PopulateCurrentMappingsLookup rebuilds it and the cell painter reads it, where a count
        /// above 1 marks a duplicate.
        /// </summary>
        private readonly Dictionary<string, int> _targetDeviceAndMeasurementCounts = new Dictionary<string, int>();
        /// <summary>
        /// Held while the count dictionary is cleared and refilled, so a rebuild runs as one step.
        /// </summary>
        private readonly object _targetDeviceAndMeasurementCountsLock = new object();
        /// <summary>
        /// Owns the mapping rows (CellData), the device and measurement source lists and all
        /// saving; the editor only forwards to it and reacts to its list events.
        /// </summary>
        protected readonly MapperControllerBase _controller;
        /// <summary>
        /// Latest device list, holding a blank entry, the controller's devices and names typed into
        /// cells; it is also handed to the batch edit dialog.
        /// </summary>
        private BindingList<string> _targetDeviceBindingSource;
        /// <summary>
        /// Measurement names from the controller with a blank entry, sorted without regard to case;
        /// rebuilt whenever the controller's measurement source changes.
        /// </summary>
        private string[] _targetMeasurementBindingSource;

        /// <summary>
        /// Column references below are looked up by field name in InitalizeDataGrid and stay null
        /// until then, which is why the caption setters check for null.
        /// </summary>
        private GridColumn _isIncludedColumn;
        private GridColumn _sourceTagColumn;
        private GridColumn _targetDeviceColumn;
        private GridColumn _targetMeasurementColumn;
        private GridColumn _selectedPmeMeaurementColumn;
        private GridColumn _extractQuantityColumn;
        private GridColumn _timeZoneColumn;

        /// <summary>
        /// Taken from the controller once in the constructor and used only by the PmeMeasurement
        /// button to show the measurement dialog.
        /// </summary>
        private IMeasurementSelectionAndCreationDialogProvider _measurementSelectionAndCreationDialogProvider;

        private IContainer components = null;
        private GridControl _sourceMappingDataGridView;
        private Button _loadSourcesButton;
        private DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        private DataGridViewComboBoxColumn dataGridViewComboBoxColumn2;
        private DataGridViewComboBoxColumn dataGridViewComboBoxColumn3;
        private ContextMenuStrip cmMappingMenu;
        private ToolStripMenuItem batchEditToolStripMenuItem;
        private ToolStripMenuItem includeSelectedMappingsToolStripMenuItem;
        private ToolStripMenuItem excludeSelectedMappingsToolStripMenuItem;
        private GridView _sourceMappingGridView;
        private GridColumn isIncluded;
        private GridColumn sourceTag;
        private GridColumn targetDevice;
        private GridColumn targetMeasurement;
        private GridColumn TimeZone;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private RepositoryItemGridLookUpEdit repositoryItemGridLookUpEdit1;
        private GridView repositoryItemGridLookUpEdit1View;
        private GridColumn ScalingFactor;
        private LabelControl _duplicateWarningLegend;
        private ToolStripMenuItem copySourceTagToolStripMenuItem;
        private GridColumn selectedPmeMeasurement;
        private RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private GridColumn extractQuantity;
        private ToolStripMenuItem deleteRowsToolStripMenuItem;

        /// <summary>
        /// The order matters: the designer controls must exist before the controller and
        /// InitalizeDataGrid touch the grid, and the controller must exist before its lists are
        /// subscribed.
        /// </summary>
        public TagToPairResourceMapperEditor()
        {
            InitializeComponent();

            _controller = new MapperController(this)
            {
                ReportProgressDelegate = ReportProgress,
                DataLoadSummaryDelegate = DataLoadSummary,
                ExceptionDuringDiscoveryOperationMessageBoxDelegate = ExceptionDuringDiscoveryOperationMessageBox
            };

            // Starts with pair-to-pair logic; a later ExtractTask assignment may switch it to
            // tag-to-pair through UpdateControllerLogic.
            _controller.ControllerLogic = GetPairToPairControllerLogic();

            _measurementSelectionAndCreationDialogProvider = _controller.MeasurementSelectionAndCreationConfigurationProvider;
            InitalizeDataGrid();
            _duplicateWarningLegend.ForeColor = DuplicateAlertColor;
        }


        /// <summary>
        /// The setter passes the value through an "as" cast, so a mapper that is not a
        /// StaticResourceMapper reaches the controller as null.
        /// </summary>
        public ResourceMapper Mapper
        {
            get { return _controller.Mapper; }
            set { _controller.Mapper = value as StaticResourceMapper; }
        }

        public StaticResourceMapper StaticResourceMapperObject
        {
            get { return Mapper as StaticResourceMapper; }
        }

        /// <summary>
        /// The setter stores the task on the controller first, then renames columns, then picks the
        /// controller logic. A task that is not an ExtractTask becomes null in both helpers, so the
        /// captions are not renamed and the current logic is kept.
        /// </summary>
        public ISourceQuantityTask ExtractTask
        {
            get { return _controller.ExtractTask; }
            set
            {
                var extractTask = value;
                _controller.ExtractTask = extractTask;
                UpdateExtractFieldCaptions(extractTask as ExtractTask);
                UpdateControllerLogic(extractTask as ExtractTask);
            }
        }

        /// <summary>
        /// Returns early on null, so assigning a non-ExtractTask never resets the logic to
        /// pair-to-pair.
        /// </summary>
        private void UpdateControllerLogic(ExtractTask extractTask)
        {
            if (extractTask == null)
            {
                return;
            }

            var controllerLogic = GetControllerLogic(MapperControllerBase.IsExtractTaskTagBased(extractTask));
            _controller.ControllerLogic = controllerLogic;
        }

        /// <summary>
        /// True selects tag-to-pair logic, false selects pair-to-pair; a new logic object is built
        /// each time, never reused.
        /// </summary>
        private IResourceMapperControllerLogic GetControllerLogic(bool isExtractTaskTagBased)
        {
            var controllerLogic = isExtractTaskTagBased ? GetTagToPairControllerLogic() : GetPairToPairControllerLogic();
            return controllerLogic;
        }

        /// <summary>
        /// Before building the tag-to-pair logic it clears the mapper's single-quantity flag, so
        /// one mapping item may carry several quantities; the pair-to-pair variant below sets the
        /// same flag to true. The mapper is given both to the constructor and to the Mapper
        /// property.
        /// </summary>
        private IResourceMapperControllerLogic GetTagToPairControllerLogic()
        {
            if (StaticResourceMapperObject != null)
            {
                StaticResourceMapperObject.IsSingleQuantityPerMappingItemEnabled = false;
            }
            var controllerLogic = new TagToPairResourceMapperControllerLogic(StaticResourceMapperObject, _controller)
            {
                Mapper = StaticResourceMapperObject,
                DataLoadSummaryDelegate = DataLoadSummary
            };
            return controllerLogic;
        }

        private IResourceMapperControllerLogic GetPairToPairControllerLogic()
        {
            if (StaticResourceMapperObject != null)
            {
                StaticResourceMapperObject.IsSingleQuantityPerMappingItemEnabled = true;
            }
            var controllerLogic = new PairToPairResourceMapperControllerLogic(StaticResourceMapperObject, _controller)
            {
                Mapper = StaticResourceMapperObject,
                DataLoadSummaryDelegate = DataLoadSummary
            };
            return controllerLogic;
        }


        /// <summary>
        /// Renames the source tag and extract quantity columns from the extract task's field name
        /// options.
        /// </summary>
        private void UpdateExtractFieldCaptions(ExtractTask extractTask)
        {
            UpdateExtractSourceMappingFieldCaption(extractTask);
            UpdateExtractQuantityMappingFieldCaption(extractTask);
        }

        /// <summary>
        /// Renames the target device and PmeMeasurement columns from the load task's field name
        /// options.
        /// </summary>
        private void UpdateLoadFieldCaptions(LoadTask loadTask)
        {
            UpdateLoadSourceMappingFieldCaption(loadTask);
            UpdateLoadQuantityMappingFieldCaption(loadTask);
        }



        /// <summary>
        /// Updates GUI display names of extract mapping fields from configured GUI field text in the extract task.
        /// </summary>
        /// <param name="extractTask"></param>
        private void UpdateExtractSourceMappingFieldCaption(ExtractTask extractTask)
        {
            // The shared key and the extract-specific key both map to the same setter.
            // UpdateMappingConfigurationFieldNames receives the setters, the task's options (null
            // when the task does not implement IMappingConfigurationFieldNameOptions) and the key
            // list.
            IEnumerable<string> optionFieldKeyNames = new List<string>() { "SourceFieldKey", "ExtractSourceFieldKey" };
            var assignmentDictionary = new Dictionary<string, Action<string>>();

            foreach (var key in optionFieldKeyNames)
            {
                assignmentDictionary.Add(key, SetExtractSourceFieldCaption);
            }

            MapperControllerBase.UpdateMappingConfigurationFieldNames(assignmentDictionary, extractTask as IMappingConfigurationFieldNameOptions, optionFieldKeyNames);
        }

        /// <summary>
        /// Updates GUI display names of load mapping fields from configured GUI field text in the load task.
        /// </summary>
        /// <param name="loadTask"></param>
        private void UpdateLoadSourceMappingFieldCaption(LoadTask loadTask)
        {
            // Same pattern as the extract variant, with "LoadSourceFieldKey" as the task-specific
            // key, routed to the target device column.
            IEnumerable<string> optionFieldKeyNames = new List<string>() { "SourceFieldKey", "LoadSourceFieldKey" };
            var assignmentDictionary = new Dictionary<string, Action<string>>();

            foreach (var key in optionFieldKeyNames)
            {
                assignmentDictionary.Add(key, SetLoadSourceFieldCaption);
            }

            MapperControllerBase.UpdateMappingConfigurationFieldNames(assignmentDictionary, loadTask as IMappingConfigurationFieldNameOptions, optionFieldKeyNames);
        }

        /// <summary>
        /// Updates GUI display names of extract mapping fields from configured GUI field text in the extract task.
        /// </summary>
        /// <param name="extractTask"></param>
        private void UpdateExtractQuantityMappingFieldCaption(ExtractTask extractTask)
        {
            // The quantity keys go to the extract quantity column setter.
            IEnumerable<string> optionFieldKeyNames = new List<string>() { "QuantityFieldKey", "ExtractQuantityFieldKey" };
            var assignmentDictionary = new Dictionary<string, Action<string>>();

            foreach (var key in optionFieldKeyNames)
            {
                assignmentDictionary.Add(key, SetExtractQuantityFieldCaption);
            }

            MapperControllerBase.UpdateMappingConfigurationFieldNames(assignmentDictionary, extractTask as IMappingConfigurationFieldNameOptions, optionFieldKeyNames);
        }

        /// <summary>
        /// Updates GUI display names of load mapping fields from configured GUI field text in the load task.
        /// </summary>
        /// <param name="loadTask"></param>
        private void UpdateLoadQuantityMappingFieldCaption(LoadTask loadTask)
        {
            // The load quantity keys go to the PmeMeasurement column through
            // ActiveLoadQuantityGridColumn.
            IEnumerable<string> optionFieldKeyNames = new List<string>() { "QuantityFieldKey", "LoadQuantityFieldKey" };
            var assignmentDictionary = new Dictionary<string, Action<string>>();

            foreach (var key in optionFieldKeyNames)
            {
                assignmentDictionary.Add(key, SetLoadQuantityFieldCaption);
            }

            MapperControllerBase.UpdateMappingConfigurationFieldNames(assignmentDictionary, loadTask as IMappingConfigurationFieldNameOptions, optionFieldKeyNames);
        }

        /// <summary>
        /// A blank or whitespace caption is ignored, so the designer caption ("Source Tag") stays;
        /// this setter also does nothing before the column has been looked up.
        /// </summary>
        private void SetExtractSourceFieldCaption(string caption)
        {
            if (!string.IsNullOrWhiteSpace(caption) && _sourceTagColumn != null)
            {
                _sourceTagColumn.Caption = caption;
            }
        }

        private void SetExtractQuantityFieldCaption(string caption)
        {
            if (!string.IsNullOrWhiteSpace(caption) && _extractQuantityColumn != null)
            {
                _extractQuantityColumn.Caption = caption;
            }
        }

        /// <summary>
        /// Always returns the PmeMeasurement column, so a configured load quantity caption renames
        /// that column and never "Target Measurement".
        /// </summary>
        private GridColumn ActiveLoadQuantityGridColumn
        {
            get
            {
                return _selectedPmeMeaurementColumn;
            }
        }

        /// <summary>
        /// A blank caption leaves "Target Device" unchanged.
        /// </summary>
        private void SetLoadSourceFieldCaption(string caption)
        {
            if (!string.IsNullOrWhiteSpace(caption) && _targetDeviceColumn != null)
            {
                _targetDeviceColumn.Caption = caption;
            }
        }

        private void SetLoadQuantityFieldCaption(string caption)
        {
            if (!string.IsNullOrWhiteSpace(caption) && ActiveLoadQuantityGridColumn != null)
            {
                ActiveLoadQuantityGridColumn.Caption = caption;
            }
        }



        /// <summary>
        /// Unlike ExtractTask, setting the load task updates only the captions; the controller
        /// logic is left as it is.
        /// </summary>
        public ISourceQuantityTask LoadTask
        {
            get { return _controller.LoadTask; }
            set
            {
                var loadTask = value;
                _controller.LoadTask = loadTask;
                UpdateLoadFieldCaptions(loadTask as LoadTask);
            }
        }

        /// <summary>
        /// Uses the provided connection provider as input to populate the connection information.
        /// </summary>
        /// <param name="provider">A connection information provider that can be used to query on-line devices.</param>
        public void SetLoadTaskAsConnectionInfoProvider(ICategorizedConnectionInformationProvider provider)
        {
            _controller.SetLoadTaskAsConnectionInfoProvider(provider);
        }

        private IMappingConfigurationVisibleFieldOptions _mappingOptions;
        /// <summary>
        /// The setter drives column visibility. Null options hide ExtractQuantity and
        /// PmeMeasurement and show TargetMeasurement. For example, IsSourceTagFieldEnabled false
        /// with IsMeasurementSelectionAndCreationFieldEnabled true shows ExtractQuantity and
        /// PmeMeasurement and hides TargetMeasurement. The two measurement columns are never
        /// visible together.
        /// </summary>
        public IMappingConfigurationVisibleFieldOptions MappingOptions
        {
            get
            {
                return _mappingOptions;
            }
            set
            {
                _mappingOptions = value;
                var showExtractQuantityColumn = _mappingOptions != null && !_mappingOptions.IsSourceTagFieldEnabled;
                var allowMeasurementSelectionAndCreation = _mappingOptions != null && _mappingOptions.IsMeasurementSelectionAndCreationFieldEnabled;
                if (_selectedPmeMeaurementColumn != null)
                {
                    _selectedPmeMeaurementColumn.Visible = allowMeasurementSelectionAndCreation;
                }

                if (_targetMeasurementColumn != null)
                {
                    _targetMeasurementColumn.Visible = !allowMeasurementSelectionAndCreation;
                }

                if (_extractQuantityColumn != null)
                {
                    _extractQuantityColumn.Visible = showExtractQuantityColumn;
                }
            }
        }

        public PositionManager PositionCounterManager { get; set; }

        /// <summary>
        /// Runs UpdateCellData on the caller's thread, with no marshalling.
        /// </summary>
        public void UpdateDisplay()
        {
            _controller.UpdateCellData();
        }
        /// <summary>
        /// Called from other threads: BeginInvoke queues UpdateCellData on the UI thread and
        /// returns without waiting; on the UI thread it runs directly.
        /// </summary>
        public void ClearNewStatus()
        {
            if (InvokeRequired)
            {
                Action showUpdater = _controller.UpdateCellData;
                BeginInvoke(showUpdater);
            }
            else
            {
                _controller.UpdateCellData();
            }
        }

        /// <summary>
        /// Subscribes to the controller's three lists, binds the grid to CellData and attaches the
        /// lookup editors. It throws if the grid's main view is not a GridView, because every later
        /// step relies on GridView members.
        /// </summary>
        private void InitalizeDataGrid()
        {
            _controller.CellData.ListChanged += CellDataListChanged;
            _controller.TargetDeviceSource.ListChanged += TargetDeviceListChanged;
            _controller.TargetMeasurementSource.ListChanged += TargetMeasurementListChanged;

            _sourceMappingDataGridView.DataSource = _controller.CellData;

            var mainView = _sourceMappingDataGridView.MainView as GridView;
            if (mainView == null)
            {
                throw new ApplicationException("The _sourceMappingDataGridView.MainView is not a GridView. Critical error.");
            }

            // IsIncluded mapping
            _isIncludedColumn = mainView.Columns["IsIncluded"];

            // SourceTag mapping
            _sourceTagColumn = mainView.Columns["SourceTag"];

            // TargetDevice mapping
            _targetDeviceColumn = mainView.Columns["TargetDevice"];
            // The device lookup filters on "contains" and auto-completes; text that matches no
            // entry goes through ProcessNewValue. Its list is refilled in place later by
            // UpdateTargetDeviceList.
            var repositoryItemGridLookUpEdit = new RepositoryItemGridLookUpEdit
            {
                DataSource = _targetDeviceBindingSource,
                DisplayMember = "Column",
                ValueMember = "Column",
                PopupFilterMode = PopupFilterMode.Contains,
                TextEditStyle = TextEditStyles.Standard,
                AutoComplete = true,
                NullText = string.Empty
            };
            // Without this handler, typed device names outside the list would not be accepted.
            repositoryItemGridLookUpEdit.ProcessNewValue += targetDeviceLookUpEdit_ProcessNewValue;
            _targetDeviceColumn.ColumnEdit = repositoryItemGridLookUpEdit;

            // TargetMeasurement mapping
            _targetMeasurementColumn = mainView.Columns["TargetMeasurement"];
            var taregtMeasurementLookUp = new RepositoryItemGridLookUpEdit
            {
                DataSource = _targetMeasurementBindingSource,
                DisplayMember = "Column",
                ValueMember = "Column",
                PopupFilterMode = PopupFilterMode.Contains,
                TextEditStyle = TextEditStyles.Standard,
                AutoComplete = true,
                NullText = string.Empty

            };
            // The array set here is replaced whenever the controller's measurement source changes
            // (TargetMeasurementListChanged).
            _targetMeasurementColumn.ColumnEdit = taregtMeasurementLookUp;

            // Ellipsis button with text editing turned off, so a PmeMeasurement cell changes only
            // through the button's dialog. It replaces the designer's button editor on that
            // column.
            var itemButtonEdit = new MyRepositoryItemButtonEdit();
            itemButtonEdit.Buttons[0].Kind = ButtonPredefines.Ellipsis;
            itemButtonEdit.TextEditStyle = TextEditStyles.DisableTextEditor;
            _sourceMappingDataGridView.RepositoryItems.Add(itemButtonEdit);
            mainView.Columns[@"PmeMeasurement"].ColumnEdit = itemButtonEdit;
            itemButtonEdit.ButtonClick += repositoryItemButtonEdit1_ButtonClick;

            // Selected PME Meaurement column
            _selectedPmeMeaurementColumn = mainView.Columns["PmeMeasurement"];

            // ExtractQuantity mapping
            _extractQuantityColumn = mainView.Columns["ExtractQuantity"];

            // TimeZone mapping
            _timeZoneColumn = mainView.Columns["TimeZone"];

            // Time zone choices are standard names from IONTimeZoneBase, read once here; the list
            // does not refresh later.
            var timeZoneNames = IONTimeZoneBase.GetSystemTimeZones().Select(item => item.StandardName).ToArray();
            var timeZoneLookUpEdit = new RepositoryItemGridLookUpEdit
            {
                DataSource = timeZoneNames,
                DisplayMember = "Column",
                ValueMember = "Column",
                PopupFilterMode = PopupFilterMode.Contains,
                TextEditStyle = TextEditStyles.Standard,
                AutoComplete = true,
                NullText = string.Empty
            };
            _timeZoneColumn.ColumnEdit = timeZoneLookUpEdit;
        }

        private void TargetDeviceListChanged(object sender, ListChangedEventArgs e)
        {
            UpdateTargetDeviceList();
        }

        /// <summary>
        /// When rows change, the device list is rebuilt to pick up devices typed into rows, the
        /// grid is rebound, and duplicates are recounted. The legend is hidden and a layout pass
        /// forces CustomDrawCell to run again, turning the legend back on only if a duplicate still
        /// exists.
        /// </summary>
        private void CellDataListChanged(object sender, ListChangedEventArgs e)
        {
            UpdateTargetDeviceList();
            _sourceMappingDataGridView.DataSource = _controller.CellData;
            PopulateCurrentMappingsLookup();

            // Force the target device/measurement to be recalculated for the 'warning' color displayed for duplicates
            _duplicateWarningLegend.Visible = false;
            _sourceMappingGridView.LayoutChanged();
        }


        /// <summary>
        /// A null display value throws; otherwise the typed text is merged into the device list
        /// before the editor accepts it.
        /// </summary>
        private void targetDeviceLookUpEdit_ProcessNewValue(object sender, ProcessNewValueEventArgs e)
        {
            if (e.DisplayValue == null)
                throw new ArgumentException("e.DisplayName cannot be null", "e");
            UpdateTargetDeviceList(e.DisplayValue.ToString());
            e.Handled = true; // This flag is critical to allow the new value to be used by the control, otherwise even a valid new value will be rejected.
        }

        /// <summary>
        /// Merges three sources: the controller's device source (null when it is not a
        /// List&lt;string&gt;, which is then treated as empty), every device already set on a row,
        /// and the optional new item. Returns early when the column's editor is not a grid lookup.
        /// </summary>
        private void UpdateTargetDeviceList(string newItem = null)
        {
            var repositoryItemGridLookUpEdit = _targetDeviceColumn.ColumnEdit as RepositoryItemGridLookUpEdit;
            if (repositoryItemGridLookUpEdit == null)
                return;

            UpdateTargetDeviceList(CreateTargetDeviceListIncludingManualEntries(_controller.TargetDeviceSource.DataSource as List<string>, newItem));
        }

        /// <summary>
        /// Refills the editor's existing BindingList in place rather than assigning a new
        /// DataSource, so the editor keeps the same list object; a null DataSource is first given
        /// an empty list.
        /// </summary>
        private void UpdateTargetDeviceList(BindingList<string> list)
        {
            var repositoryItemGridLookUpEdit = _targetDeviceColumn.ColumnEdit as RepositoryItemGridLookUpEdit;
            if (repositoryItemGridLookUpEdit == null)
                return;

            _targetDeviceBindingSource = list;

            if (repositoryItemGridLookUpEdit.DataSource == null)
            {
                repositoryItemGridLookUpEdit.DataSource = new BindingList<string>();
            }

            var copy = repositoryItemGridLookUpEdit.DataSource as BindingList<string> ??
                       new BindingList<string>();

            copy.Clear();

            foreach (var item in list)
            {
                copy.Add(item);
            }
        }

        /// <summary>
        /// Rebuilds the measurement array with a blank first entry and assigns it as a fresh
        /// DataSource, unlike the device list, which is refilled in place.
        /// </summary>
        private void TargetMeasurementListChanged(object sender, ListChangedEventArgs e)
        {
            _targetMeasurementBindingSource = CreateListWithBlankFirstItem(_controller.TargetMeasurementSource.DataSource as List<string>).ToArray();
            var repositoryItemGridLookUpEdit = _targetMeasurementColumn.ColumnEdit as RepositoryItemGridLookUpEdit;
            if (repositoryItemGridLookUpEdit != null)
            {
                repositoryItemGridLookUpEdit.DataSource = _targetMeasurementBindingSource;
            }
        }

        /// <summary>
        /// Loading runs on a BackgroundWorker so the UI stays responsive; results reach the user
        /// through the controller's delegates, and the message box delegates marshal onto the UI
        /// thread.
        /// </summary>
        private void LoadSourcesButtonClick(object sender, EventArgs e)
        {
            BackgroundWorker backgroundThread = new BackgroundWorker();
            backgroundThread.DoWork += LoadSourceAndTargetDataThreaded;
            backgroundThread.RunWorkerAsync();
        }

        private void LoadSourceAndTargetDataThreaded(object sender, DoWorkEventArgs e)
        {
            _controller.LoadSourceAndTargetData();
        }

        /// <summary>
        /// The status is marked completed only when the percentage is exactly 100; for example, 99
        /// still reports as in progress.
        /// </summary>
        private void ReportProgress(Guid guid, int percentageComplete, string message)
        {
            var completed = percentageComplete == 100;
            var statusArgs = new StatusArgs(guid, message, completed);
            OnStatusBarUpdate(this, statusArgs);
            OnProgressBarUpdate(this, new ProgressArgs(percentageComplete));
        }

        /// <summary>
        /// Invoke runs MessageBox.Show on the UI thread and blocks the calling worker until the
        /// user closes the box.
        /// </summary>
        private void DataLoadSummary(string message, string caption)
        {
            Invoke((Action)(() => MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information)));
        }

        private void ExceptionDuringDiscoveryOperationMessageBox(string message, string caption)
        {
            Invoke((Action)(() => MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error)));
        }

        // This is to handle batch editing:
        private void BatchEditToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog receives the current device and measurement lists, all standard time zone
            // names, and the standard name of the current IONTimeZoneBase zone.
            var batchEditDialog = new TagToPairBatchEditDialog(
                _targetDeviceBindingSource,
                _targetMeasurementBindingSource,
                IONTimeZoneBase.GetSystemTimeZones().Select(item => item.StandardName).ToList(),
                ((System.TimeZone)IONTimeZoneBase.CurrentIONTimeZone).StandardName
);
            //Batch Edit support
            var result = batchEditDialog.ShowDialog();
            // Only Cancel aborts; any other dialog result applies the edit.
            if (result == DialogResult.Cancel)
            {
                return;
            }
            // Each selected row handle is resolved to its mapping; handles that are not
            // TagToPairResourceMapping rows are skipped.
            foreach (var index in _sourceMappingGridView.GetSelectedRows())
            {
                var mapping = _sourceMappingGridView.GetRow(index) as TagToPairResourceMapping;
                if (mapping == null)
                {
                    continue;
                }
                // Completeness is read before the edit so the code can detect a row that becomes
                // complete.
                var oldMappingComplete = mapping.IsMappingComplete;

                // A null dialog property means "leave this field unchanged", so only the fields
                // the user set are overwritten.
                if (batchEditDialog.TimeZone != null)
                {
                    mapping.TimeZone = batchEditDialog.TimeZone;
                }
                if (batchEditDialog.ScalingFactor != null)
                {
                    mapping.ScalingFactor = batchEditDialog.ScalingFactor.Value;
                }

                if (batchEditDialog.TargetDevice != null)
                {
                    // A new non-blank device is added to the controller's device source, whose
                    // ListChanged event then refreshes the lookup list through
                    // TargetDeviceListChanged.
                    if (!string.IsNullOrWhiteSpace(batchEditDialog.TargetDevice) && !_controller.TargetDeviceSource.Contains(batchEditDialog.TargetDevice))
                    {
                        _controller.TargetDeviceSource.Add(batchEditDialog.TargetDevice);
                    }
                    mapping.TargetDevice = batchEditDialog.TargetDevice;
                }
                if (batchEditDialog.TargetMeasurement != null)
                {
                    mapping.TargetMeasurement = batchEditDialog.TargetMeasurement;
                }

                var newMappingComplete = mapping.IsMappingComplete;

                // A row that just became complete is included automatically only when some row in
                // CellData with the same SourceTag is already included; otherwise its IsIncluded
                // is left as it was.
                if (!oldMappingComplete && newMappingComplete)
                {
                    if (OtherRowsAreCheckedForThisSource(mapping))
                    {
                        if (OtherRowsAreCheckedForThisSource(mapping))
                        {
                            mapping.IsIncluded = true;
                        }
                    }
                }

                _controller.SaveSourceQuantityMapping(mapping);
            }

            // Recounting after the loop lets the duplicate coloring reflect every row changed by
            // the batch.
            PopulateCurrentMappingsLookup();
            _sourceMappingDataGridView.RefreshDataSource();
        }

        private void IncludeSelectedMappingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateIncludeCheckboxes(_sourceMappingGridView.GetSelectedRows(), true);
        }

        private void ExcludeSelectedMappingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateIncludeCheckboxes(_sourceMappingGridView.GetSelectedRows(), false);
        }

        /// <summary>
        /// Including skips incomplete rows and reports them once at the end; excluding is always
        /// allowed. A row is saved only when its flag actually changes. For example, with three
        /// rows selected, one of them incomplete, "include" saves at most two rows and shows one
        /// message.
        /// </summary>
        private void UpdateIncludeCheckboxes(IEnumerable<int> rowHandles, bool value)
        {
            bool cantDoOperation = false;

            foreach (var rowHandle in rowHandles)
            {
                var mapping = _sourceMappingGridView.GetRow(rowHandle) as TagToPairResourceMapping;
                if (mapping == null)
                {
                    continue;
                }

                if (!mapping.IsMappingComplete && value)
                {
                    cantDoOperation = true;
                    continue; // Can't use a source mapping that isn't complete. Skip it and go to the next one.
                }

                if (mapping.IsIncluded != value)
                {
                    mapping.IsIncluded = value;
                    _controller.SaveSourceQuantityMapping(mapping);
                }
            }
            _sourceMappingDataGridView.RefreshDataSource();

            if (cantDoOperation)
            {
                MessageBox.Show(this, @"One or more of the rows could not be included because the Target Device and/or Target Measurement were blank.", @"Data issue", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The prompt counts the selected handles; for example, three selected rows give "Do you
        /// really want to delete 3 row(s)?". Nothing is removed unless the user answers Yes.
        /// </summary>
        private void DeleteRowsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var selectedRows = _sourceMappingGridView.GetSelectedRows();
            string warningMessage = string.Format(CultureInfo.CurrentCulture, "Do you really want to delete {0} row(s)?", selectedRows.Count());
            var result = MessageBox.Show(this, warningMessage, @"Permanently delete rows", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result != DialogResult.Yes)
            {
                return;
            }

            // All handles are resolved to objects before any removal, because row handles refer to
            // positions that shift as CellData shrinks.
            var rowsToBeDeleted = new List<TagToPairResourceMapping>();

            foreach (var selectedRow in selectedRows)
            {
                rowsToBeDeleted.Add(_sourceMappingGridView.GetRow(selectedRow) as TagToPairResourceMapping);
            }

            foreach (var row in rowsToBeDeleted)
            {
                // The controller removes the pair first, then the row leaves CellData, whose
                // ListChanged event triggers CellDataListChanged to refresh the grid and the
                // duplicate counts.
                _controller.RemovePair(row);
                _controller.CellData.Remove(row);
            }
        }

        /// <summary>
        /// Builds a case-sensitive set, then sorts by upper-case form. Example: source ["b","A"],
        /// rows using "c" and "A", new item "d" give the set {"", "b", "A", "c", "d"}, which sorts
        /// to "", "A", "b", "c", "d". The empty entry sorts first, and "a" and "A" would both be
        /// kept.
        /// </summary>
        private BindingList<string> CreateTargetDeviceListIncludingManualEntries(IList<string> list, string newItem = null)
        {
            var listWithBlankItem = CreateHashSetWithBlankFirstItem(list);
            foreach (var item in _controller.CellData)
            {
                if (item == null || item.TargetDevice == null)
                {
                    continue;
                }
                if (listWithBlankItem.Contains(item.TargetDevice))
                {
                    continue;
                }
                listWithBlankItem.Add(item.TargetDevice);
            }

            if (!string.IsNullOrWhiteSpace(newItem) && !listWithBlankItem.Contains(newItem))
            {
                listWithBlankItem.Add(newItem);
            }

            // Sort case insensitive
            var sortedListWithBlankFirst = new BindingList<string>(listWithBlankItem.OrderBy(item => item.ToUpper()).ToList());
            return sortedListWithBlankFirst;
        }

        /// <summary>
        /// A null input yields just [""]. Duplicates are kept, and sorting the upper-case forms
        /// puts the blank entry first.
        /// </summary>
        private BindingList<string> CreateListWithBlankFirstItem(IList<string> list)
        {
            var tempList = list == null ? new List<string>(0) : new List<string>(list);
            var listWithBlankItem = new BindingList<string>(tempList);
            listWithBlankItem.Insert(0, string.Empty);
            // Sort case insensitive
            var sortedListWithBlankFirst = new BindingList<string>(listWithBlankItem.OrderBy(item => item.ToUpper()).ToList());
            return sortedListWithBlankFirst;
        }

        /// <summary>
        /// Nulls and duplicates are dropped. A HashSet has no order, so the blank entry is only
        /// guaranteed to be present; ordering is left to the caller's sort.
        /// </summary>
        private HashSet<string> CreateHashSetWithBlankFirstItem(IList<string> list)
        {
            var tempList = list == null ? new List<string>(0) : new List<string>(list);
            var listWithBlankItem = new BindingList<string>(tempList);
            listWithBlankItem.Insert(0, string.Empty);
            var hashSet = new HashSet<string>();
            foreach (var item in listWithBlankItem)
            {
                if (item == null)
                {
                    continue;
                }
                if (hashSet.Contains(item))
                {
                    continue;
                }
                hashSet.Add(item);
            }
            return hashSet;
        }

        private void gridView1_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Each committed cell edit saves its whole row through the controller. Negative handles,
        /// such as the auto-filter row enabled in the designer, are not data rows and are skipped.
        /// </summary>
        private void gridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            var gridView = sender as GridView;
            if (gridView == null)
                return;
            if (e.RowHandle < 0)
                return;

            var mapping = gridView.GetRow(e.RowHandle) as TagToPairResourceMapping;
            if (mapping == null)
                return;

            _controller.SaveSourceQuantityMapping(mapping);

            gridView.RefreshData();
        }

        private void gridView1_RowUpdated(object sender, RowObjectEventArgs e)
        {
        }

        /// <summary>
        /// Customizes the right-mouse click context menu for a cell to include
        /// all data from that column (unique instances). To exclude values from previous columns
        /// </summary>
        private void gridView1_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            switch (e.MenuType)
            {
                case GridMenuType.User:
                case GridMenuType.Row:
                    if (_sourceMappingGridView.SelectedRowsCount >= 1)
                        cmMappingMenu.Show(_sourceMappingDataGridView, e.Point);
                    // Do not allow deleting rows in TagBased mode
                    foreach (ToolStripMenuItem menuItem in cmMappingMenu.Items)
                    {
                        if (menuItem.Name.Equals("deleteRowsToolStripMenuItem"))
                        {
                            menuItem.Visible = _controller.ControllerLogic is PairToPairResourceMapperControllerLogic;
                        }
                    }
                    break;
                case GridMenuType.Column:
                    var menu = e.Menu as GridViewColumnMenu;
                    if (menu != null)
                        HideUnwantedMenuItems(menu);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Clicking a column header selects every row, which prepares the row menu actions for the
        /// whole list.
        /// </summary>
        private void _sourceMappingGridView_MouseDown(object sender, MouseEventArgs e)
        {
            GridHitInfo info = _sourceMappingGridView.CalcHitInfo(e.Location);
            if (info.HitTest == GridHitTest.Column)
            {
                _sourceMappingGridView.SelectAll();
            }
        }

        // Subscribe to gridView.ShownEditor event
        private void _sourceMappingGridView_ShownEditor(object sender, EventArgs e)
        {
            GridView view = (GridView)sender;
            if (view == null || view.ActiveEditor == null || view.FocusedColumn == null)
            {
                return;
            }

            if (view.FocusedColumn.FieldName == "PmeMeasurement")
            {
                ButtonEdit buttonEdit = view.ActiveEditor as ButtonEdit;
                if (buttonEdit != null)
                {
                    var currentText = view.GetFocusedDisplayText();
                    var caption = string.IsNullOrWhiteSpace(currentText) ? "Select..." : currentText;
                    buttonEdit.Properties.Buttons[0].Caption = caption;
                }
            }
        }


        // Check if we can check/uncheck Include checkboxes.
        // IF we are not allowed to check it (therefore include it), hence check to make sure IsMappingComplete = true.
        private void _sourceMappingGridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_sourceMappingGridView.FocusedColumn == _isIncludedColumn)
            {
                var mapping = _sourceMappingGridView.GetRow(_sourceMappingGridView.FocusedRowHandle) as TagToPairResourceMapping;

                if (mapping != null && !mapping.IsMappingComplete)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Captions are compared with the active GridLocalizer strings, so the same items are
        /// hidden under any localization. The filter editor item is matched by its ending after a
        /// space rather than by full equality.
        /// </summary>
        private void HideUnwantedMenuItems(DevExpress.Utils.Menu.DXSubMenuItem gridViewMenu)
        {
            if (gridViewMenu == null)
                return;

            foreach (DevExpress.Utils.Menu.DXMenuItem item in gridViewMenu.Items)
            {
                if (item.Caption.Equals(GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnBestFit)) ||
                    item.Caption.EndsWith(" " + GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnFilterEditor)) ||
                    item.Caption.Equals(GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnUnsort)) ||
                    item.Caption.Equals(GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnClearFilter)))
                {
                    item.Visible = false;
                }
            }
        }

        /// <summary>
        /// Runs for every painted cell. It colors duplicates and makes the legend visible; the
        /// legend is hidden again only by CellDataListChanged and ValidateRow just before a
        /// relayout. It also copies the cell's display text onto the PmeMeasurement button caption.
        /// </summary>
        private void SourceMappingGridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            var mapping = _sourceMappingGridView.GetRow(e.RowHandle) as TagToPairResourceMapping;
            if (mapping == null)
            {
                return;
            }

            if (e != null && !string.IsNullOrWhiteSpace(mapping.TargetDevice) && !string.IsNullOrWhiteSpace(mapping.TargetMeasurement))
            {
                if (GetTargetDeviceMeasurementCount(mapping.TargetDevice, mapping.TargetMeasurement) > 1)
                {
                    e.Appearance.ForeColor = DuplicateAlertColor;
                    _duplicateWarningLegend.Visible = true;

                    if (e.Column != null && e.Column.FieldName == "PmeMeasurement")
                    {
                        e.Appearance.BackColor = DuplicateAlertColorButtonBackground;
                    }
                }
            }

            if (e != null && e.Column != null)
            {
                if (e.Column.FieldName == "PmeMeasurement")
                {
                    if (e.Cell != null)
                    {
                        // The direct casts assume the PmeMeasurement column is drawn with a button
                        // editor, which InitalizeDataGrid ensures.
                        var buttonEditViewInfo = (ButtonEditViewInfo)((GridCellInfo)e.Cell).ViewInfo;
                        if (buttonEditViewInfo != null)
                        {
                            if (buttonEditViewInfo.RightButtons != null)
                            {
                                if (buttonEditViewInfo.RightButtons.Count > 0)
                                {
                                    if (buttonEditViewInfo.RightButtons[0] != null)
                                    {
                                        if (buttonEditViewInfo.RightButtons[0].Button != null)
                                        {
                                            var currentText = e.DisplayText;
                                            if (string.IsNullOrWhiteSpace(currentText))
                                            {
                                                currentText = "Select...";
                                            }

                                            buttonEditViewInfo.RightButtons[0].Button.Caption = currentText;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A blank device or measurement, or a pair never counted, yields 0, so such rows are never
        /// drawn as duplicates.
        /// </summary>
        private int GetTargetDeviceMeasurementCount(string device, string measurement)
        {
            if (string.IsNullOrWhiteSpace(device) || string.IsNullOrWhiteSpace(measurement))
                return 0;

            var key = CreateCompositeKey(device, measurement);
            return _targetDeviceAndMeasurementCounts.ContainsKey(key) ? _targetDeviceAndMeasurementCounts[key] : 0;
        }

        /// <summary>
        /// Counts rows per device and measurement pair in the grid's data source. Example: two rows
        /// ("M1","kWh") and one ("M1","V") give "M1:::kWh" = 2 and "M1:::V" = 1, so only the two
        /// kWh rows are drawn red. If the data source is not a sequence of
        /// TagToPairResourceMapping, the previous counts are kept.
        /// </summary>
        private void PopulateCurrentMappingsLookup()
        {
            var mappings = _sourceMappingGridView.DataSource as IEnumerable<TagToPairResourceMapping>;
            if (mappings == null)
                return;

            lock (_targetDeviceAndMeasurementCountsLock)
            {
                _targetDeviceAndMeasurementCounts.Clear();
                foreach (var mapping in mappings)
                {
                    if (string.IsNullOrWhiteSpace(mapping.TargetDevice) || string.IsNullOrWhiteSpace(mapping.TargetMeasurement))
                    {
                        continue;
                    }

                    var key = CreateCompositeKey(mapping);
                    if (_targetDeviceAndMeasurementCounts.ContainsKey(key))
                    {
                        _targetDeviceAndMeasurementCounts[key]++;
                    }
                    else
                    {
                        _targetDeviceAndMeasurementCounts.Add(key, 1);
                    }
                }
            }
        }


        private static string CreateCompositeKey(TagToPairResourceMapping mapping)
        {
            return CreateCompositeKey(mapping.TargetDevice, mapping.TargetMeasurement);
        }

        /// <summary>
        /// Joins the two parts with ":::", e.g. device "M1" and measurement "kWh" give "M1:::kWh".
        /// </summary>
        private static string CreateCompositeKey(string device, string measurement)
        {
            return string.Format("{0}:::{1}", device, measurement);
        }

        /// <summary>
        /// Recounts as a row is validated so duplicates created by the edit are colored on the next
        /// layout pass.
        /// </summary>
        private void SourceMappingGridView_ValidateRow(object sender, ValidateRowEventArgs e)
        {
            PopulateCurrentMappingsLookup();

            // Force the target device/measurement to be recalculated for the 'warning' color displayed for duplicates
            _duplicateWarningLegend.Visible = false;
            _sourceMappingGridView.LayoutChanged();
        }

        /// <summary>
        /// Joins the selected tags with line breaks, with no trailing break, after dropping any
        /// leading stream prefix.
        /// </summary>
        private void CopySourceTagToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var selectedRows = _sourceMappingGridView.GetSelectedRows();
            var builder = new StringBuilder();
            foreach (var selectedRow in selectedRows)
            {
                var mapping = _sourceMappingGridView.GetRow(selectedRow) as TagToPairResourceMapping;
                if (mapping != null)
                {
                    var tag = RemoveSboEwsPrefix(mapping.SourceTag);
                    if (builder.Length > 0)
                    {
                        builder.Append(Environment.NewLine);
                    }
                    builder.Append(tag);
                }
            }

            Clipboard.SetText(builder.ToString());
        }

        /// <summary>
        /// The pattern matches "0", then a digit from 0 to 3, then "/", at the start, and
        /// Substring(3) drops those three characters. For example, "02/dev/x" becomes "dev/x",
        /// while "04/dev" is returned unchanged.
        /// </summary>
        private static string RemoveSboEwsPrefix(string tag)
        {
            var regex = new System.Text.RegularExpressions.Regex(@"^0[0-3]/"); //We only have to consider 0 through 03 because only 4 streams are available.
            var matchStatus = regex.Match(tag);
            return matchStatus.Success ? tag.Substring(3) : tag; //given 00/CS31R521001/c01 this would cause /CS31R521001/c01
        }

        /// <summary>
        /// Gathers connection details from the load task and creates dialog parameters if none
        /// exist. When measurement names are already known, it passes them in and disables the
        /// lookup. It then shows the dialog modally. A non-blank selection is added to the
        /// controller's measurement list and written into the focused row's TargetMeasurement cell.
        /// </summary>
        private void repositoryItemButtonEdit1_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (_measurementSelectionAndCreationDialogProvider != null)
            {
                if (_measurementSelectionAndCreationDialogProvider.MeasurementSelectionAndCreationDialog != null && _controller != null)
                {
                    _controller.GatherConnectionInformationFromTasks(_measurementSelectionAndCreationDialogProvider, LoadTask as ICategorizedConnectionInformationProvider);

                    if (_measurementSelectionAndCreationDialogProvider.MeasurementSelectionDialogParameters == null)
                    {
                        _measurementSelectionAndCreationDialogProvider.MeasurementSelectionDialogParameters = new MeasurementSelectionDialogParameters();
                    }
                    if (_targetMeasurementBindingSource != null && _targetMeasurementBindingSource.Length > 0)
                    {
                        var selectionParameters = _measurementSelectionAndCreationDialogProvider.MeasurementSelectionDialogParameters;
                        selectionParameters.IsLookupMeasurementsEnabled = false;
                        selectionParameters.MeasurementNames = _targetMeasurementBindingSource.ToList();
                        selectionParameters.LookupMeasurementNamesMethod = QueryLoadTaskForQuantityEndNames;
                    }
                    _measurementSelectionAndCreationDialogProvider.RunInitializeRoutine();
                    var measurementSelectionAndCreationDialog = _measurementSelectionAndCreationDialogProvider.MeasurementSelectionAndCreationDialog;
                    measurementSelectionAndCreationDialog.ShowDialog(this);
                    var selectedMeasurement = _measurementSelectionAndCreationDialogProvider.SelectedMeasurement;

                    if (!string.IsNullOrWhiteSpace(selectedMeasurement))
                    {
                        _controller.AddNamesToMeasurementList(new List<string>() { selectedMeasurement });

                        //Update load quantity control in grid
                        var gridview = _sourceMappingDataGridView?.MainView as GridView;

                        if (gridview != null)
                        {
                            var curRowHandle = gridview.FocusedRowHandle;

                            // Nothing is written when no row has focus.
                            if (curRowHandle != GridControl.InvalidRowHandle)
                            {
                                try
                                {
                                    gridview.SetRowCellValue(curRowHandle, _targetMeasurementColumn, selectedMeasurement);

                                    if (_sourceTagColumn != null)
                                    {
                                        // Hack:
                                        // We have to change the focus
                                        // because the value doesn't get applied until either the row loses focus
                                        // or the value is committed (tested) "gridView.PostEditor()" or "gridView.HideEditor()"
                                        // those tests worked fine and didn't have to change focus but in some manner this also triggers
                                        // the commit of the value
                                        gridview.FocusedColumn = _sourceTagColumn;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passed to the dialog as its method for looking up names; it defers to the controller's
        /// load task query.
        /// </summary>
        private DiscoveredResourceNames QueryLoadTaskForQuantityEndNames()
        {
            var measurementNames = _controller.QueryLoadTaskForQuantityNames();

            return measurementNames;
        }

        // We are not allowed to check the "Included" checkbox if the source has an entry in another mapping row
        // that does not actually have a source.
        private bool OtherRowsAreCheckedForThisSource(TagToPairResourceMapping mapping)
        {
            foreach (var listItem in _controller.CellData)
            {
                if (listItem.SourceTag == mapping.SourceTag && listItem.IsIncluded)
                {
                    return true;
                }
            }
            return false;
        }

        // need to do this for UserControlBase to work with dev ex
        /// <summary>
        /// Vital to call the dispose method of the base class or collections of dev ex user controls will throw an access violation
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: it builds the grid with eight columns, the context menu with five
        /// items, the Load Sources button and the hidden duplicate legend, and wires the grid
        /// events that the handlers above rely on.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            _sourceMappingDataGridView = new GridControl();
            _sourceMappingGridView = new GridView();
            isIncluded = new GridColumn();
            repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            sourceTag = new GridColumn();
            extractQuantity = new GridColumn();
            targetDevice = new GridColumn();
            targetMeasurement = new GridColumn();
            selectedPmeMeasurement = new GridColumn();
            repositoryItemButtonEdit1 = new RepositoryItemButtonEdit();
            TimeZone = new GridColumn();
            ScalingFactor = new GridColumn();
            repositoryItemGridLookUpEdit1 = new RepositoryItemGridLookUpEdit();
            repositoryItemGridLookUpEdit1View = new GridView();
            _loadSourcesButton = new Button();
            cmMappingMenu = new ContextMenuStrip(components);
            batchEditToolStripMenuItem = new ToolStripMenuItem();
            copySourceTagToolStripMenuItem = new ToolStripMenuItem();
            includeSelectedMappingsToolStripMenuItem = new ToolStripMenuItem();
            excludeSelectedMappingsToolStripMenuItem = new ToolStripMenuItem();
            dataGridViewComboBoxColumn1 = new DataGridViewComboBoxColumn();
            dataGridViewComboBoxColumn2 = new DataGridViewComboBoxColumn();
            dataGridViewComboBoxColumn3 = new DataGridViewComboBoxColumn();
            _duplicateWarningLegend = new LabelControl();
            deleteRowsToolStripMenuItem = new ToolStripMenuItem();
            ((ISupportInitialize)_sourceMappingDataGridView).BeginInit();
            ((ISupportInitialize)_sourceMappingGridView).BeginInit();
            ((ISupportInitialize)repositoryItemCheckEdit1).BeginInit();
            ((ISupportInitialize)repositoryItemButtonEdit1).BeginInit();
            ((ISupportInitialize)repositoryItemGridLookUpEdit1).BeginInit();
            ((ISupportInitialize)repositoryItemGridLookUpEdit1View).BeginInit();
            cmMappingMenu.SuspendLayout();
            SuspendLayout();
            // 
            // _sourceMappingDataGridView
            // 
            _sourceMappingDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _sourceMappingDataGridView.Location = new Point(3, 36);
            _sourceMappingDataGridView.MainView = _sourceMappingGridView;
            _sourceMappingDataGridView.Name = "_sourceMappingDataGridView";
            _sourceMappingDataGridView.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemCheckEdit1, repositoryItemGridLookUpEdit1, repositoryItemButtonEdit1 });
            _sourceMappingDataGridView.Size = new Size(918, 463);
            _sourceMappingDataGridView.TabIndex = 0;
            _sourceMappingDataGridView.ViewCollection.AddRange(new BaseView[] { _sourceMappingGridView });
            // 
            // _sourceMappingGridView
            // 
            _sourceMappingGridView.Columns.AddRange(new GridColumn[] { isIncluded, sourceTag, extractQuantity, targetDevice, targetMeasurement, selectedPmeMeasurement, TimeZone, ScalingFactor });
            _sourceMappingGridView.GridControl = _sourceMappingDataGridView;
            _sourceMappingGridView.Name = "_sourceMappingGridView";
            _sourceMappingGridView.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            _sourceMappingGridView.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            _sourceMappingGridView.OptionsCustomization.AllowGroup = false;
            _sourceMappingGridView.OptionsMenu.EnableGroupPanelMenu = false;
            _sourceMappingGridView.OptionsSelection.MultiSelect = true;
            _sourceMappingGridView.OptionsView.ShowAutoFilterRow = true;
            _sourceMappingGridView.OptionsView.ShowGroupExpandCollapseButtons = false;
            _sourceMappingGridView.OptionsView.ShowGroupPanel = false;
            _sourceMappingGridView.CustomDrawCell += SourceMappingGridView_CustomDrawCell;
            _sourceMappingGridView.PopupMenuShowing += gridView1_PopupMenuShowing;
            _sourceMappingGridView.ShowingEditor += _sourceMappingGridView_ShowingEditor;
            _sourceMappingGridView.ShownEditor += _sourceMappingGridView_ShownEditor;
            _sourceMappingGridView.CellValueChanged += gridView1_CellValueChanged;
            _sourceMappingGridView.CellValueChanging += gridView1_CellValueChanging;
            _sourceMappingGridView.ValidateRow += SourceMappingGridView_ValidateRow;
            _sourceMappingGridView.RowUpdated += gridView1_RowUpdated;
            _sourceMappingGridView.MouseDown += _sourceMappingGridView_MouseDown;
            // 
            // isIncluded
            // 
            isIncluded.Caption = "Included";
            isIncluded.ColumnEdit = repositoryItemCheckEdit1;
            isIncluded.FieldName = "IsIncluded";
            isIncluded.Name = "isIncluded";
            isIncluded.OptionsColumn.AllowShowHide = false;
            isIncluded.UnboundType = UnboundColumnType.Boolean;
            isIncluded.Visible = true;
            isIncluded.VisibleIndex = 0;
            isIncluded.Width = 50;
            // 
            // repositoryItemCheckEdit1
            // 
            repositoryItemCheckEdit1.AutoHeight = false;
            repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // sourceTag
            // 
            sourceTag.Caption = "Source Tag";
            sourceTag.FieldName = "SourceTag";
            sourceTag.Name = "sourceTag";
            sourceTag.OptionsColumn.AllowEdit = false;
            sourceTag.OptionsColumn.AllowShowHide = false;
            sourceTag.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            sourceTag.UnboundType = UnboundColumnType.String;
            sourceTag.Visible = true;
            sourceTag.VisibleIndex = 1;
            sourceTag.Width = 193;
            // 
            // extractQuantity
            // 
            extractQuantity.Caption = "Extract Quantity";
            extractQuantity.FieldName = "ExtractQuantity";
            extractQuantity.Name = "extractQuantity";
            extractQuantity.OptionsColumn.AllowEdit = false;
            extractQuantity.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            extractQuantity.Visible = true;
            extractQuantity.VisibleIndex = 2;
            // 
            // targetDevice
            // 
            targetDevice.Caption = "Target Device";
            targetDevice.FieldName = "TargetDevice";
            targetDevice.FilterMode = ColumnFilterMode.DisplayText;
            targetDevice.Name = "targetDevice";
            targetDevice.OptionsColumn.AllowShowHide = false;
            targetDevice.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            targetDevice.UnboundType = UnboundColumnType.String;
            targetDevice.Visible = true;
            targetDevice.VisibleIndex = 3;
            targetDevice.Width = 163;
            // 
            // targetMeasurement
            // 
            targetMeasurement.Caption = "Target Measurement";
            targetMeasurement.FieldName = "TargetMeasurement";
            targetMeasurement.FilterMode = ColumnFilterMode.DisplayText;
            targetMeasurement.Name = "targetMeasurement";
            targetMeasurement.OptionsColumn.AllowShowHide = false;
            targetMeasurement.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            targetMeasurement.Visible = true;
            targetMeasurement.VisibleIndex = 4;
            targetMeasurement.Width = 145;
            // 
            // selectedPmeMeasurement
            // 
            selectedPmeMeasurement.Caption = "PME Measurement";
            selectedPmeMeasurement.ColumnEdit = repositoryItemButtonEdit1;
            selectedPmeMeasurement.FieldName = "PmeMeasurement";
            selectedPmeMeasurement.Name = "selectedPmeMeasurement";
            selectedPmeMeasurement.OptionsColumn.ReadOnly = true;
            selectedPmeMeasurement.Visible = true;
            selectedPmeMeasurement.VisibleIndex = 5;
            // 
            // repositoryItemButtonEdit1
            // 
            repositoryItemButtonEdit1.AutoHeight = false;
            repositoryItemButtonEdit1.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            repositoryItemButtonEdit1.NullText = "Select...";
            repositoryItemButtonEdit1.ButtonClick += repositoryItemButtonEdit1_ButtonClick;
            // 
            // TimeZone
            // 
            TimeZone.Caption = "Time Zone";
            TimeZone.FieldName = "TimeZone";
            TimeZone.FilterMode = ColumnFilterMode.DisplayText;
            TimeZone.Name = "TimeZone";
            TimeZone.OptionsColumn.AllowShowHide = false;
            TimeZone.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            TimeZone.UnboundType = UnboundColumnType.String;
            TimeZone.Visible = true;
            TimeZone.VisibleIndex = 6;
            TimeZone.Width = 74;
            // 
            // ScalingFactor
            // 
            ScalingFactor.Caption = "Scale";
            ScalingFactor.FieldName = "ScalingFactor";
            ScalingFactor.Name = "ScalingFactor";
            ScalingFactor.OptionsColumn.AllowIncrementalSearch = false;
            ScalingFactor.OptionsColumn.AllowShowHide = false;
            ScalingFactor.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Equals;
            ScalingFactor.Visible = true;
            ScalingFactor.VisibleIndex = 7;
            ScalingFactor.Width = 37;
            // 
            // repositoryItemGridLookUpEdit1
            // 
            repositoryItemGridLookUpEdit1.AutoHeight = false;
            repositoryItemGridLookUpEdit1.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            repositoryItemGridLookUpEdit1.Name = "repositoryItemGridLookUpEdit1";
            repositoryItemGridLookUpEdit1.View = repositoryItemGridLookUpEdit1View;
            // 
            // repositoryItemGridLookUpEdit1View
            // 
            repositoryItemGridLookUpEdit1View.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            repositoryItemGridLookUpEdit1View.Name = "repositoryItemGridLookUpEdit1View";
            repositoryItemGridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            repositoryItemGridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            // 
            // _loadSourcesButton
            // 
            _loadSourcesButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _loadSourcesButton.Location = new Point(3, 505);
            _loadSourcesButton.Name = "_loadSourcesButton";
            _loadSourcesButton.Size = new Size(93, 23);
            _loadSourcesButton.TabIndex = 1;
            _loadSourcesButton.Text = "Load Sources";
            _loadSourcesButton.UseVisualStyleBackColor = true;
            _loadSourcesButton.Click += LoadSourcesButtonClick;
            // 
            // cmMappingMenu
            // 
            cmMappingMenu.Items.AddRange(new ToolStripItem[] { batchEditToolStripMenuItem, copySourceTagToolStripMenuItem, includeSelectedMappingsToolStripMenuItem, excludeSelectedMappingsToolStripMenuItem, deleteRowsToolStripMenuItem });
            cmMappingMenu.Name = "contextMenuStrip1";
            cmMappingMenu.Size = new Size(226, 136);
            cmMappingMenu.Text = "contextMenuStrip1a";
            // 
            // batchEditToolStripMenuItem
            // 
            batchEditToolStripMenuItem.Name = "batchEditToolStripMenuItem";
            batchEditToolStripMenuItem.Size = new Size(225, 22);
            batchEditToolStripMenuItem.Text = "Batch Edit...";
            batchEditToolStripMenuItem.Click += BatchEditToolStripMenuItem_Click;
            // 
            // copySourceTagToolStripMenuItem
            // 
            copySourceTagToolStripMenuItem.Name = "copySourceTagToolStripMenuItem";
            copySourceTagToolStripMenuItem.Size = new Size(225, 22);
            copySourceTagToolStripMenuItem.Text = "Copy Source Tag(s)";
            copySourceTagToolStripMenuItem.Click += CopySourceTagToolStripMenuItem_Click;
            // 
            // includeSelectedMappingsToolStripMenuItem
            // 
            includeSelectedMappingsToolStripMenuItem.Name = "includeSelectedMappingsToolStripMenuItem";
            includeSelectedMappingsToolStripMenuItem.Size = new Size(225, 22);
            includeSelectedMappingsToolStripMenuItem.Text = "Include Selected Mapping(s)";
            includeSelectedMappingsToolStripMenuItem.Click += IncludeSelectedMappingsToolStripMenuItem_Click;
            // 
            // excludeSelectedMappingsToolStripMenuItem
            // 
            excludeSelectedMappingsToolStripMenuItem.Name = "excludeSelectedMappingsToolStripMenuItem";
            excludeSelectedMappingsToolStripMenuItem.Size = new Size(225, 22);
            excludeSelectedMappingsToolStripMenuItem.Text = "Exclude Selected Mapping(s)";
            excludeSelectedMappingsToolStripMenuItem.Click += ExcludeSelectedMappingsToolStripMenuItem_Click;
            // 
            // dataGridViewComboBoxColumn1
            // 
            dataGridViewComboBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dataGridViewComboBoxColumn1.DataPropertyName = "TimeZone";
            dataGridViewComboBoxColumn1.HeaderText = "Time Zone";
            dataGridViewComboBoxColumn1.MinimumWidth = 50;
            dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            dataGridViewComboBoxColumn1.Sorted = true;
            dataGridViewComboBoxColumn1.SortMode = DataGridViewColumnSortMode.Automatic;
            dataGridViewComboBoxColumn1.Width = 150;
            // 
            // dataGridViewComboBoxColumn2
            // 
            dataGridViewComboBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewComboBoxColumn2.DataPropertyName = "TargetDevice";
            dataGridViewComboBoxColumn2.HeaderText = "Target Device";
            dataGridViewComboBoxColumn2.MinimumWidth = 50;
            dataGridViewComboBoxColumn2.Name = "dataGridViewComboBoxColumn2";
            dataGridViewComboBoxColumn2.Sorted = true;
            dataGridViewComboBoxColumn2.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewComboBoxColumn3
            // 
            dataGridViewComboBoxColumn3.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewComboBoxColumn3.DataPropertyName = "TargetMeasurement";
            dataGridViewComboBoxColumn3.FillWeight = 75F;
            dataGridViewComboBoxColumn3.HeaderText = "Target Measurement";
            dataGridViewComboBoxColumn3.MinimumWidth = 50;
            dataGridViewComboBoxColumn3.Name = "dataGridViewComboBoxColumn3";
            dataGridViewComboBoxColumn3.Sorted = true;
            dataGridViewComboBoxColumn3.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // _duplicateWarningLegend
            // 
            _duplicateWarningLegend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _duplicateWarningLegend.Appearance.ForeColor = Color.Red;
            _duplicateWarningLegend.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
            _duplicateWarningLegend.Location = new Point(405, 507);
            _duplicateWarningLegend.Name = "_duplicateWarningLegend";
            _duplicateWarningLegend.Padding = new System.Windows.Forms.Padding(3);
            _duplicateWarningLegend.Size = new Size(516, 19);
            _duplicateWarningLegend.TabIndex = 2;
            _duplicateWarningLegend.Text = "Red text indicates that two or more source tags are mapped to the same target device and measurement.";
            _duplicateWarningLegend.Visible = false;
            // 
            // deleteRowsToolStripMenuItem
            // 
            deleteRowsToolStripMenuItem.Name = "deleteRowsToolStripMenuItem";
            deleteRowsToolStripMenuItem.Size = new Size(225, 22);
            deleteRowsToolStripMenuItem.Text = "Delete Row(s)...";
            deleteRowsToolStripMenuItem.Click += DeleteRowsToolStripMenuItem_Click;
            // 
            // TagToPairResourceMapperEditor
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(_duplicateWarningLegend);
            Controls.Add(_loadSourcesButton);
            Controls.Add(_sourceMappingDataGridView);
            Name = "TagToPairResourceMapperEditor";
            Size = new Size(924, 531);
            ((ISupportInitialize)_sourceMappingDataGridView).EndInit();
            ((ISupportInitialize)_sourceMappingGridView).EndInit();
            ((ISupportInitialize)repositoryItemCheckEdit1).EndInit();
            ((ISupportInitialize)repositoryItemButtonEdit1).EndInit();
            ((ISupportInitialize)repositoryItemGridLookUpEdit1).EndInit();
            ((ISupportInitialize)repositoryItemGridLookUpEdit1View).EndInit();
            cmMappingMenu.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
