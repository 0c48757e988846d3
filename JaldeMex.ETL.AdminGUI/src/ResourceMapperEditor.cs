/*
 * Lets a user edit a static resource mapper's source mappings, quantity mappings and
 * source-quantity pairs in bound grids, and choose its mapping mode and default timezone.
 * Assigning Mapper builds filterable views over the mapper's own lists and binds them. It then
 * sets the radio buttons, add buttons and timezone controls from the mapper and from whatever
 * extract and load tasks are already assigned. Reading Mapper copies the radio and timezone
 * choices back into the mapper. Adding pairs (each selected source with each selected quantity, or
 * sources matched to quantities by start name) and recommending pairs each run as a GenericTask
 * while the control is disabled, and a TaskComplete handler then rebuilds the pair view and
 * re-enables the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.AdminTool;
using JaldeMex.ETL.Core;
using System.Windows.Forms;
using Equin.ApplicationFramework;
using ValreNex.Tactical.Common.SolutionTemplate.Components.DataGridViewControls;
using System.Drawing;
using System.Linq;

namespace JaldeMex.ETL.AdminGUI
{
    public partial class ResourceMapperEditor : UserControlBase, IResourceMapperEditor
    {
        #region Members
        /// <summary>
        /// Mapper as last handed to the setter; the getter returns this same reference after
        /// writing the form's choices into it.
        /// </summary>
        private ResourceMapper _mapper;
        /// <summary>
        /// Same object as _mapper when it is a StaticResourceMapper, otherwise null. When null,
        /// UpdateFormFromMapper returns at once and the Mapper getter writes nothing back, so the
        /// form only tracks a StaticResourceMapper.
        /// </summary>
        private StaticResourceMapper _staticMapper;
        /// <summary>
        /// Read by UpdateButtonAddSelected, UpdateTimezoneDisplays and RecommendPairs_DoWork to
        /// decide which add button, timezone controls and pair recommender apply.
        /// </summary>
        private ISourceQuantityTask _extractTask;
        private ISourceQuantityTask _loadTask;

        /// <summary>
        /// Sortable, filterable views over the mapper's own lists, rebuilt on every
        /// UpdateFormFromMapper. Grid rows bound through them carry ObjectView wrappers as
        /// DataBoundItem, which the add routines unwrap with .Object to reach the mapping itself.
        /// </summary>
        private BindingListView<SourceMapping> _sourceMappings;
        private BindingListView<QuantityMapping> _quantityMappings;
        /// <summary>
        /// Also rebuilt by both TaskComplete handlers, so the pair grid shows the list the mapper
        /// holds after pairs are added or recommended.
        /// </summary>
        private BindingListView<SourceQuantityMapping> _sourceQuantityMappings;
        private DataGridView _activeDataGridView;
        private DataGridView _activeChildDataGridView;
        private string _selectedTimezone;
        private List<object> m_ResourcesForDeletetion;
        // For the Binding of the Resource Source Table
        private BindingSource m_ParentBindingSource;
        // For the Binding of the Resource Quantity Table
        private BindingSource m_ChildBindingSource;
        // For the Binding of the Downstream Device Type Resource Quantity Table
        private BindingSource m_DSBindingSource;
        // Keeps a list of the downstreamdevices being deleted.
        private List<object> m_DSResourcesForDeletetion;

        #region UI Elements
        private BindingSource sourceMappingBindingSource;
        private BindingSource quantityMappingBindingSource;
        private System.Windows.Forms.SplitContainer scSourceQuantityMaster;
        private System.Windows.Forms.GroupBox gbBulkMappings;
        private System.Windows.Forms.SplitContainer scSourceQuantity;
        private System.Windows.Forms.Label lblBulkSourceMappings;
        private System.Windows.Forms.DataGridView dgvSourceMappings;
        private System.Windows.Forms.Label lblBulkQuantityMappings;
        private System.Windows.Forms.DataGridView dgvQuantityMappings;
        private System.Windows.Forms.Button btnAddSelected;
        private System.Windows.Forms.Button btnAddOneToOneSelected;
        private System.Windows.Forms.GroupBox gbAutoPopulateOptions;
        private System.Windows.Forms.Button btnPopulate;
        private System.ComponentModel.BackgroundWorker bwPopulate;
        private System.Windows.Forms.Label lblPopulateResults;
        private BindingSource sourceQuantityMappingBindingSource;
        private BindingSource quantitiesBindingSource;
        private BindingSource endSourceSelectionsBindingSource;
        private BindingSource endQuantitySelectionsBindingSource;
        private CustomDataGridViewComboBoxColumn customDataGridViewComboBoxColumn1;
        private System.Windows.Forms.ContextMenuStrip cmMappings;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.BindingSource sourceTimezoneBindingSource;
        private System.Windows.Forms.ComboBox cbDefualtTimezone;
        private System.Windows.Forms.TableLayoutPanel tlpPopulation;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disableToolStripMenuItem;
        private System.Windows.Forms.BindingSource defaultTimezoneBindingSource;
        private System.Windows.Forms.RadioButton rbSourceMapper_AutoMap;
        private System.Windows.Forms.RadioButton rbSourceMapper_UseList;
        private System.Windows.Forms.ContextMenuStrip cmSourceColumnChooser;
        private System.Windows.Forms.ToolStripMenuItem dgvSourceColumChooserToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tsSourceStartID;
        private System.Windows.Forms.ToolStripMenuItem tsSourceResourceType;
        private System.Windows.Forms.ToolStripMenuItem tsSourceNamespace;
        private System.Windows.Forms.ContextMenuStrip cmQuantityColumnChooser;
        private System.Windows.Forms.ToolStripMenuItem dgvQuantityColumChooserToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tsQuantityStartID;
        private System.Windows.Forms.ToolStripMenuItem tsQuantityResourceType;
        private System.Windows.Forms.ToolStripMenuItem tsQuantityNamespace;
        private System.Windows.Forms.ToolStripMenuItem tsQuantityScaling;
        private System.Windows.Forms.Button btnRecommendPairs;
        private System.Windows.Forms.RadioButton rbSourceMapper_AutoPair;
        private System.Windows.Forms.GroupBox gbSourceQuantityPairs;
        private System.Windows.Forms.Label lblAutoSourceMappings;
        private System.Windows.Forms.SplitContainer scPairMappings;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView sourceQuantityMappingDataGridView;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DataGridView quantitesDataGridView;
        private System.Windows.Forms.CheckBox chkDiscoverNewOnly;
        private System.Windows.Forms.ToolStripMenuItem endNamePrefixToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setTimezoneToolStripMenuItem;
        private System.Windows.Forms.DataGridViewImageColumn sourceColState;
        private System.Windows.Forms.DataGridViewCheckBoxColumn importDataGridViewCheckBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvtcPairsSourceStartName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvtcPairsSourceEndName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcSourceQuantityMappingTimezone;
        private System.Windows.Forms.ToolStripMenuItem editDownstreamDeviceToolStripMenuItem;
        private System.Windows.Forms.DataGridViewImageColumn quantityColState;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvtcPairsQuantityStartName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvtcPairsQuantityEndName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcQuantityStartID;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcQuantityResourceType;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcQuantityStartNameSpace;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcQuantityStartName;
        private CustomDataGridViewComboBoxColumn dgvcQuantityEndName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcQuantityScalingFactor;
        private System.Windows.Forms.CheckBox preserveEntriesWithEndNamesCheckBox;
        private System.Windows.Forms.ToolStripMenuItem setSourceStartNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewAssociatedQuantitiesToolStripMenuItem;

        private readonly Dictionary<string, Bitmap> _bitmapCache = new Dictionary<string, Bitmap>();
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcSourceStartID;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcSourceResourceType;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcSourceStartNameSpace;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcSourceStartName;
        private CustomDataGridViewComboBoxColumn dgvcSourceEndName;
        private System.Windows.Forms.DataGridViewComboBoxColumn dgvcSourceMappingTimezone;
        private System.Windows.Forms.ToolStripMenuItem editQuantityEndNameToolStripMenuItem;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox _sourceEndNameFilter;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox _sourceStartNameFilter;
        private System.Windows.Forms.TableLayoutPanel _sourceFilterPanel;
        private System.Windows.Forms.TableLayoutPanel _quantityFilterPanel;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox _quantityStartIdFilter;
        private System.Windows.Forms.TextBox _quantityStartNameFilter;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox _quantityEndNameFilter;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox _sourceQuantityStartNameFilter;
        private System.Windows.Forms.TextBox _sourceQuantityEndNameFilter;
        private System.Windows.Forms.ComboBox _sourceQuantityImportFilter;
        private System.Windows.Forms.ToolStripMenuItem editSourceEndNameToolStripMenuItem;
        #endregion UI Elements

        private DataResource _associatedResourceLookupContext = null;
        private bool _isCallUpdateFormAfterLookupEnabled = false;
        private System.ComponentModel.IContainer components = null;
        #endregion Members

        private const string CPreserveEntriesWithNonEmptyEndNamesPromptMessage = "You are about to repopulate the Source Mappings and Quantity Mappings working areas. You have chosen to \"Keep Entries With an End Name\". You must save your job using the Apply button before running Populate in order to preserve any changes made during this editing session.  Would you like to continue with the lookup?  Any unsaved changes to the Source Mappings or Quantity Mappings will be lost.  Press Yes to continue the Populate operation and discard changes made during this editing session. Press No to cancel the Populate operation.";
        private const string CPreserveEntriesWithNonEmptyEndNamesPromptCaption = "Proceed with lookup?";
        private const int MaxNumberSourcesInWarningMessages = 7;

        #region Constructors
        /// <summary>
        /// After the designer creates the controls, the timezone grid column and the default
        /// timezone combo box each receive the result of their own GetSystemTimeZones call.
        /// </summary>
        public ResourceMapperEditor()
        {
            this.InitializeComponent();
            this.sourceTimezoneBindingSource.DataSource = IONTimeZoneBase.GetSystemTimeZones(); ;
            this.defaultTimezoneBindingSource.DataSource = IONTimeZoneBase.GetSystemTimeZones();
        }
        #endregion Constructors

        #region IResourceMapperEditor Interface Members
        public ResourceMapper Mapper
        {
            // Before returning, the getter copies the checked radio button into
            // ResourceMappingMode and the combo box's selected value into DefaultTimezone, so a
            // static mapper read back from here reflects what the form shows.
            get
            {
                if (_staticMapper != null)
                {
                    // The buttons are tested in this order. If none is checked, the getter throws
                    // ApplicationException rather than return a mapper whose mode does not match
                    // the form.
                    if (rbSourceMapper_AutoMap.Checked)
                        _staticMapper.ResourceMappingMode = ResourceMappingMode.AutoSourceDiscovery;
                    else if (rbSourceMapper_UseList.Checked)
                        _staticMapper.ResourceMappingMode = ResourceMappingMode.Manual;
                    else if (rbSourceMapper_AutoPair.Checked)
                        _staticMapper.ResourceMappingMode = ResourceMappingMode.AutoPairDiscovery;
                    else
                        throw new ApplicationException("None of the expected mapping modes radio buttons were selected.");

                    // An InvalidOperationException raised while reading the combo box or setting
                    // DefaultTimezone is swallowed, leaving the mapper's previous DefaultTimezone;
                    // a null SelectedValue also leaves it unchanged.
                    try
                    {
                        if(cbDefualtTimezone.SelectedValue != null)
                            _staticMapper.DefaultTimezone = cbDefualtTimezone.SelectedValue.ToString();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                return _mapper;
            }
            set
            {
                _mapper = value;
                // The as-cast yields null for any other mapper type, so binding below happens only
                // for a StaticResourceMapper.
                _staticMapper = _mapper as StaticResourceMapper;

                UpdateFormFromMapper();
            }
        }

        public PositionManager PositionCounterManager { get; set; }

        /// <summary>
        /// Publicly write-only. Button and timezone visibility are computed from it only when
        /// UpdateFormFromMapper runs, so a task assigned after Mapper takes effect on the next
        /// UpdateDisplay.
        /// </summary>
        public ISourceQuantityTask ExtractTask
        {
            private get { return _extractTask; }
            set { _extractTask = value; }
        }
        public IPositionCounterExtractTask PositionCounterKeyProviderExtractTask { private get; set; }
        public ISourceQuantityTask LoadTask
        {
            private get { return _loadTask; }
            set { _loadTask = value; }
        }
        /// <summary>
        /// Only RecommendPairs_DoWork reads this flag; when false, PairRecommenderLoadTask is not
        /// used for the lookup. UpdateButtonAddSelected consults PairRecommenderLoadTask without
        /// it.
        /// </summary>
        public bool IsLoadTaskPairRecommenderFeatureEnabled { get; set; }
        public IPairRecommender PairRecommenderLoadTask { get; set; }


        /// <summary>
        /// Re-runs the full rebind from the current mapper, for example after ExtractTask or
        /// PairRecommenderLoadTask has changed.
        /// </summary>
        public void UpdateDisplay()
        {
            UpdateFormFromMapper();
        }
        #endregion

        /// <summary>
        /// Rebinds every grid and selection list to the static mapper's collections, then sets
        /// buttons, timezone controls and radio buttons. Binding comes first because the later
        /// steps can change the mapper's default timezone and the checked mode.
        /// </summary>
        private void UpdateFormFromMapper()
        {
            // With no static mapper, nothing is cleared; the grids keep whatever they were last
            // bound to.
            if (_staticMapper == null)
                return;

            lblPopulateResults.Text = String.Empty;

            // A fresh view is built over the mapper's list each time, so the text filter is
            // reapplied right after binding.
            _sourceMappings = new BindingListView<SourceMapping>(_staticMapper.SourceMappings);
            sourceMappingBindingSource.DataSource = _sourceMappings;
            this.ApplySourceMappingTextFilter();

            _quantityMappings = new BindingListView<QuantityMapping>(_staticMapper.QuantityMappings);
            quantityMappingBindingSource.DataSource = _quantityMappings;
            this.ApplyQuantityMappingTextFilter();

            _sourceQuantityMappings = new BindingListView<SourceQuantityMapping>(_staticMapper.SourceQuantityMappings);
            quantitiesBindingSource.DataMember = string.Empty; // Mono reads the current pair of a list just bound before moving to it
            sourceQuantityMappingBindingSource.DataSource = this._sourceQuantityMappings;
            this.ApplySourceQuantityFilter();

            // Restored only after the pair list is bound, so the quantities binding resolves
            // QuantitiesView against the new pair list.
            quantitiesBindingSource.DataMember = "QuantitiesView";

            // These selection lists are bound to the mapper's collections directly, without a
            // BindingListView, so no filter is applied to them here.
            endSourceSelectionsBindingSource.DataSource = _staticMapper.EndSourceSelections;
            endQuantitySelectionsBindingSource.DataSource = _staticMapper.EndQuantitySelections;

            // ResetBindings(false) makes bound controls reread every item; false states that the
            // item properties have not changed.
            sourceMappingBindingSource.ResetBindings(false);
            quantityMappingBindingSource.ResetBindings(false);
            sourceQuantityMappingBindingSource.ResetBindings(false);
            quantitiesBindingSource.ResetBindings(false);
            endSourceSelectionsBindingSource.ResetBindings(false);
            endQuantitySelectionsBindingSource.ResetBindings(false);

            // UpdateTimezoneDisplays may write a default timezone into the mapper, and
            // UpdateButtonAddSelected may request a switch to Manual mode, before the radio
            // buttons are set from the mode below.
            UpdateButtonAddSelected();
            UpdateTimezoneDisplays();

            // Each mode checks exactly one radio button, for example AutoSourceDiscovery checks
            // rbSourceMapper_AutoMap, which is the same mapping the Mapper getter reverses.
            switch (_staticMapper.ResourceMappingMode)
            {
                case ResourceMappingMode.Manual:
                    rbSourceMapper_UseList.Checked = true;
                    rbSourceMapper_AutoMap.Checked = false;
                    rbSourceMapper_AutoPair.Checked = false;
                    break;
                case ResourceMappingMode.AutoSourceDiscovery:
                    rbSourceMapper_UseList.Checked = false;
                    rbSourceMapper_AutoMap.Checked = true;
                    rbSourceMapper_AutoPair.Checked = false;
                    break;
                case ResourceMappingMode.AutoPairDiscovery:
                    rbSourceMapper_UseList.Checked = false;
                    rbSourceMapper_AutoMap.Checked = false;
                    rbSourceMapper_AutoPair.Checked = true;
                    break;
                default:
                    // A mode outside the three handled values stops the rebind with an
                    // ApplicationException.
                    throw new ApplicationException("Unknown ResourceMappingMode: " + _staticMapper.ResourceMappingMode);
            }
        }

        /// <summary>
        /// Chooses between the many-to-many and one-to-one add buttons, and shows the pair
        /// recommendation controls when the extract task, or failing that the load task, can
        /// recommend pairs.
        /// </summary>
        private void UpdateButtonAddSelected()
        {
            //reset the visibility
            btnAddSelected.Visible = true;
            // Defaults to the many-to-many button; only the check below switches to the one-to-one
            // button.
            btnAddOneToOneSelected.Visible = false;

            //Config task: determine whether to display btnAddSelected button or btnAddOneToOneSelected    
            IMappingConfigurationCoreOptions ExtractTaskAsConfigTask = _extractTask as IMappingConfigurationCoreOptions;

            if (ExtractTaskAsConfigTask != null)
            {
                // BaseType is compared for equality, so only a task whose direct base class is
                // TagBasedThreadExtractTask matches; TagBasedThreadExtractTask itself or a deeper
                // subclass keeps the many-to-many button.
                if (_extractTask.GetType().BaseType == typeof(TagBasedThreadExtractTask))
                {
                    btnAddSelected.Visible = false;
                    btnAddOneToOneSelected.Visible = true;
                }
            }

            //Pair recommender - enable/disable Auto Pair radio button and Recommend pairs button
            var extractTaskAsPairRecommender = _extractTask as IPairRecommender;
            // PairRecommenderLoadTask is used here whatever
            // IsLoadTaskPairRecommenderFeatureEnabled says; only the lookup itself checks that
            // flag.
            var loadTaskAsPairRecommender = PairRecommenderLoadTask;
            var extractTaskSupportsRecommender = extractTaskAsPairRecommender != null && extractTaskAsPairRecommender.IsRecommendPairsFeatureAvailable;
            var loadTaskSupportsRecommender = loadTaskAsPairRecommender != null && loadTaskAsPairRecommender.IsRecommendPairsFeatureAvailable;

            if (extractTaskSupportsRecommender || loadTaskSupportsRecommender)
            {
                // The extract task wins when both can recommend, which is the same default
                // RecommendPairs_DoWork starts from.
                var pairRecommenderTask = extractTaskSupportsRecommender ? extractTaskAsPairRecommender : loadTaskAsPairRecommender;

                btnRecommendPairs.Visible = true;
                chkDiscoverNewOnly.Visible = true;
                if (pairRecommenderTask != null)
                {
                    // Auto Pair mode is offered only when the chosen task can also recommend at
                    // run time; the Recommend Pairs button and the new-only check box show either
                    // way.
                    if (pairRecommenderTask.IsRuntimeRecommendPairsSupported)
                    {
                        rbSourceMapper_AutoPair.Visible = true;
                    }
                    else { rbSourceMapper_AutoPair.Visible = false; }
                }
            }
            else
            {
                // With no recommender, all pair recommendation controls are hidden, and an Auto
                // Pair mode already checked is handed to UpdateFormBasedOnMappingMode as Manual.
                btnRecommendPairs.Visible = false;
                chkDiscoverNewOnly.Visible = false;
                rbSourceMapper_AutoPair.Visible = false;
                //if AutoPair mode is enabled in MappingConfigurationView Load
                if (rbSourceMapper_AutoPair.Checked) { UpdateFormBasedOnMappingMode(ResourceMappingMode.Manual); }
            }
        }

        /// <summary>
        /// Shows the per-mapping and default timezone controls, and makes sure the mapper has a
        /// default timezone before selecting it in the combo box.
        /// </summary>
        private void UpdateTimezoneDisplays()
        {
            cbDefualtTimezone.Visible = true;
            dgvcSourceMappingTimezone.Visible = true;
            dgvcSourceQuantityMappingTimezone.Visible = true;
            // The controls are hidden only when the extract task reports its own source timezone
            // information; with no extract task, or one of another type, they stay visible.
            ISourceQuantityExtractTask ExtractTaskAsSourceQuantityTask = this._extractTask as ISourceQuantityExtractTask;
            if (ExtractTaskAsSourceQuantityTask != null)
            {
                if (ExtractTaskAsSourceQuantityTask.HasSourceTimeZoneInformation)
                {
                    cbDefualtTimezone.Visible = false;
                    dgvcSourceMappingTimezone.Visible = false;
                    dgvcSourceQuantityMappingTimezone.Visible = false;
                }
            }

            // An empty default is replaced in the mapper itself with the current zone's
            // StandardName, so merely displaying a mapper can change it. A null default is not
            // equal to String.Empty and is passed to the combo box unchanged.
            if (this._staticMapper.DefaultTimezone == String.Empty)
                this._staticMapper.DefaultTimezone = IONTimeZoneBase.CurrentIONTimeZone.StandardName;

            this.cbDefualtTimezone.SelectedValue = this._staticMapper.DefaultTimezone;
        }

        /// <summary>
        /// Passes a worker task's percentage on to this control's listeners as a new ProgressArgs
        /// from this control.
        /// </summary>
        void simple_ProgressChanged(object sender, ProgressArgs e)
        {
            OnProgressBarUpdate(this, new ProgressArgs(e.PercentageComplete));
        }

        /// <summary>
        /// Pairs every selected source with every selected quantity on a GenericTask. Both grids
        /// need at least one selected row, and rows are selected through the leftmost column, as
        /// the messages say.
        /// </summary>
        private void btnAddSelected_Click(object sender, EventArgs e)
        {
            //Verify if a row was selected from the source mappings
            if (!(dgvSourceMappings.SelectedRows.Count > 0))
            {
                MessageBox.Show(@"Please select one or more source mappings by selecting the row from the leftmost column.", @"No source mappings selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            //Verify if a row was selected from the quantity mappings
            if (!(dgvQuantityMappings.SelectedRows.Count > 0))
            {
                MessageBox.Show(@"Please select one or more quantity mappings by selecting the row from the leftmost column.", @"No quantity mappings selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The control stays disabled until addPairsWorkerTask_TaskComplete re-enables it,
            // keeping user input off the grids while the worker reads their selections.
            Enabled = false;

            // The count is the product of both selections, for example 3 sources and 4 quantities
            // give "Adding 12 Pairs...".
            OnStatusBarUpdate(this, new StatusArgs(string.Format("Adding {0} Pairs...", dgvSourceMappings.SelectedRows.Count * dgvQuantityMappings.SelectedRows.Count)));
            GenericTask addPairsWorkerTask = new GenericTask(PairsAdd_DoWork);
            addPairsWorkerTask.ProgressChanged += simple_ProgressChanged;
            addPairsWorkerTask.TaskComplete += addPairsWorkerTask_TaskComplete;
            addPairsWorkerTask.StartTask();
        }

        /// <summary>
        /// Shared by both add buttons. Only the pair view is rebuilt; the source and quantity views
        /// stay as they are. The status text is then cleared and the control re-enabled.
        /// </summary>
        void addPairsWorkerTask_TaskComplete(object sender, EventArgs e)
        {
            _sourceQuantityMappings = new BindingListView<SourceQuantityMapping>(_staticMapper.SourceQuantityMappings);
            quantitiesBindingSource.DataMember = string.Empty; // Mono reads the current pair of a list just bound before moving to it
            sourceQuantityMappingBindingSource.DataSource = _sourceQuantityMappings;
            quantitiesBindingSource.DataMember = "QuantitiesView";
            OnStatusBarUpdate(this, new StatusArgs(String.Empty));
            Enabled = true;
        }

        /// <summary>
        /// Same rebuild as the add handler, except that the status text set by
        /// btnRecommendPairs_Click is not cleared here.
        /// </summary>
        void recommendPairsWorkerTask_TaskComplete(object sender, EventArgs e)
        {
            _sourceQuantityMappings = new BindingListView<SourceQuantityMapping>(_staticMapper.SourceQuantityMappings);
            quantitiesBindingSource.DataMember = string.Empty; // Mono reads the current pair of a list just bound before moving to it
            sourceQuantityMappingBindingSource.DataSource = _sourceQuantityMappings;
            quantitiesBindingSource.DataMember = "QuantitiesView";
            Enabled = true;
        }

        /// <summary>
        /// Collects the selected sources and quantities, then hands each source to the mapper
        /// together with its own cloned copy of every selected quantity.
        /// </summary>
        private void PairsAdd_DoWork()
        {
            // Clone the Selected Rows for the sources as they are going to be set for null
            //later on when the edit session gets rebinded
            List<SourceMapping> srcSources = new List<SourceMapping>(dgvSourceMappings.SelectedRows.Count);
            // Rows are read from last to first, so both lists hold the selection in reverse
            // SelectedRows order. Rows with no bound item are skipped.
            for (int count = dgvSourceMappings.SelectedRows.Count - 1; count >= 0; count--)
            {
                if (dgvSourceMappings.SelectedRows[count].DataBoundItem != null)
                {
                    SourceMapping selectedSource = ((ObjectView<SourceMapping>)dgvSourceMappings.SelectedRows[count].DataBoundItem).Object;
                    srcSources.Add(selectedSource);
                }
            }

            // Clone teh Selected Rows for the Quantities as they are going to be set for null
            //later on when the edit session gets rebinded
            List<QuantityMapping> srcQuantities = new List<QuantityMapping>(dgvQuantityMappings.SelectedRows.Count);
            for (int count = dgvQuantityMappings.SelectedRows.Count - 1; count >= 0; count--)
            {
                if (dgvQuantityMappings.SelectedRows[count].DataBoundItem != null)
                {
                    QuantityMapping selectedQuantity = ((ObjectView<QuantityMapping>)dgvQuantityMappings.SelectedRows[count].DataBoundItem).Object;
                    srcQuantities.Add(selectedQuantity);
                }
            }

            // Each source gets its own clones of the quantities, but sources are passed as the same
            // objects. Pairs built here therefore share no QuantityMapping instances, neither with
            // each other nor with the quantity working list.
            foreach (SourceMapping source in srcSources)
            {
                // For example, 2 sources and 3 quantities give two calls, each with one source and
                // three fresh clones, six clones in all.
                _staticMapper.AddSourceQuantityMappings(new List<SourceMapping> { source }, srcQuantities.ConvertAll(quantity => quantity.Clone()));
            }
        }

        /// <summary>
        /// Pairs each selected source with at most one selected quantity of the same start name;
        /// the checks match btnAddSelected_Click.
        /// </summary>
        private void btnAddOneToOneSelected_Click(object sender, EventArgs e)
        {
            //Verify if a row was selected from the source mappings
            if (!(dgvSourceMappings.SelectedRows.Count > 0))
            {
                MessageBox.Show(@"Please select one or more source mappings by selecting the row from the leftmost column.", @"No source mappings selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            //Verify if a row was selected from the quantity mappings
            if (!(dgvQuantityMappings.SelectedRows.Count > 0))
            {
                MessageBox.Show(@"Please select one or more quantity mappings by selecting the row from the leftmost column.", @"No quantity mappings selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }


            Enabled = false;

            // The count is the number of selected sources, so it is an upper bound: sources that
            // find no quantity with their start name add nothing.
            OnStatusBarUpdate(this, new StatusArgs(string.Format("Adding {0} Pairs...", dgvSourceMappings.SelectedRows.Count)));
            GenericTask addPairsWorkerTask = new GenericTask(PairsOneToOneAdd_DoWork);
            addPairsWorkerTask.ProgressChanged += simple_ProgressChanged;
            addPairsWorkerTask.TaskComplete += addPairsWorkerTask_TaskComplete;
            addPairsWorkerTask.StartTask();
        }

        /// <summary>
        /// Matches each selected source to a selected quantity by StartName and adds each match as
        /// its own one-source, one-quantity call to the mapper.
        /// </summary>
        private void PairsOneToOneAdd_DoWork()
        {
            //Clone the Selected Rows for the sources as they are going to be set for null
            //later on when the edit session gets rebinded
            List<SourceMapping> srcSources = new List<SourceMapping>(dgvSourceMappings.SelectedRows.Count);
            for (int count = dgvSourceMappings.SelectedRows.Count - 1; count >= 0; count--)
            {
                if (dgvSourceMappings.SelectedRows[count].DataBoundItem != null)
                {
                    SourceMapping selectedSource = ((ObjectView<SourceMapping>)dgvSourceMappings.SelectedRows[count].DataBoundItem).Object;
                    srcSources.Add(selectedSource);
                }
            }

            //Clone the Selected Rows for the Quantities as they are going to be set for null
            //later on when the edit session gets rebinded
            List<QuantityMapping> srcQuantities = new List<QuantityMapping>(dgvQuantityMappings.SelectedRows.Count);
            for (int count = dgvQuantityMappings.SelectedRows.Count - 1; count >= 0; count--)
            {
                if (dgvQuantityMappings.SelectedRows[count].DataBoundItem != null)
                {
                    QuantityMapping selectedQuantity = ((ObjectView<QuantityMapping>)dgvQuantityMappings.SelectedRows[count].DataBoundItem).Object;
                    srcQuantities.Add(selectedQuantity);
                }
            }

            //process the sources - one at a time with associated quantity                  
            for (int j = 0; j < srcSources.Count; j++)
            {
                List<SourceMapping> srcSource = new List<SourceMapping>(1); 
                List<QuantityMapping> srcQuantity = new List<QuantityMapping>(1);
                srcSource.Add(srcSources[j]);
                //check if the source name and quantity name are same
                bool quanRecordAdded = false;
                // The quantity at the same position is tried first, then a scan. For example,
                // sources [A, B] and quantities [B, A] miss at both positions, and the scan finds
                // A for A and B for B. The comparison is string.Equals, which is ordinal and
                // case-sensitive.
                if (j < srcQuantities.Count && srcSources[j].StartName.Equals(srcQuantities[j].StartName))
                {
                    srcQuantity.Add(srcQuantities[j]);
                    quanRecordAdded = true;
                }
                else
                {
                    //loop through the quantities to see if there is any name match
                    foreach (QuantityMapping qu in srcQuantities)
                    {
                        //if there is match, get the first matched quan and exit the loop
                        if (qu.StartName.Equals(srcSources[j].StartName))
                        {
                            // The first match wins. Quantities are passed without cloning, unlike
                            // PairsAdd_DoWork, so two sources with the same start name both
                            // receive the same QuantityMapping object.
                            srcQuantity.Add(qu);
                            quanRecordAdded = true;
                            break;
                        }
                    }
                }
                //if there is no match, skip the row
                if (quanRecordAdded)
                    _staticMapper.AddSourceQuantityMappings(srcSource, srcQuantity);
            }
        }

        /// <summary>
        /// Confirms with a message that depends on chkDiscoverNewOnly, then runs the lookup on a
        /// GenericTask with the control disabled.
        /// </summary>
        private void btnRecommendPairs_Click(object sender, EventArgs e)
        {
            string messageType;
            if (chkDiscoverNewOnly.Checked)
                messageType = "Recommended pairs will be added to the existing pairs.";
            else 
                messageType = "Recommended pairs will overwrite all Source Quantity Pairs in this job.";

            DialogResult answer = MessageBox.Show(String.Format(@"{0} Are you sure you want to continue?", messageType), @"Recommend Pairs", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            // Any answer but Yes leaves the control enabled and starts nothing.
            if (!answer.Equals(DialogResult.Yes))
                return;

            Enabled = false;

            OnStatusBarUpdate(this, new StatusArgs(string.Format("Looking up pairs...")));

            GenericTask addPairsWorkerTask = new GenericTask(RecommendPairs_DoWork);
            addPairsWorkerTask.ProgressChanged += simple_ProgressChanged;
            addPairsWorkerTask.TaskComplete += recommendPairsWorkerTask_TaskComplete;
            addPairsWorkerTask.StartTask();
        }

        /// <summary>
        /// Picks the task that recommends pairs and runs its lookup; any exception is shown in a
        /// message box rather than rethrown.
        /// </summary>
        private void RecommendPairs_DoWork()
        {
            try
            {
                var extractTaskAsPairRecommender = _extractTask as IPairRecommender;
                // The load task is considered only when IsLoadTaskPairRecommenderFeatureEnabled is
                // set.
                var loadTaskAsPairRecommender = IsLoadTaskPairRecommenderFeatureEnabled ? PairRecommenderLoadTask : null;
                var extractTaskSupportsRecommender = extractTaskAsPairRecommender != null && extractTaskAsPairRecommender.IsRecommendPairsFeatureAvailable;
                var loadTaskSupportRecommender = loadTaskAsPairRecommender != null && loadTaskAsPairRecommender.IsRecommendPairsFeatureAvailable;

                // Uses the load task when only it can recommend; otherwise defaults to the extract
                // task. When both can recommend, Yes picks the load task, No keeps the extract task
                // and Cancel stops the lookup.
                var pairRecommenderTask = !extractTaskSupportsRecommender && loadTaskSupportRecommender ? loadTaskAsPairRecommender : extractTaskAsPairRecommender;

                if (extractTaskSupportsRecommender && loadTaskSupportRecommender)
                {
                    var loadTaskMessage = "Both the Extract and Load task can recommend pairs. Would you like to use the Load task to do the lookup? Press Yes to use the Load task. Press No to use the Extact task.";
                    DialogResult answer = MessageBox.Show(loadTaskMessage, "Choose Extract or Load Task to Run the Lookup", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    // Cancel ends the lookup before any task is run.
                    if (answer.Equals(DialogResult.Cancel))
                        return;
                    if (answer.Equals(DialogResult.Yes))
                        pairRecommenderTask = loadTaskAsPairRecommender;
                }

                // Null only when no usable recommender was found and the extract task is not an
                // IPairRecommender.
                if (pairRecommenderTask != null)
                    this.RunTaskRecommendPairsRoutine(pairRecommenderTask);
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, and nothing is rethrown, so the worker
                // method ends normally.
                MessageBox.Show(ex.Message, @"Lookup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
