/*
 * Dialog for changing several mappings at once: four fields (target device, target measurement,
 * time zone, scaling factor) each have a check box, and only checked fields are reported back. The
 * constructor fills three DevExpress grid look-ups from the caller's string lists and preselects
 * defaults. Each check box handler enables its editor and recomputes whether OK may be pressed.
 * The scaling-factor text is re-validated on every edit. After the dialog closes, the caller reads
 * the public properties, which return null for any field whose box is unchecked.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraGrid.Views.Grid;

using ValreNex.Tactical.AdminTool;
using ValreNex.Tactical.Common.FileUtilities;

#endregion

namespace JaldeMex.ETL.AdminGUI.Dialogs
{
    /// <summary>
    /// Dialog for batch editing 
    /// </summary>
    public class TagToPairBatchEditDialog : Form
    {
        #region Constructors

        /// <summary>
        /// InitializeComponent must run first, because it creates the look-up controls configured
        /// below; all of them start disabled until their check box is ticked.
        /// </summary>
        public TagToPairBatchEditDialog(IEnumerable<string> targetDevices,
                                        IEnumerable<string> targetMeasurements,
                                        IEnumerable<string> timeZones,
                                        string defaultTimeZone)
        {
            // required designer initialization
            InitializeComponent();

            // The device list is bound exactly as passed in. Typed-in devices can only be appended
            // when the caller passes a BindingList<string>; any other sequence is left unchanged.
            TargetDeviceLookUp.Properties.DataSource = targetDevices;
            TargetDeviceLookUp.Properties.DisplayMember = "Column";
            TargetDeviceLookUp.Properties.ValueMember = "Column";
            TargetDeviceLookUp.Properties.PopupFilterMode = PopupFilterMode.StartsWith;
            TargetDeviceLookUp.Properties.TextEditStyle = TextEditStyles.Standard;
            TargetDeviceLookUp.Properties.NullText = string.Empty;
            // Buffered mode with the 100 ms delay below holds EditValueChanged until typing
            // pauses, rather than raising it on each keystroke.
            TargetDeviceLookUp.Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
            TargetDeviceLookUp.Properties.EditValueChangedDelay = 100;  // expressed in milliseconds
            // Only the device look-up handles values that are not in its list. The measurement and
            // time zone look-ups have no such handler.
            TargetDeviceLookUp.ProcessNewValue += TargetDeviceLookUp_ProcessNewValue;

            TargetMeasurementLookUp.Properties.DataSource = targetMeasurements;
            TargetMeasurementLookUp.Properties.DisplayMember = "Column";
            TargetMeasurementLookUp.Properties.ValueMember = "Column";
            TargetMeasurementLookUp.Properties.PopupFilterMode = PopupFilterMode.StartsWith;
            TargetMeasurementLookUp.Properties.TextEditStyle = TextEditStyles.Standard;
            TargetMeasurementLookUp.Properties.NullText = string.Empty;
            TargetMeasurementLookUp.Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
            TargetMeasurementLookUp.Properties.EditValueChangedDelay = 100;  // expressed in milliseconds
            // Preselects the first measurement. An empty list gives null, and with NullText empty
            // the editor shows blank.
            TargetMeasurementLookUp.EditValue = targetMeasurements.FirstOrDefault();

            TimeZoneLookUp.Properties.DataSource = timeZones;
            TimeZoneLookUp.Properties.DisplayMember = "Column";
            TimeZoneLookUp.Properties.ValueMember = "Column";
            TimeZoneLookUp.Properties.PopupFilterMode = PopupFilterMode.StartsWith;
            TimeZoneLookUp.Properties.TextEditStyle = TextEditStyles.Standard;
            TimeZoneLookUp.Properties.NullText = string.Empty;
            TimeZoneLookUp.Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
            TimeZoneLookUp.Properties.EditValueChangedDelay = 100;  // expressed in milliseconds
            // The caller's default time zone is preselected even though the time zone box starts
            // unchecked.
            TimeZoneLookUp.EditValue = defaultTimeZone;
        }

        /// <summary>
        /// Delegate to accept a new item if it isn't in the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TargetDeviceLookUp_ProcessNewValue(object sender, ProcessNewValueEventArgs e)
        {
            // The cast yields null for any data source other than BindingList<string>. In that
            // case nothing is added and e.Handled stays false.
            var dataSource = TargetDeviceLookUp.Properties.DataSource as BindingList<string>;
            if (dataSource != null)
            {
                dataSource.Add(e.DisplayValue.ToString());
                // Marks the typed text as accepted, now that it exists in the bound list.
                e.Handled = true;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the edited target device or NULL if targetDeviceEnabledCheckBox was not checked
        /// </summary>
        /// <value>The target device.</value>
        public string TargetDevice
        {
            // Reads the editor text rather than EditValue, trimmed, so a typed value is returned
            // as entered; for example "  Pump1 " becomes "Pump1".
            get { return targetDeviceEnabledCheckBox.Checked ? TargetDeviceLookUp.Text.Trim() : null; }
        }

        /// <summary>
        /// Gets the edited target measurement or NULL if targetMeasurementEnabledCheckBox was not checked
        /// </summary>
        /// <value>The target measurement.</value>
        public string TargetMeasurement
        {
            // Returns the selected value as is, which can still be null when the box is checked
            // but nothing is chosen.
            get { return targetMeasurementEnabledCheckBox.Checked ? (string) TargetMeasurementLookUp.EditValue : null; }
        }

        /// <summary>
        /// Gets the edited time zone or NULL if timeZoneEnabledCheckBox was not checked
        /// </summary>
        public string TimeZone
        {
            get { return timeZoneEnabledCheckBox.Checked ? (string) TimeZoneLookUp.EditValue : null; }
        }

        /// <summary>
        /// Gets the scaling factor.
        /// </summary>
        /// <value>The scaling factor.</value>
        public double? ScalingFactor
        {
            // Null unless the box is checked and the text parses. With NumberStyles.Number and the
            // invariant culture, "1,000.5" gives 1000.5, while "1e3" and "" give null because
            // exponents are not allowed.
            get
            {
                // Return the scale factor only if the box was checked and it could be parsed correctly
                double? result = null;
                if (scaleEnabledCheckBox.Checked)
                {
                    double scale;
                    var parsed = double.TryParse(scalingFactorTextBox.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out scale);
                    if (parsed)
                    {
                        result = scale;
                    }
                }
                return result;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// OK is enabled only when at least one box is checked and, if the scale box is checked,
        /// its text parses. For example, device checked plus scale "abc" gives false; scale alone
        /// with "2.5" gives true.
        /// </summary>
        private void UpdateBtnOkEnabledStatus()
        {
            // Enable OK if any field is checked or a valid scale is given
            var okEnabled = (targetDeviceEnabledCheckBox.Checked ||
                targetMeasurementEnabledCheckBox.Checked ||
                timeZoneEnabledCheckBox.Checked) ||
                (scaleEnabledCheckBox.Checked && IsScalingFactorValid);

            // If scale is checked and invalid, never enable OK
            if (scaleEnabledCheckBox.Checked && !IsScalingFactorValid)
            {
                // Overrides the first expression, so a checked but invalid scale blocks OK even
                // when other fields are checked.
                okEnabled = false;
            }
            btnOk.Enabled = okEnabled;
        }

        /// <summary>
        /// Each check box handler keeps its editor's Enabled state equal to the box and then
        /// recomputes the OK button.
        /// </summary>
        private void TargetDeviceEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            TargetDeviceLookUp.Enabled = targetDeviceEnabledCheckBox.Checked;
            UpdateBtnOkEnabledStatus();
        }

        private void TargetMeasurementEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            TargetMeasurementLookUp.Enabled = targetMeasurementEnabledCheckBox.Checked;
            UpdateBtnOkEnabledStatus();
        }

        private void TimeZoneEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            TimeZoneLookUp.Enabled = timeZoneEnabledCheckBox.Checked;
            UpdateBtnOkEnabledStatus();
        }

        /// <summary>
        /// Re-colours the text box on toggle as well, since its text may already be invalid when
        /// the box is checked.
        /// </summary>
        private void ScaleEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            scalingFactorTextBox.Enabled = scaleEnabledCheckBox.Checked;
            ValidateScalingFactor();
            UpdateBtnOkEnabledStatus();
        }

        /// <summary>
        /// Runs on every text change, so the colour and the OK state follow each keystroke.
        /// </summary>
        private void ScalingFactorTextBox_TextChanged(object sender, EventArgs e)
        {
            ValidateScalingFactor();
            UpdateBtnOkEnabledStatus();
        }

        private void ValidateScalingFactor()
        {
            // Colouring depends only on the text, not on the check box. Empty text fails to parse
            // and turns pink.
            scalingFactorTextBox.BackColor = IsScalingFactorValid ? Color.White : Color.LightPink;
        }

        private bool IsScalingFactorValid
        {
            get
            {
                float scale;
                // Tests only whether the text parses as a float, with the same style and culture
                // as ScalingFactor. No range is checked, so "0" and "-5" count as valid.
                var parsed = float.TryParse(scalingFactorTextBox.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out scale);
                return parsed;
            }
        }

        #endregion

        #region Controls and Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Use this space (inside the ""if (disposing)"" block so that it's super obvious you're being Dispose()-ed)
                // to perform custom diposal operations that should only occur when the form is being disposed -AND- needs to
                // operate on things which themselves are "Disposable" (e.g. objects and controls created during the execution
                // of the constructor/initialization code, any other disposable objects or controls that are directly allocated
                // by this code or class).
                //
                // Or, to put it a different way: You shouldn't dispose controls that were provided by callers of this dialog, because
                // they are responsible for handling it... doing the dispose at that point could cause the callers dispose to fail,
                // and we can't know how to handle "disposing" things we didn't create.
                //
                // TL/DR: use this space for disposing resources created within this one form, not referenced from it.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base Form dispose also disposes the child controls added in InitializeComponent.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.TargetDeviceLabel = new System.Windows.Forms.Label();
            this.targetDeviceEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.targetMeasurementEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.TargetMeasurementLabel = new System.Windows.Forms.Label();
            this.timeZoneEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.TimeZoneLabel = new System.Windows.Forms.Label();
            this.scaleEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.ScaleLabel = new System.Windows.Forms.Label();
            this.scalingFactorTextBox = new System.Windows.Forms.TextBox();
            this.TimeZoneLookUp = new DevExpress.XtraEditors.GridLookUpEdit();
            this.searchLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.TargetMeasurementLookUp = new DevExpress.XtraEditors.GridLookUpEdit();
            this.TargetDeviceLookUp = new DevExpress.XtraEditors.GridLookUpEdit();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.TimeZoneLookUp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchLookUpEdit1View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TargetMeasurementLookUp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TargetDeviceLookUp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Enabled = false;
            this.btnOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOk.Location = new System.Drawing.Point(488, 186);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCancel.Location = new System.Drawing.Point(569, 186);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // TargetDeviceLabel
            // 
            this.TargetDeviceLabel.AutoSize = true;
            this.TargetDeviceLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.TargetDeviceLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.TargetDeviceLabel.Location = new System.Drawing.Point(12, 10);
            this.TargetDeviceLabel.Name = "TargetDeviceLabel";
            this.TargetDeviceLabel.Size = new System.Drawing.Size(88, 13);
            this.TargetDeviceLabel.TabIndex = 8;
            this.TargetDeviceLabel.Text = "Target Device";
            // 
            // targetDeviceEnabledCheckBox
            // 
            this.targetDeviceEnabledCheckBox.AutoSize = true;
            this.targetDeviceEnabledCheckBox.Location = new System.Drawing.Point(30, 29);
            this.targetDeviceEnabledCheckBox.Name = "targetDeviceEnabledCheckBox";
            this.targetDeviceEnabledCheckBox.Size = new System.Drawing.Size(15, 14);
            this.targetDeviceEnabledCheckBox.TabIndex = 0;
            this.targetDeviceEnabledCheckBox.UseVisualStyleBackColor = true;
            this.targetDeviceEnabledCheckBox.CheckedChanged += new System.EventHandler(this.TargetDeviceEnabledCheckBox_CheckedChanged);
            // 
            // targetMeasurementEnabledCheckBox
            // 
            this.targetMeasurementEnabledCheckBox.AutoSize = true;
            this.targetMeasurementEnabledCheckBox.Location = new System.Drawing.Point(30, 74);
            this.targetMeasurementEnabledCheckBox.Name = "targetMeasurementEnabledCheckBox";
            this.targetMeasurementEnabledCheckBox.Size = new System.Drawing.Size(15, 14);
            this.targetMeasurementEnabledCheckBox.TabIndex = 2;
            this.targetMeasurementEnabledCheckBox.UseVisualStyleBackColor = true;
            this.targetMeasurementEnabledCheckBox.CheckedChanged += new System.EventHandler(this.TargetMeasurementEnabledCheckBox_CheckedChanged);
            // 
            // TargetMeasurementLabel
            // 
            this.TargetMeasurementLabel.AutoSize = true;
            this.TargetMeasurementLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.TargetMeasurementLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.TargetMeasurementLabel.Location = new System.Drawing.Point(12, 55);
            this.TargetMeasurementLabel.Name = "TargetMeasurementLabel";
            this.TargetMeasurementLabel.Size = new System.Drawing.Size(123, 13);
            this.TargetMeasurementLabel.TabIndex = 11;
            this.TargetMeasurementLabel.Text = "Target Measurement";
            // 
            // timeZoneEnabledCheckBox
            // 
            this.timeZoneEnabledCheckBox.AutoSize = true;
            this.timeZoneEnabledCheckBox.Location = new System.Drawing.Point(30, 118);
            this.timeZoneEnabledCheckBox.Name = "timeZoneEnabledCheckBox";
            this.timeZoneEnabledCheckBox.Size = new System.Drawing.Size(15, 14);
            this.timeZoneEnabledCheckBox.TabIndex = 4;
            this.timeZoneEnabledCheckBox.UseVisualStyleBackColor = true;
            this.timeZoneEnabledCheckBox.CheckedChanged += new System.EventHandler(this.TimeZoneEnabledCheckBox_CheckedChanged);
            // 
            // TimeZoneLabel
            // 
            this.TimeZoneLabel.AutoSize = true;
            this.TimeZoneLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.TimeZoneLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.TimeZoneLabel.Location = new System.Drawing.Point(12, 100);
            this.TimeZoneLabel.Name = "TimeZoneLabel";
            this.TimeZoneLabel.Size = new System.Drawing.Size(67, 13);
            this.TimeZoneLabel.TabIndex = 14;
            this.TimeZoneLabel.Text = "Time Zone";
            // 
            // scaleEnabledCheckBox
            // 
            this.scaleEnabledCheckBox.AutoSize = true;
            this.scaleEnabledCheckBox.Location = new System.Drawing.Point(30, 165);
            this.scaleEnabledCheckBox.Name = "scaleEnabledCheckBox";
            this.scaleEnabledCheckBox.Size = new System.Drawing.Size(15, 14);
            this.scaleEnabledCheckBox.TabIndex = 6;
            this.scaleEnabledCheckBox.UseVisualStyleBackColor = true;
            this.scaleEnabledCheckBox.CheckedChanged += new System.EventHandler(this.ScaleEnabledCheckBox_CheckedChanged);
            // 
            // ScaleLabel
            // 
            this.ScaleLabel.AutoSize = true;
            this.ScaleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.ScaleLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ScaleLabel.Location = new System.Drawing.Point(12, 145);
            this.ScaleLabel.Name = "ScaleLabel";
            this.ScaleLabel.Size = new System.Drawing.Size(89, 13);
            this.ScaleLabel.TabIndex = 17;
            this.ScaleLabel.Text = "Scaling Factor";
            // 
            // scalingFactorTextBox
            // 
            this.scalingFactorTextBox.Enabled = false;
            this.scalingFactorTextBox.Location = new System.Drawing.Point(51, 162);
            this.scalingFactorTextBox.MaxLength = 20;
            this.scalingFactorTextBox.Name = "scalingFactorTextBox";
            this.scalingFactorTextBox.Size = new System.Drawing.Size(146, 20);
            this.scalingFactorTextBox.TabIndex = 7;
            this.scalingFactorTextBox.Text = "1";
            this.scalingFactorTextBox.TextChanged += new System.EventHandler(this.ScalingFactorTextBox_TextChanged);
            // 
            // TimeZoneLookUp
            // 
            this.TimeZoneLookUp.Enabled = false;
            this.TimeZoneLookUp.Location = new System.Drawing.Point(51, 115);
            this.TimeZoneLookUp.Name = "TimeZoneLookUp";
            this.TimeZoneLookUp.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.TimeZoneLookUp.Size = new System.Drawing.Size(593, 20);
            this.TimeZoneLookUp.TabIndex = 5;
            // 
            // searchLookUpEdit1View
            // 
            this.searchLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.searchLookUpEdit1View.Name = "searchLookUpEdit1View";
            this.searchLookUpEdit1View.OptionsFilter.UseNewCustomFilterDialog = true;
            this.searchLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.searchLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            // 
            // TargetMeasurementLookUp
            // 
            this.TargetMeasurementLookUp.Enabled = false;
            this.TargetMeasurementLookUp.Location = new System.Drawing.Point(52, 71);
            this.TargetMeasurementLookUp.Name = "TargetMeasurementLookUp";
            this.TargetMeasurementLookUp.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.TargetMeasurementLookUp.Size = new System.Drawing.Size(592, 20);
            this.TargetMeasurementLookUp.TabIndex = 3;
            // 
            // TargetDeviceLookUp
            // 
            this.TargetDeviceLookUp.Enabled = false;
            this.TargetDeviceLookUp.Location = new System.Drawing.Point(52, 28);
            this.TargetDeviceLookUp.Name = "TargetDeviceLookUp";
            this.TargetDeviceLookUp.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.TargetDeviceLookUp.Size = new System.Drawing.Size(592, 20);
            this.TargetDeviceLookUp.TabIndex = 1;
            // 
            // gridView1
            // 
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // TagToPairBatchEditDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(656, 221);
            this.ControlBox = false;
            this.Controls.Add(this.TargetDeviceLookUp);
            this.Controls.Add(this.TargetMeasurementLookUp);
            this.Controls.Add(this.TimeZoneLookUp);
            this.Controls.Add(this.scalingFactorTextBox);
            this.Controls.Add(this.scaleEnabledCheckBox);
            this.Controls.Add(this.ScaleLabel);
            this.Controls.Add(this.timeZoneEnabledCheckBox);
            this.Controls.Add(this.TimeZoneLabel);
            this.Controls.Add(this.targetMeasurementEnabledCheckBox);
            this.Controls.Add(this.TargetMeasurementLabel);
            this.Controls.Add(this.targetDeviceEnabledCheckBox);
            this.Controls.Add(this.TargetDeviceLabel);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.Name = "TagToPairBatchEditDialog";
            this.Text = "Batch Edit Mappings";
            ((System.ComponentModel.ISupportInitialize)(this.TimeZoneLookUp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchLookUpEdit1View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TargetMeasurementLookUp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TargetDeviceLookUp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Starts disabled. As the AcceptButton with DialogResult.OK, Enter closes the dialog with
        /// OK only while it is enabled.
        /// </summary>
        private System.Windows.Forms.Button btnOk;
        /// <summary>
        /// As the CancelButton, Esc closes the dialog with Cancel. The title bar has no close box
        /// because ControlBox is false.
        /// </summary>
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label TargetDeviceLabel;
        private System.Windows.Forms.CheckBox targetDeviceEnabledCheckBox;
        private System.Windows.Forms.CheckBox targetMeasurementEnabledCheckBox;
        private System.Windows.Forms.Label TargetMeasurementLabel;
        private System.Windows.Forms.CheckBox timeZoneEnabledCheckBox;
        private System.Windows.Forms.Label TimeZoneLabel;
        private System.Windows.Forms.CheckBox scaleEnabledCheckBox;
        private System.Windows.Forms.Label ScaleLabel;
        /// <summary>
        /// Starts disabled with text "1" and accepts at most 20 characters.
        /// </summary>
        private System.Windows.Forms.TextBox scalingFactorTextBox;
        private GridLookUpEdit TimeZoneLookUp;
        private GridView searchLookUpEdit1View;
        private GridLookUpEdit TargetMeasurementLookUp;
        private GridLookUpEdit TargetDeviceLookUp;
        private GridView gridView1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
