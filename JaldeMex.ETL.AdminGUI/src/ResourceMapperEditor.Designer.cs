using System.Windows.Forms;
using ValreNex.Tactical.Common.SolutionTemplate.Components.DataGridViewControls;

namespace JaldeMex.ETL.AdminGUI
{
    partial class ResourceMapperEditor
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle15 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle16 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
            this.defaultTimezoneBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.scSourceQuantityMaster = new System.Windows.Forms.SplitContainer();
            this.gbBulkMappings = new System.Windows.Forms.GroupBox();
            this.btnRecommendPairs = new System.Windows.Forms.Button();
            this.btnAddSelected = new System.Windows.Forms.Button();
            this.chkDiscoverNewOnly = new System.Windows.Forms.CheckBox();
            this.btnAddOneToOneSelected = new System.Windows.Forms.Button();
            this.scSourceQuantity = new System.Windows.Forms.SplitContainer();
            this._sourceFilterPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label7 = new System.Windows.Forms.Label();
            this._sourceStartNameFilter = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this._sourceEndNameFilter = new System.Windows.Forms.TextBox();
            this.lblBulkSourceMappings = new System.Windows.Forms.Label();
            this.dgvSourceMappings = new System.Windows.Forms.DataGridView();
            this.dgvcSourceStartID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcSourceResourceType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcSourceStartNameSpace = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcSourceStartName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcSourceEndName = new CustomDataGridViewComboBoxColumn();
            this.endSourceSelectionsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.dgvcSourceMappingTimezone = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.sourceTimezoneBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.cmMappings = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.endNamePrefixToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setTimezoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editDownstreamDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setSourceStartNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewAssociatedQuantitiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editQuantityEndNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSourceEndNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sourceMappingBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this._quantityFilterPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this._quantityStartIdFilter = new System.Windows.Forms.TextBox();
            this._quantityStartNameFilter = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this._quantityEndNameFilter = new System.Windows.Forms.TextBox();
            this.lblBulkQuantityMappings = new System.Windows.Forms.Label();
            this.dgvQuantityMappings = new System.Windows.Forms.DataGridView();
            this.dgvcQuantityStartID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcQuantityResourceType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcQuantityStartNameSpace = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcQuantityStartName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcQuantityScalingFactor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcQuantityEndName = new CustomDataGridViewComboBoxColumn();
            this.endQuantitySelectionsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.quantityMappingBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gbAutoPopulateOptions = new System.Windows.Forms.GroupBox();
            this.preserveEntriesWithEndNamesCheckBox = new System.Windows.Forms.CheckBox();
            this.rbSourceMapper_AutoPair = new System.Windows.Forms.RadioButton();
            this.rbSourceMapper_AutoMap = new System.Windows.Forms.RadioButton();
            this.rbSourceMapper_UseList = new System.Windows.Forms.RadioButton();
            this.btnPopulate = new System.Windows.Forms.Button();
            this.tlpPopulation = new System.Windows.Forms.TableLayoutPanel();
            this.lblPopulateResults = new System.Windows.Forms.Label();
            this.cbDefualtTimezone = new System.Windows.Forms.ComboBox();
            this.gbSourceQuantityPairs = new System.Windows.Forms.GroupBox();
            this.lblAutoSourceMappings = new System.Windows.Forms.Label();
            this.scPairMappings = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label4 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this._sourceQuantityStartNameFilter = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this._sourceQuantityEndNameFilter = new System.Windows.Forms.TextBox();
            this._sourceQuantityImportFilter = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.sourceQuantityMappingDataGridView = new System.Windows.Forms.DataGridView();
            this.sourceColState = new System.Windows.Forms.DataGridViewImageColumn();
            this.importDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dgvtcPairsSourceStartName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvtcPairsSourceEndName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcSourceQuantityMappingTimezone = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sourceQuantityMappingBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.quantitesDataGridView = new System.Windows.Forms.DataGridView();
            this.quantityColState = new System.Windows.Forms.DataGridViewImageColumn();
            this.dgvtcPairsQuantityStartName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvtcPairsQuantityEndName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.quantitiesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.bwPopulate = new System.ComponentModel.BackgroundWorker();
            this.cmSourceColumnChooser = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dgvSourceColumChooserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSourceStartID = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSourceResourceType = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSourceNamespace = new System.Windows.Forms.ToolStripMenuItem();
            this.cmQuantityColumnChooser = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dgvQuantityColumChooserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsQuantityStartID = new System.Windows.Forms.ToolStripMenuItem();
            this.tsQuantityResourceType = new System.Windows.Forms.ToolStripMenuItem();
            this.tsQuantityNamespace = new System.Windows.Forms.ToolStripMenuItem();
            this.tsQuantityScaling = new System.Windows.Forms.ToolStripMenuItem();
            this.customDataGridViewComboBoxColumn1 = new CustomDataGridViewComboBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.defaultTimezoneBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scSourceQuantityMaster)).BeginInit();
            this.scSourceQuantityMaster.Panel1.SuspendLayout();
            this.scSourceQuantityMaster.Panel2.SuspendLayout();
            this.scSourceQuantityMaster.SuspendLayout();
            this.gbBulkMappings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scSourceQuantity)).BeginInit();
            this.scSourceQuantity.Panel1.SuspendLayout();
            this.scSourceQuantity.Panel2.SuspendLayout();
            this.scSourceQuantity.SuspendLayout();
            this._sourceFilterPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSourceMappings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.endSourceSelectionsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceTimezoneBindingSource)).BeginInit();
            this.cmMappings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceMappingBindingSource)).BeginInit();
            this._quantityFilterPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvQuantityMappings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.endQuantitySelectionsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.quantityMappingBindingSource)).BeginInit();
            this.gbAutoPopulateOptions.SuspendLayout();
            this.tlpPopulation.SuspendLayout();
            this.gbSourceQuantityPairs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scPairMappings)).BeginInit();
            this.scPairMappings.Panel1.SuspendLayout();
            this.scPairMappings.Panel2.SuspendLayout();
            this.scPairMappings.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceQuantityMappingDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceQuantityMappingBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.quantitesDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.quantitiesBindingSource)).BeginInit();
            this.cmSourceColumnChooser.SuspendLayout();
            this.cmQuantityColumnChooser.SuspendLayout();
            this.SuspendLayout();
            // 
            // defaultTimezoneBindingSource
            // 
            this.defaultTimezoneBindingSource.DataSource = typeof(System.TimeZone);
            // 
            // scSourceQuantityMaster
            // 
            this.scSourceQuantityMaster.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scSourceQuantityMaster.Location = new System.Drawing.Point(0, 0);
            this.scSourceQuantityMaster.Name = "scSourceQuantityMaster";
            this.scSourceQuantityMaster.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scSourceQuantityMaster.Panel1
            // 
            this.scSourceQuantityMaster.Panel1.Controls.Add(this.gbBulkMappings);
            this.scSourceQuantityMaster.Panel1.Controls.Add(this.gbAutoPopulateOptions);
            // 
            // scSourceQuantityMaster.Panel2
            // 
            this.scSourceQuantityMaster.Panel2.Controls.Add(this.gbSourceQuantityPairs);
            this.scSourceQuantityMaster.Size = new System.Drawing.Size(1283, 660);
            this.scSourceQuantityMaster.SplitterDistance = 378;
            this.scSourceQuantityMaster.TabIndex = 0;
            // 
            // gbBulkMappings
            // 
            this.gbBulkMappings.Controls.Add(this.btnRecommendPairs);
            this.gbBulkMappings.Controls.Add(this.btnAddSelected);
            this.gbBulkMappings.Controls.Add(this.chkDiscoverNewOnly);
            this.gbBulkMappings.Controls.Add(this.btnAddOneToOneSelected);
            this.gbBulkMappings.Controls.Add(this.scSourceQuantity);
            this.gbBulkMappings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbBulkMappings.Location = new System.Drawing.Point(0, 95);
            this.gbBulkMappings.Name = "gbBulkMappings";
            this.gbBulkMappings.Size = new System.Drawing.Size(1283, 283);
            this.gbBulkMappings.TabIndex = 1;
            this.gbBulkMappings.TabStop = false;
            this.gbBulkMappings.Text = "Mapping Definitions";
            // 
            // btnRecommendPairs
            // 
            this.btnRecommendPairs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRecommendPairs.Location = new System.Drawing.Point(124, 256);
            this.btnRecommendPairs.Name = "btnRecommendPairs";
            this.btnRecommendPairs.Size = new System.Drawing.Size(108, 23);
            this.btnRecommendPairs.TabIndex = 6;
            this.btnRecommendPairs.Text = "Recommend Pairs";
            this.btnRecommendPairs.UseVisualStyleBackColor = true;
            this.btnRecommendPairs.Click += new System.EventHandler(this.btnRecommendPairs_Click);
            // 
            // btnAddSelected
            // 
            this.btnAddSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddSelected.Location = new System.Drawing.Point(7, 256);
            this.btnAddSelected.Name = "btnAddSelected";
            this.btnAddSelected.Size = new System.Drawing.Size(108, 23);
            this.btnAddSelected.TabIndex = 2;
            this.btnAddSelected.Text = "Add Selected Pairs";
            this.btnAddSelected.UseVisualStyleBackColor = true;
            this.btnAddSelected.Click += new System.EventHandler(this.btnAddSelected_Click);
            // 
            // chkDiscoverNewOnly
            // 
            this.chkDiscoverNewOnly.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkDiscoverNewOnly.AutoSize = true;
            this.chkDiscoverNewOnly.Location = new System.Drawing.Point(241, 260);
            this.chkDiscoverNewOnly.Name = "chkDiscoverNewOnly";
            this.chkDiscoverNewOnly.Size = new System.Drawing.Size(115, 17);
            this.chkDiscoverNewOnly.TabIndex = 6;
            this.chkDiscoverNewOnly.Text = "Add new pairs only";
            this.chkDiscoverNewOnly.UseVisualStyleBackColor = true;
            // 
            // btnAddOneToOneSelected
            // 
            this.btnAddOneToOneSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddOneToOneSelected.Location = new System.Drawing.Point(7, 256);
            this.btnAddOneToOneSelected.Name = "btnAddOneToOneSelected";
            this.btnAddOneToOneSelected.Size = new System.Drawing.Size(108, 23);
            this.btnAddOneToOneSelected.TabIndex = 5;
            this.btnAddOneToOneSelected.Text = "Add Selected Pairs";
            this.btnAddOneToOneSelected.UseVisualStyleBackColor = true;
            this.btnAddOneToOneSelected.Click += new System.EventHandler(this.btnAddOneToOneSelected_Click);
            // 
            // scSourceQuantity
            // 
            this.scSourceQuantity.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scSourceQuantity.Location = new System.Drawing.Point(6, 19);
            this.scSourceQuantity.Name = "scSourceQuantity";
            // 
            // scSourceQuantity.Panel1
            // 
            this.scSourceQuantity.Panel1.Controls.Add(this._sourceFilterPanel);
            this.scSourceQuantity.Panel1.Controls.Add(this.lblBulkSourceMappings);
            this.scSourceQuantity.Panel1.Controls.Add(this.dgvSourceMappings);
            // 
            // scSourceQuantity.Panel2
            // 
            this.scSourceQuantity.Panel2.Controls.Add(this._quantityFilterPanel);
            this.scSourceQuantity.Panel2.Controls.Add(this.lblBulkQuantityMappings);
            this.scSourceQuantity.Panel2.Controls.Add(this.dgvQuantityMappings);
            this.scSourceQuantity.Size = new System.Drawing.Size(1274, 233);
            this.scSourceQuantity.SplitterDistance = 626;
            this.scSourceQuantity.TabIndex = 0;
            // 
            // _sourceFilterPanel
            // 
            this._sourceFilterPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sourceFilterPanel.BackColor = System.Drawing.SystemColors.Control;
            this._sourceFilterPanel.ColumnCount = 2;
            this._sourceFilterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._sourceFilterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._sourceFilterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._sourceFilterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._sourceFilterPanel.Controls.Add(this.label7, 1, 0);
            this._sourceFilterPanel.Controls.Add(this._sourceStartNameFilter, 0, 1);
            this._sourceFilterPanel.Controls.Add(this.label6, 0, 0);
            this._sourceFilterPanel.Controls.Add(this._sourceEndNameFilter, 1, 1);
            this._sourceFilterPanel.Location = new System.Drawing.Point(6, 19);
            this._sourceFilterPanel.Name = "_sourceFilterPanel";
            this._sourceFilterPanel.RowCount = 2;
            this._sourceFilterPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 38.18182F));
            this._sourceFilterPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 61.81818F));
            this._sourceFilterPanel.Size = new System.Drawing.Size(617, 37);
            this._sourceFilterPanel.TabIndex = 12;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(311, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(82, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "End Name Filter";
            // 
            // _sourceStartNameFilter
            // 
            this._sourceStartNameFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sourceStartNameFilter.Location = new System.Drawing.Point(3, 17);
            this._sourceStartNameFilter.Name = "_sourceStartNameFilter";
            this._sourceStartNameFilter.Size = new System.Drawing.Size(302, 20);
            this._sourceStartNameFilter.TabIndex = 6;
            this._sourceStartNameFilter.TextChanged += new System.EventHandler(this.OnSourceFilterTextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(85, 13);
            this.label6.TabIndex = 7;
            this.label6.Text = "Start Name Filter";
            // 
            // _sourceEndNameFilter
            // 
            this._sourceEndNameFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sourceEndNameFilter.Location = new System.Drawing.Point(311, 17);
            this._sourceEndNameFilter.Name = "_sourceEndNameFilter";
            this._sourceEndNameFilter.Size = new System.Drawing.Size(303, 20);
            this._sourceEndNameFilter.TabIndex = 8;
            this._sourceEndNameFilter.TextChanged += new System.EventHandler(this.OnSourceFilterTextChanged);
            // 
            // lblBulkSourceMappings
            // 
            this.lblBulkSourceMappings.AutoSize = true;
            this.lblBulkSourceMappings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBulkSourceMappings.Location = new System.Drawing.Point(3, 3);
            this.lblBulkSourceMappings.Name = "lblBulkSourceMappings";
            this.lblBulkSourceMappings.Size = new System.Drawing.Size(105, 13);
            this.lblBulkSourceMappings.TabIndex = 4;
            this.lblBulkSourceMappings.Text = "Source Mappings";
            // 
            // dgvSourceMappings
            // 
            this.dgvSourceMappings.AllowUserToOrderColumns = true;
            this.dgvSourceMappings.AllowUserToResizeRows = false;
            this.dgvSourceMappings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvSourceMappings.AutoGenerateColumns = false;
            this.dgvSourceMappings.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvSourceMappings.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dgvSourceMappings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvcSourceStartID,
            this.dgvcSourceResourceType,
            this.dgvcSourceStartNameSpace,
            this.dgvcSourceStartName,
            this.dgvcSourceEndName,
            this.dgvcSourceMappingTimezone});
            this.dgvSourceMappings.ContextMenuStrip = this.cmMappings;
            this.dgvSourceMappings.DataSource = this.sourceMappingBindingSource;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvSourceMappings.DefaultCellStyle = dataGridViewCellStyle5;
            this.dgvSourceMappings.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvSourceMappings.Location = new System.Drawing.Point(0, 62);
            this.dgvSourceMappings.Name = "dgvSourceMappings";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvSourceMappings.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
            this.dgvSourceMappings.RowHeadersWidth = 44;
            this.dgvSourceMappings.Size = new System.Drawing.Size(626, 168);
            this.dgvSourceMappings.TabIndex = 1;
            this.dgvSourceMappings.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvSourceMappings_CellValidating);
            this.dgvSourceMappings.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvSourceMappings_ColumnHeaderMouseClick);
            this.dgvSourceMappings.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvMappings_DataError);
            this.dgvSourceMappings.MouseEnter += new System.EventHandler(this.dgvMappings_Enter);
            // 
            // dgvcSourceStartID
            // 
            this.dgvcSourceStartID.DataPropertyName = "StartID";
            this.dgvcSourceStartID.HeaderText = "ID";
            this.dgvcSourceStartID.Name = "dgvcSourceStartID";
            this.dgvcSourceStartID.Visible = false;
            // 
            // dgvcSourceResourceType
            // 
            this.dgvcSourceResourceType.DataPropertyName = "ResourceType";
            this.dgvcSourceResourceType.HeaderText = "Type";
            this.dgvcSourceResourceType.Name = "dgvcSourceResourceType";
            // 
            // dgvcSourceStartNameSpace
            // 
            this.dgvcSourceStartNameSpace.DataPropertyName = "StartNameSpace";
            this.dgvcSourceStartNameSpace.HeaderText = "Namespace";
            this.dgvcSourceStartNameSpace.Name = "dgvcSourceStartNameSpace";
            this.dgvcSourceStartNameSpace.Visible = false;
            // 
            // dgvcSourceStartName
            // 
            this.dgvcSourceStartName.DataPropertyName = "StartName";
            this.dgvcSourceStartName.HeaderText = "Start Name";
            this.dgvcSourceStartName.Name = "dgvcSourceStartName";
            this.dgvcSourceStartName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dgvcSourceEndName
            // 
            this.dgvcSourceEndName.DataPropertyName = "EndName";
            this.dgvcSourceEndName.DataSource = this.endSourceSelectionsBindingSource;
            this.dgvcSourceEndName.HeaderText = "End Name";
            this.dgvcSourceEndName.Name = "dgvcSourceEndName";
            this.dgvcSourceEndName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvcSourceEndName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // endSourceSelectionsBindingSource
            // 
            this.endSourceSelectionsBindingSource.AllowNew = true;
            this.endSourceSelectionsBindingSource.DataSource = typeof(string);
            // 
            // dgvcSourceMappingTimezone
            // 
            this.dgvcSourceMappingTimezone.DataPropertyName = "Timezone";
            this.dgvcSourceMappingTimezone.DataSource = this.sourceTimezoneBindingSource;
            this.dgvcSourceMappingTimezone.DisplayMember = "StandardName";
            this.dgvcSourceMappingTimezone.HeaderText = "Timezone";
            this.dgvcSourceMappingTimezone.Name = "dgvcSourceMappingTimezone";
            this.dgvcSourceMappingTimezone.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvcSourceMappingTimezone.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dgvcSourceMappingTimezone.ValueMember = "StandardName";
            // 
            // sourceTimezoneBindingSource
            // 
            this.sourceTimezoneBindingSource.DataSource = typeof(System.TimeZone);
            // 
            // cmMappings
            // 
            this.cmMappings.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem,
            this.importToolStripMenuItem,
            this.endNamePrefixToolStripMenuItem,
            this.setTimezoneToolStripMenuItem,
            this.editDownstreamDeviceToolStripMenuItem,
            this.setSourceStartNameToolStripMenuItem,
            this.viewAssociatedQuantitiesToolStripMenuItem,
            this.editQuantityEndNameToolStripMenuItem,
            this.editSourceEndNameToolStripMenuItem});
            this.cmMappings.Name = "cmMappings";
            this.cmMappings.Size = new System.Drawing.Size(284, 202);
            this.cmMappings.Opening += new System.ComponentModel.CancelEventHandler(this.cmMappings_Opening);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
            this.deleteToolStripMenuItem.Text = "Delete Mappings";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enableToolStripMenuItem,
            this.disableToolStripMenuItem});
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
            this.importToolStripMenuItem.Text = "Import";
            // 
            // enableToolStripMenuItem
            // 
            this.enableToolStripMenuItem.Name = "enableToolStripMenuItem";
            this.enableToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
            this.enableToolStripMenuItem.Text = "Enable";
            this.enableToolStripMenuItem.Click += new System.EventHandler(this.enableToolStripMenuItem_Click);
            // 
            // disableToolStripMenuItem
            // 
            this.disableToolStripMenuItem.Name = "disableToolStripMenuItem";
            this.disableToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
            this.disableToolStripMenuItem.Text = "Disable";
            this.disableToolStripMenuItem.Click += new System.EventHandler(this.disableToolStripMenuItem_Click);
            // 
            // endNamePrefixToolStripMenuItem
            // 
            this.endNamePrefixToolStripMenuItem.Name = "endNamePrefixToolStripMenuItem";
            this.endNamePrefixToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
            this.endNamePrefixToolStripMenuItem.Text = "Set End Name Prefix ...";
            this.endNamePrefixToolStripMenuItem.Click += new System.EventHandler(this.endNamePrefixToolStripMenuItem_Click);
            // 
            // setTimezoneToolStripMenuItem
            // 
            this.setTimezoneToolStripMenuItem.Name = "setTimezoneToolStripMenuItem";
            this.setTimezoneToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
            this.setTimezoneToolStripMenuItem.Text = "Set Timezone ...";
            this.setTimezoneToolStripMenuItem.Click += new System.EventHandler(this.setTimezoneToolStripMenuItem_Click);
            // 
            // editDownstreamDeviceToolStripMenuItem
            // 
            this.editDownstreamDeviceToolStripMenuItem.Name = "editDownstreamDeviceToolStripMenuItem";
            this.editDownstreamDeviceToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
            this.editDownstreamDeviceToolStripMenuItem.Text = "Change Source/Quantity Assignment ...";
            this.editDownstreamDeviceToolStripMenuItem.Click += new System.EventHandler(this.setEditDownstreamDeviceToolStripMenuItem_Click);
            // 
            // setSourceStartNameToolStripMenuItem
            // 
            this.setSourceStartNameToolStripMenuItem.Name = "setSourceStartNameToolStripMenuItem";
            this.setSourceStartNameToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
            this.setSourceStartNameToolStripMenuItem.Text = "Set Source Start Name...";
            this.setSourceStartNameToolStripMenuItem.Click += new System.EventHandler(this.setSourceStartNameToolStripMenuItem_Click);
            // 
            // viewAssociatedQuantitiesToolStripMenuItem
            // 
            this.viewAssociatedQuantitiesToolStripMenuItem.Name = "viewAssociatedQuantitiesToolStripMenuItem";
            this.viewAssociatedQuantitiesToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
            this.viewAssociatedQuantitiesToolStripMenuItem.Text = "Lookup Associated Quantities";
            this.viewAssociatedQuantitiesToolStripMenuItem.Click += new System.EventHandler(this.viewAssociatedQuantitiesToolStripMenuItem_Click);
            // 
            // editQuantityEndNameToolStripMenuItem
            // 
            this.editQuantityEndNameToolStripMenuItem.Name = "editQuantityEndNameToolStripMenuItem";
            this.editQuantityEndNameToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
            this.editQuantityEndNameToolStripMenuItem.Text = "Edit Quantity End Name";
            this.editQuantityEndNameToolStripMenuItem.Click += new System.EventHandler(this.editQuantityEndNameToolStripMenuItem_Click);
            // 
            // editSourceEndNameToolStripMenuItem
            // 
            this.editSourceEndNameToolStripMenuItem.Name = "editSourceEndNameToolStripMenuItem";
            this.editSourceEndNameToolStripMenuItem.Size = new System.Drawing.Size(283, 22);
            this.editSourceEndNameToolStripMenuItem.Text = "Set Source End Name ...";
            this.editSourceEndNameToolStripMenuItem.Click += new System.EventHandler(this.editSourceEndNameToolStripMenuItem_Click);
            // 
            // sourceMappingBindingSource
            // 
            this.sourceMappingBindingSource.DataSource = typeof(JaldeMex.ETL.Core.SourceMapping);
            // 
            // _quantityFilterPanel
            // 
            this._quantityFilterPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._quantityFilterPanel.BackColor = System.Drawing.SystemColors.Control;
            this._quantityFilterPanel.ColumnCount = 3;
            this._quantityFilterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._quantityFilterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._quantityFilterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._quantityFilterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._quantityFilterPanel.Controls.Add(this.label9, 0, 0);
            this._quantityFilterPanel.Controls.Add(this.label10, 2, 0);
            this._quantityFilterPanel.Controls.Add(this._quantityStartIdFilter, 0, 1);
            this._quantityFilterPanel.Controls.Add(this._quantityStartNameFilter, 1, 1);
            this._quantityFilterPanel.Controls.Add(this.label12, 1, 0);
            this._quantityFilterPanel.Controls.Add(this._quantityEndNameFilter, 2, 1);
            this._quantityFilterPanel.Location = new System.Drawing.Point(6, 19);
            this._quantityFilterPanel.Name = "_quantityFilterPanel";
            this._quantityFilterPanel.RowCount = 2;
            this._quantityFilterPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 38.18182F));
            this._quantityFilterPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 61.81818F));
            this._quantityFilterPanel.Size = new System.Drawing.Size(624, 37);
            this._quantityFilterPanel.TabIndex = 13;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(3, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 13);
            this.label9.TabIndex = 5;
            this.label9.Text = "StartID Filter";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(419, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(82, 13);
            this.label10.TabIndex = 9;
            this.label10.Text = "End Name Filter";
            // 
            // _quantityStartIdFilter
            // 
            this._quantityStartIdFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._quantityStartIdFilter.Location = new System.Drawing.Point(3, 17);
            this._quantityStartIdFilter.Name = "_quantityStartIdFilter";
            this._quantityStartIdFilter.Size = new System.Drawing.Size(202, 20);
            this._quantityStartIdFilter.TabIndex = 0;
            this._quantityStartIdFilter.TextChanged += new System.EventHandler(this.OnQuantityFilterTextChanged);
            // 
            // _quantityStartNameFilter
            // 
            this._quantityStartNameFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._quantityStartNameFilter.Location = new System.Drawing.Point(211, 17);
            this._quantityStartNameFilter.Name = "_quantityStartNameFilter";
            this._quantityStartNameFilter.Size = new System.Drawing.Size(202, 20);
            this._quantityStartNameFilter.TabIndex = 6;
            this._quantityStartNameFilter.TextChanged += new System.EventHandler(this.OnQuantityFilterTextChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(211, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(85, 13);
            this.label12.TabIndex = 7;
            this.label12.Text = "Start Name Filter";
            // 
            // _quantityEndNameFilter
            // 
            this._quantityEndNameFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._quantityEndNameFilter.Location = new System.Drawing.Point(419, 17);
            this._quantityEndNameFilter.Name = "_quantityEndNameFilter";
            this._quantityEndNameFilter.Size = new System.Drawing.Size(202, 20);
            this._quantityEndNameFilter.TabIndex = 8;
            this._quantityEndNameFilter.TextChanged += new System.EventHandler(this.OnQuantityFilterTextChanged);
            // 
            // lblBulkQuantityMappings
            // 
            this.lblBulkQuantityMappings.AutoSize = true;
            this.lblBulkQuantityMappings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBulkQuantityMappings.Location = new System.Drawing.Point(3, 3);
            this.lblBulkQuantityMappings.Name = "lblBulkQuantityMappings";
            this.lblBulkQuantityMappings.Size = new System.Drawing.Size(112, 13);
            this.lblBulkQuantityMappings.TabIndex = 5;
            this.lblBulkQuantityMappings.Text = "Quantity Mappings";
            // 
            // dgvQuantityMappings
            // 
            this.dgvQuantityMappings.AllowUserToOrderColumns = true;
            this.dgvQuantityMappings.AllowUserToResizeRows = false;
            this.dgvQuantityMappings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvQuantityMappings.AutoGenerateColumns = false;
            this.dgvQuantityMappings.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvQuantityMappings.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
            this.dgvQuantityMappings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvcQuantityStartID,
            this.dgvcQuantityResourceType,
            this.dgvcQuantityStartNameSpace,
            this.dgvcQuantityStartName,
            this.dgvcQuantityScalingFactor,
            this.dgvcQuantityEndName});
            this.dgvQuantityMappings.ContextMenuStrip = this.cmMappings;
            this.dgvQuantityMappings.DataSource = this.quantityMappingBindingSource;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle8.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvQuantityMappings.DefaultCellStyle = dataGridViewCellStyle8;
            this.dgvQuantityMappings.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvQuantityMappings.Location = new System.Drawing.Point(0, 62);
            this.dgvQuantityMappings.Name = "dgvQuantityMappings";
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle9.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle9.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle9.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvQuantityMappings.RowHeadersDefaultCellStyle = dataGridViewCellStyle9;
            this.dgvQuantityMappings.RowHeadersWidth = 44;
            this.dgvQuantityMappings.Size = new System.Drawing.Size(641, 168);
            this.dgvQuantityMappings.TabIndex = 1;
            this.dgvQuantityMappings.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvQuantityMappings_CellValidating);
            this.dgvQuantityMappings.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvQuantityMappings_ColumnHeaderMouseClick);
            this.dgvQuantityMappings.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvMappings_DataError);
            this.dgvQuantityMappings.MouseEnter += new System.EventHandler(this.dgvMappings_Enter);
            // 
            // dgvcQuantityStartID
            // 
            this.dgvcQuantityStartID.DataPropertyName = "StartID";
            this.dgvcQuantityStartID.HeaderText = "StartID";
            this.dgvcQuantityStartID.Name = "dgvcQuantityStartID";
            // 
            // dgvcQuantityResourceType
            // 
            this.dgvcQuantityResourceType.DataPropertyName = "ResourceType";
            this.dgvcQuantityResourceType.HeaderText = "Type";
            this.dgvcQuantityResourceType.Name = "dgvcQuantityResourceType";
            this.dgvcQuantityResourceType.Visible = false;
            // 
            // dgvcQuantityStartNameSpace
            // 
            this.dgvcQuantityStartNameSpace.DataPropertyName = "StartNameSpace";
            this.dgvcQuantityStartNameSpace.HeaderText = "Namespace";
            this.dgvcQuantityStartNameSpace.Name = "dgvcQuantityStartNameSpace";
            this.dgvcQuantityStartNameSpace.Visible = false;
            // 
            // dgvcQuantityStartName
            // 
            this.dgvcQuantityStartName.DataPropertyName = "StartName";
            this.dgvcQuantityStartName.HeaderText = "Start Name";
            this.dgvcQuantityStartName.Name = "dgvcQuantityStartName";
            // 
            // dgvcQuantityScalingFactor
            // 
            this.dgvcQuantityScalingFactor.DataPropertyName = "ScalingFactor";
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle10.NullValue = null;
            this.dgvcQuantityScalingFactor.DefaultCellStyle = dataGridViewCellStyle10;
            this.dgvcQuantityScalingFactor.HeaderText = "Scaling";
            this.dgvcQuantityScalingFactor.Name = "dgvcQuantityScalingFactor";
            // 
            // dgvcQuantityEndName
            // 
            this.dgvcQuantityEndName.DataPropertyName = "EndName";
            this.dgvcQuantityEndName.DataSource = this.endQuantitySelectionsBindingSource;
            this.dgvcQuantityEndName.HeaderText = "End Name";
            this.dgvcQuantityEndName.Name = "dgvcQuantityEndName";
            this.dgvcQuantityEndName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvcQuantityEndName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // endQuantitySelectionsBindingSource
            // 
            this.endQuantitySelectionsBindingSource.AllowNew = true;
            this.endQuantitySelectionsBindingSource.DataSource = typeof(string);
            // 
            // quantityMappingBindingSource
            // 
            this.quantityMappingBindingSource.DataSource = typeof(JaldeMex.ETL.Core.QuantityMapping);
            // 
            // gbAutoPopulateOptions
            // 
            this.gbAutoPopulateOptions.Controls.Add(this.preserveEntriesWithEndNamesCheckBox);
            this.gbAutoPopulateOptions.Controls.Add(this.rbSourceMapper_AutoPair);
            this.gbAutoPopulateOptions.Controls.Add(this.rbSourceMapper_AutoMap);
            this.gbAutoPopulateOptions.Controls.Add(this.rbSourceMapper_UseList);
            this.gbAutoPopulateOptions.Controls.Add(this.btnPopulate);
            this.gbAutoPopulateOptions.Controls.Add(this.tlpPopulation);
            this.gbAutoPopulateOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbAutoPopulateOptions.Location = new System.Drawing.Point(0, 0);
            this.gbAutoPopulateOptions.Name = "gbAutoPopulateOptions";
            this.gbAutoPopulateOptions.Size = new System.Drawing.Size(1283, 95);
            this.gbAutoPopulateOptions.TabIndex = 0;
            this.gbAutoPopulateOptions.TabStop = false;
            this.gbAutoPopulateOptions.Text = "Automatic Population";
            // 
            // preserveEntriesWithEndNamesCheckBox
            // 
            this.preserveEntriesWithEndNamesCheckBox.AutoSize = true;
            this.preserveEntriesWithEndNamesCheckBox.Location = new System.Drawing.Point(336, 43);
            this.preserveEntriesWithEndNamesCheckBox.Name = "preserveEntriesWithEndNamesCheckBox";
            this.preserveEntriesWithEndNamesCheckBox.Size = new System.Drawing.Size(239, 17);
            this.preserveEntriesWithEndNamesCheckBox.TabIndex = 13;
            this.preserveEntriesWithEndNamesCheckBox.Text = "Keep Entries With an End Name on Populate";
            this.preserveEntriesWithEndNamesCheckBox.UseVisualStyleBackColor = true;
            // 
            // rbSourceMapper_AutoPair
            // 
            this.rbSourceMapper_AutoPair.Location = new System.Drawing.Point(335, 16);
            this.rbSourceMapper_AutoPair.Name = "rbSourceMapper_AutoPair";
            this.rbSourceMapper_AutoPair.Size = new System.Drawing.Size(336, 24);
            this.rbSourceMapper_AutoPair.TabIndex = 12;
            this.rbSourceMapper_AutoPair.Text = "Auto-discover and auto-map pairs";
            this.rbSourceMapper_AutoPair.UseVisualStyleBackColor = true;
            this.rbSourceMapper_AutoPair.CheckedChanged += new System.EventHandler(this.rbSourceMapper_AutoPair_CheckedChanged);
            // 
            // rbSourceMapper_AutoMap
            // 
            this.rbSourceMapper_AutoMap.Location = new System.Drawing.Point(10, 38);
            this.rbSourceMapper_AutoMap.Name = "rbSourceMapper_AutoMap";
            this.rbSourceMapper_AutoMap.Size = new System.Drawing.Size(336, 24);
            this.rbSourceMapper_AutoMap.TabIndex = 11;
            this.rbSourceMapper_AutoMap.Text = "Auto-discover and auto-map sources (does not allow aliasing)";
            this.rbSourceMapper_AutoMap.UseVisualStyleBackColor = true;
            this.rbSourceMapper_AutoMap.CheckedChanged += new System.EventHandler(this.rbSourceMapper_AutoMap_CheckedChanged);
            // 
            // rbSourceMapper_UseList
            // 
            this.rbSourceMapper_UseList.Checked = true;
            this.rbSourceMapper_UseList.Location = new System.Drawing.Point(10, 16);
            this.rbSourceMapper_UseList.Name = "rbSourceMapper_UseList";
            this.rbSourceMapper_UseList.Size = new System.Drawing.Size(336, 24);
            this.rbSourceMapper_UseList.TabIndex = 10;
            this.rbSourceMapper_UseList.TabStop = true;
            this.rbSourceMapper_UseList.Text = "Use list of sources (allows aliasing)";
            this.rbSourceMapper_UseList.UseVisualStyleBackColor = true;
            this.rbSourceMapper_UseList.CheckedChanged += new System.EventHandler(this.rbSourceMapper_UseList_CheckedChanged);
            // 
            // btnPopulate
            // 
            this.btnPopulate.Location = new System.Drawing.Point(6, 67);
            this.btnPopulate.Name = "btnPopulate";
            this.btnPopulate.Size = new System.Drawing.Size(108, 23);
            this.btnPopulate.TabIndex = 0;
            this.btnPopulate.Text = "Populate";
            this.btnPopulate.UseVisualStyleBackColor = true;
            this.btnPopulate.Click += new System.EventHandler(this.btnPopulate_Click);
            // 
            // tlpPopulation
            // 
            this.tlpPopulation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpPopulation.ColumnCount = 2;
            this.tlpPopulation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpPopulation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPopulation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpPopulation.Controls.Add(this.lblPopulateResults, 1, 0);
            this.tlpPopulation.Controls.Add(this.cbDefualtTimezone, 0, 0);
            this.tlpPopulation.Location = new System.Drawing.Point(120, 65);
            this.tlpPopulation.Name = "tlpPopulation";
            this.tlpPopulation.RowCount = 1;
            this.tlpPopulation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPopulation.Size = new System.Drawing.Size(1156, 25);
            this.tlpPopulation.TabIndex = 7;
            // 
            // lblPopulateResults
            // 
            this.lblPopulateResults.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPopulateResults.AutoSize = true;
            this.lblPopulateResults.Location = new System.Drawing.Point(196, 6);
            this.lblPopulateResults.Name = "lblPopulateResults";
            this.lblPopulateResults.Size = new System.Drawing.Size(0, 13);
            this.lblPopulateResults.TabIndex = 5;
            // 
            // cbDefualtTimezone
            // 
            this.cbDefualtTimezone.DataSource = this.defaultTimezoneBindingSource;
            this.cbDefualtTimezone.DisplayMember = "StandardName";
            this.cbDefualtTimezone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDefualtTimezone.FormattingEnabled = true;
            this.cbDefualtTimezone.Location = new System.Drawing.Point(3, 3);
            this.cbDefualtTimezone.Name = "cbDefualtTimezone";
            this.cbDefualtTimezone.Size = new System.Drawing.Size(187, 21);
            this.cbDefualtTimezone.TabIndex = 1;
            this.cbDefualtTimezone.ValueMember = "StandardName";
            // 
            // gbSourceQuantityPairs
            // 
            this.gbSourceQuantityPairs.Controls.Add(this.lblAutoSourceMappings);
            this.gbSourceQuantityPairs.Controls.Add(this.scPairMappings);
            this.gbSourceQuantityPairs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSourceQuantityPairs.Location = new System.Drawing.Point(0, 0);
            this.gbSourceQuantityPairs.Name = "gbSourceQuantityPairs";
            this.gbSourceQuantityPairs.Size = new System.Drawing.Size(1283, 278);
            this.gbSourceQuantityPairs.TabIndex = 2;
            this.gbSourceQuantityPairs.TabStop = false;
            this.gbSourceQuantityPairs.Text = "Source Quantity Pairs";
            // 
            // lblAutoSourceMappings
            // 
            this.lblAutoSourceMappings.Location = new System.Drawing.Point(385, 0);
            this.lblAutoSourceMappings.Name = "lblAutoSourceMappings";
            this.lblAutoSourceMappings.Size = new System.Drawing.Size(103, 16);
            this.lblAutoSourceMappings.TabIndex = 6;
            this.lblAutoSourceMappings.Text = " ";
            this.lblAutoSourceMappings.Visible = false;
            // 
            // scPairMappings
            // 
            this.scPairMappings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scPairMappings.Location = new System.Drawing.Point(3, 16);
            this.scPairMappings.Name = "scPairMappings";
            // 
            // scPairMappings.Panel1
            // 
            this.scPairMappings.Panel1.AutoScroll = true;
            this.scPairMappings.Panel1.Controls.Add(this.tableLayoutPanel1);
            this.scPairMappings.Panel1.Controls.Add(this.label1);
            this.scPairMappings.Panel1.Controls.Add(this.sourceQuantityMappingDataGridView);
            // 
            // scPairMappings.Panel2
            // 
            this.scPairMappings.Panel2.AutoScroll = true;
            this.scPairMappings.Panel2.Controls.Add(this.label2);
            this.scPairMappings.Panel2.Controls.Add(this.quantitesDataGridView);
            this.scPairMappings.Size = new System.Drawing.Size(1277, 259);
            this.scPairMappings.SplitterDistance = 630;
            this.scPairMappings.TabIndex = 0;            
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 95F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label13, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._sourceQuantityStartNameFilter, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label15, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._sourceQuantityEndNameFilter, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this._sourceQuantityImportFilter, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 22);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 38.18182F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 61.81818F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(620, 46);
            this.tableLayoutPanel1.TabIndex = 13;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Import Filter";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(360, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(82, 13);
            this.label13.TabIndex = 9;
            this.label13.Text = "End Name Filter";
            // 
            // _sourceQuantityStartNameFilter
            // 
            this._sourceQuantityStartNameFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sourceQuantityStartNameFilter.Location = new System.Drawing.Point(98, 20);
            this._sourceQuantityStartNameFilter.Name = "_sourceQuantityStartNameFilter";
            this._sourceQuantityStartNameFilter.Size = new System.Drawing.Size(256, 20);
            this._sourceQuantityStartNameFilter.TabIndex = 6;
            this._sourceQuantityStartNameFilter.TextChanged += new System.EventHandler(this.OnSourceQuantityFilter);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(98, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(85, 13);
            this.label15.TabIndex = 7;
            this.label15.Text = "Start Name Filter";
            // 
            // _sourceQuantityEndNameFilter
            // 
            this._sourceQuantityEndNameFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sourceQuantityEndNameFilter.Location = new System.Drawing.Point(360, 20);
            this._sourceQuantityEndNameFilter.Name = "_sourceQuantityEndNameFilter";
            this._sourceQuantityEndNameFilter.Size = new System.Drawing.Size(257, 20);
            this._sourceQuantityEndNameFilter.TabIndex = 8;
            this._sourceQuantityEndNameFilter.TextChanged += new System.EventHandler(this.OnSourceQuantityFilter);
            // 
            // _sourceQuantityImportFilter
            // 
            this._sourceQuantityImportFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sourceQuantityImportFilter.FormattingEnabled = true;
            this._sourceQuantityImportFilter.Items.AddRange(new object[] {
            " -- ",
            "True",
            "False"});
            this._sourceQuantityImportFilter.Location = new System.Drawing.Point(3, 20);
            this._sourceQuantityImportFilter.Name = "_sourceQuantityImportFilter";
            this._sourceQuantityImportFilter.Size = new System.Drawing.Size(89, 21);
            this._sourceQuantityImportFilter.TabIndex = 14;
            this._sourceQuantityImportFilter.SelectedIndexChanged += new System.EventHandler(this.OnSourceQuantityFilter);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Sources";
            // 
            // sourceQuantityMappingDataGridView
            // 
            this.sourceQuantityMappingDataGridView.AllowUserToAddRows = false;
            this.sourceQuantityMappingDataGridView.AllowUserToOrderColumns = true;
            this.sourceQuantityMappingDataGridView.AllowUserToResizeRows = false;
            this.sourceQuantityMappingDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceQuantityMappingDataGridView.AutoGenerateColumns = false;
            this.sourceQuantityMappingDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle11.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle11.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle11.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle11.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle11.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.sourceQuantityMappingDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle11;
            this.sourceQuantityMappingDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.sourceQuantityMappingDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sourceColState,
            this.importDataGridViewCheckBoxColumn,
            this.dgvtcPairsSourceStartName,
            this.dgvtcPairsSourceEndName,
            this.dgvcSourceQuantityMappingTimezone});
            this.sourceQuantityMappingDataGridView.ContextMenuStrip = this.cmMappings;
            this.sourceQuantityMappingDataGridView.DataSource = this.sourceQuantityMappingBindingSource;
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle12.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle12.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle12.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle12.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle12.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.sourceQuantityMappingDataGridView.DefaultCellStyle = dataGridViewCellStyle12;
            this.sourceQuantityMappingDataGridView.Location = new System.Drawing.Point(0, 68);
            this.sourceQuantityMappingDataGridView.Name = "sourceQuantityMappingDataGridView";
            dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle13.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle13.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle13.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle13.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle13.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.sourceQuantityMappingDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle13;
            this.sourceQuantityMappingDataGridView.RowHeadersWidth = 25;
            this.sourceQuantityMappingDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sourceQuantityMappingDataGridView.Size = new System.Drawing.Size(631, 157);
            this.sourceQuantityMappingDataGridView.StandardTab = true;
            this.sourceQuantityMappingDataGridView.TabIndex = 1;
            this.sourceQuantityMappingDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.sourceQuantityMappingDataGridView_CellFormatting);
            this.sourceQuantityMappingDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvMappings_DataError);
            this.sourceQuantityMappingDataGridView.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.sourceQuantityMappingDataGridView_RowPrePaint);
            this.sourceQuantityMappingDataGridView.MouseEnter += new System.EventHandler(this.dgvMappings_Enter);
            this.sourceQuantityMappingDataGridView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dgvMappings_MouseClick);
            // 
            // sourceColState
            // 
            this.sourceColState.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.sourceColState.DataPropertyName = "SourceMappingState";
            this.sourceColState.HeaderText = "State";
            this.sourceColState.Name = "sourceColState";
            this.sourceColState.ReadOnly = true;
            this.sourceColState.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.sourceColState.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.sourceColState.Width = 57;
            // 
            // importDataGridViewCheckBoxColumn
            // 
            this.importDataGridViewCheckBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.importDataGridViewCheckBoxColumn.DataPropertyName = "Import";
            this.importDataGridViewCheckBoxColumn.FillWeight = 42.86578F;
            this.importDataGridViewCheckBoxColumn.HeaderText = "Import";
            this.importDataGridViewCheckBoxColumn.MinimumWidth = 40;
            this.importDataGridViewCheckBoxColumn.Name = "importDataGridViewCheckBoxColumn";
            this.importDataGridViewCheckBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.importDataGridViewCheckBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.importDataGridViewCheckBoxColumn.Width = 61;
            // 
            // dgvtcPairsSourceStartName
            // 
            this.dgvtcPairsSourceStartName.DataPropertyName = "SourceStartName";
            this.dgvtcPairsSourceStartName.FillWeight = 84.1241F;
            this.dgvtcPairsSourceStartName.HeaderText = "Start Name";
            this.dgvtcPairsSourceStartName.Name = "dgvtcPairsSourceStartName";
            this.dgvtcPairsSourceStartName.ReadOnly = true;
            // 
            // dgvtcPairsSourceEndName
            // 
            this.dgvtcPairsSourceEndName.DataPropertyName = "SourceEndName";
            this.dgvtcPairsSourceEndName.FillWeight = 84.1241F;
            this.dgvtcPairsSourceEndName.HeaderText = "End Name";
            this.dgvtcPairsSourceEndName.Name = "dgvtcPairsSourceEndName";
            this.dgvtcPairsSourceEndName.ReadOnly = true;
            // 
            // dgvcSourceQuantityMappingTimezone
            // 
            this.dgvcSourceQuantityMappingTimezone.DataPropertyName = "SourceTimezone";
            this.dgvcSourceQuantityMappingTimezone.HeaderText = "Timezone";
            this.dgvcSourceQuantityMappingTimezone.Name = "dgvcSourceQuantityMappingTimezone";
            this.dgvcSourceQuantityMappingTimezone.ReadOnly = true;
            // 
            // sourceQuantityMappingBindingSource
            // 
            this.sourceQuantityMappingBindingSource.DataSource = typeof(JaldeMex.ETL.Core.SourceQuantityMapping);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(3, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(130, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Associated Quantities";
            // 
            // quantitesDataGridView
            // 
            this.quantitesDataGridView.AllowUserToAddRows = false;
            this.quantitesDataGridView.AllowUserToOrderColumns = true;
            this.quantitesDataGridView.AllowUserToResizeRows = false;
            this.quantitesDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.quantitesDataGridView.AutoGenerateColumns = false;
            this.quantitesDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle14.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle14.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle14.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle14.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle14.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.quantitesDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle14;
            this.quantitesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.quantitesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.quantityColState,
            this.dgvtcPairsQuantityStartName,
            this.dgvtcPairsQuantityEndName,
            this.dataGridViewTextBoxColumn1});
            this.quantitesDataGridView.ContextMenuStrip = this.cmMappings;
            this.quantitesDataGridView.DataSource = this.quantitiesBindingSource;
            dataGridViewCellStyle15.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle15.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle15.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle15.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle15.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle15.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.quantitesDataGridView.DefaultCellStyle = dataGridViewCellStyle15;
            this.quantitesDataGridView.Location = new System.Drawing.Point(0, 22);
            this.quantitesDataGridView.Name = "quantitesDataGridView";
            this.quantitesDataGridView.ReadOnly = true;
            dataGridViewCellStyle16.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle16.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle16.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle16.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle16.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle16.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.quantitesDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle16;
            this.quantitesDataGridView.RowHeadersWidth = 25;
            this.quantitesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.quantitesDataGridView.Size = new System.Drawing.Size(643, 237);
            this.quantitesDataGridView.StandardTab = true;
            this.quantitesDataGridView.TabIndex = 0;
            this.quantitesDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.sourceQuantityMappingDataGridView_CellFormatting);
            this.quantitesDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvMappings_DataError);
            this.quantitesDataGridView.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.sourceQuantityMappingDataGridView_RowPrePaint);
            this.quantitesDataGridView.MouseEnter += new System.EventHandler(this.dgvMappings_Enter);
            this.quantitesDataGridView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dgvMappings_MouseClick);
            // 
            // quantityColState
            // 
            // A fixed width: Mono's Fill leaves a ColumnHeader-sized column out of the width it shares, which hid Scaling.
            this.quantityColState.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.quantityColState.DataPropertyName = "StartID";
            this.quantityColState.HeaderText = "State";
            this.quantityColState.Name = "quantityColState";
            this.quantityColState.ReadOnly = true;
            this.quantityColState.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.quantityColState.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.quantityColState.Width = 57;
            // 
            // dgvtcPairsQuantityStartName
            // 
            this.dgvtcPairsQuantityStartName.DataPropertyName = "StartName";
            this.dgvtcPairsQuantityStartName.HeaderText = "Start Name";
            this.dgvtcPairsQuantityStartName.Name = "dgvtcPairsQuantityStartName";
            this.dgvtcPairsQuantityStartName.ReadOnly = true;
            // 
            // dgvtcPairsQuantityEndName
            // 
            this.dgvtcPairsQuantityEndName.DataPropertyName = "EndName";
            this.dgvtcPairsQuantityEndName.HeaderText = "End Name";
            this.dgvtcPairsQuantityEndName.Name = "dgvtcPairsQuantityEndName";
            this.dgvtcPairsQuantityEndName.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "ScalingFactor";
            dataGridViewCellStyle17.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle17.NullValue = null;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle17;
            this.dataGridViewTextBoxColumn1.HeaderText = "Scaling";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // quantitiesBindingSource
            // 
            this.quantitiesBindingSource.DataMember = "Quantities";
            this.quantitiesBindingSource.DataSource = this.sourceQuantityMappingBindingSource;
            // 
            // bwPopulate
            // 
            this.bwPopulate.WorkerReportsProgress = true;
            this.bwPopulate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwPopulate_DoWork);
            this.bwPopulate.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwPopulate_ProgressChanged);
            this.bwPopulate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwPopulate_RunWorkerCompleted);
            // 
            // cmSourceColumnChooser
            // 
            this.cmSourceColumnChooser.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.cmSourceColumnChooser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dgvSourceColumChooserToolStripMenuItem});
            this.cmSourceColumnChooser.Name = "contextMenuStrip1";
            this.cmSourceColumnChooser.Size = new System.Drawing.Size(153, 26);
            // 
            // dgvSourceColumChooserToolStripMenuItem
            // 
            this.dgvSourceColumChooserToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsSourceStartID,
            this.tsSourceResourceType,
            this.tsSourceNamespace});
            this.dgvSourceColumChooserToolStripMenuItem.Name = "dgvSourceColumChooserToolStripMenuItem";
            this.dgvSourceColumChooserToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.dgvSourceColumChooserToolStripMenuItem.Text = "Column Chooser";
            // 
            // tsSourceStartID
            // 
            this.tsSourceStartID.CheckOnClick = true;
            this.tsSourceStartID.Name = "tsSourceStartID";
            this.tsSourceStartID.Size = new System.Drawing.Size(129, 22);
            this.tsSourceStartID.Text = "Start ID";
            this.tsSourceStartID.CheckedChanged += new System.EventHandler(this.dgvSourceMenuItem_CheckedChanged);
            // 
            // tsSourceResourceType
            // 
            this.tsSourceResourceType.Checked = true;
            this.tsSourceResourceType.CheckOnClick = true;
            this.tsSourceResourceType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsSourceResourceType.Name = "tsSourceResourceType";
            this.tsSourceResourceType.Size = new System.Drawing.Size(129, 22);
            this.tsSourceResourceType.Text = "Type";
            this.tsSourceResourceType.CheckedChanged += new System.EventHandler(this.dgvSourceMenuItem_CheckedChanged);
            // 
            // tsSourceNamespace
            // 
            this.tsSourceNamespace.CheckOnClick = true;
            this.tsSourceNamespace.Name = "tsSourceNamespace";
            this.tsSourceNamespace.Size = new System.Drawing.Size(129, 22);
            this.tsSourceNamespace.Text = "Namespace";
            this.tsSourceNamespace.CheckedChanged += new System.EventHandler(this.dgvSourceMenuItem_CheckedChanged);
            // 
            // cmQuantityColumnChooser
            // 
            this.cmQuantityColumnChooser.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.cmQuantityColumnChooser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dgvQuantityColumChooserToolStripMenuItem});
            this.cmQuantityColumnChooser.Name = "contextMenuStrip1";
            this.cmQuantityColumnChooser.Size = new System.Drawing.Size(153, 26);
            // 
            // dgvQuantityColumChooserToolStripMenuItem
            // 
            this.dgvQuantityColumChooserToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsQuantityStartID,
            this.tsQuantityResourceType,
            this.tsQuantityNamespace,
            this.tsQuantityScaling});
            this.dgvQuantityColumChooserToolStripMenuItem.Name = "dgvQuantityColumChooserToolStripMenuItem";
            this.dgvQuantityColumChooserToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.dgvQuantityColumChooserToolStripMenuItem.Text = "Column Chooser";
            // 
            // tsQuantityStartID
            // 
            this.tsQuantityStartID.Checked = true;
            this.tsQuantityStartID.CheckOnClick = true;
            this.tsQuantityStartID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsQuantityStartID.Name = "tsQuantityStartID";
            this.tsQuantityStartID.Size = new System.Drawing.Size(141, 22);
            this.tsQuantityStartID.Text = "Start ID";
            this.tsQuantityStartID.CheckedChanged += new System.EventHandler(this.dgvQuantityMenuItem_CheckedChanged);
            // 
            // tsQuantityResourceType
            // 
            this.tsQuantityResourceType.CheckOnClick = true;
            this.tsQuantityResourceType.Name = "tsQuantityResourceType";
            this.tsQuantityResourceType.Size = new System.Drawing.Size(141, 22);
            this.tsQuantityResourceType.Text = "Type";
            this.tsQuantityResourceType.CheckedChanged += new System.EventHandler(this.dgvQuantityMenuItem_CheckedChanged);
            // 
            // tsQuantityNamespace
            // 
            this.tsQuantityNamespace.CheckOnClick = true;
            this.tsQuantityNamespace.Name = "tsQuantityNamespace";
            this.tsQuantityNamespace.Size = new System.Drawing.Size(141, 22);
            this.tsQuantityNamespace.Text = "Namespace";
            this.tsQuantityNamespace.CheckedChanged += new System.EventHandler(this.dgvQuantityMenuItem_CheckedChanged);
            // 
            // tsQuantityScaling
            // 
            this.tsQuantityScaling.Checked = true;
            this.tsQuantityScaling.CheckOnClick = true;
            this.tsQuantityScaling.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsQuantityScaling.Name = "tsQuantityScaling";
            this.tsQuantityScaling.Size = new System.Drawing.Size(141, 22);
            this.tsQuantityScaling.Text = "Scaling Factor";
            this.tsQuantityScaling.CheckedChanged += new System.EventHandler(this.dgvQuantityMenuItem_CheckedChanged);
            // 
            // customDataGridViewComboBoxColumn1
            // 
            this.customDataGridViewComboBoxColumn1.DataPropertyName = "EndName";
            this.customDataGridViewComboBoxColumn1.DataSource = this.endSourceSelectionsBindingSource;
            this.customDataGridViewComboBoxColumn1.HeaderText = "End Name";
            this.customDataGridViewComboBoxColumn1.Name = "customDataGridViewComboBoxColumn1";
            this.customDataGridViewComboBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.customDataGridViewComboBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.customDataGridViewComboBoxColumn1.Width = 82;
            // 
            // ResourceMapperEditor
            // 
            this.Controls.Add(this.scSourceQuantityMaster);
            this.Name = "ResourceMapperEditor";
            this.Size = new System.Drawing.Size(1283, 660);
            ((System.ComponentModel.ISupportInitialize)(this.defaultTimezoneBindingSource)).EndInit();
            this.scSourceQuantityMaster.Panel1.ResumeLayout(false);
            this.scSourceQuantityMaster.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.scSourceQuantityMaster)).EndInit();
            this.scSourceQuantityMaster.ResumeLayout(false);
            this.gbBulkMappings.ResumeLayout(false);
            this.gbBulkMappings.PerformLayout();
            this.scSourceQuantity.Panel1.ResumeLayout(false);
            this.scSourceQuantity.Panel1.PerformLayout();
            this.scSourceQuantity.Panel2.ResumeLayout(false);
            this.scSourceQuantity.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scSourceQuantity)).EndInit();
            this.scSourceQuantity.ResumeLayout(false);
            this._sourceFilterPanel.ResumeLayout(false);
            this._sourceFilterPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSourceMappings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.endSourceSelectionsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceTimezoneBindingSource)).EndInit();
            this.cmMappings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sourceMappingBindingSource)).EndInit();
            this._quantityFilterPanel.ResumeLayout(false);
            this._quantityFilterPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvQuantityMappings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.endQuantitySelectionsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.quantityMappingBindingSource)).EndInit();
            this.gbAutoPopulateOptions.ResumeLayout(false);
            this.gbAutoPopulateOptions.PerformLayout();
            this.tlpPopulation.ResumeLayout(false);
            this.tlpPopulation.PerformLayout();
            this.gbSourceQuantityPairs.ResumeLayout(false);
            this.scPairMappings.Panel1.ResumeLayout(false);
            this.scPairMappings.Panel1.PerformLayout();
            this.scPairMappings.Panel2.ResumeLayout(false);
            this.scPairMappings.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scPairMappings)).EndInit();
            this.scPairMappings.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceQuantityMappingDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceQuantityMappingBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.quantitesDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.quantitiesBindingSource)).EndInit();
            this.cmSourceColumnChooser.ResumeLayout(false);
            this.cmQuantityColumnChooser.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
