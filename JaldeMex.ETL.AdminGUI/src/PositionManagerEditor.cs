using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Shows a job's position counters (key and value, the value editable), lets the user delete
    /// counters or set them back to the extract task's initial position, so the next run reads
    /// again from there.
    /// </summary>
    public class PositionManagerEditor : UserControl
    {
        private readonly DataGridView _grid;
        private readonly BindingSource _counters = new BindingSource();
        private readonly Button _resetSelected;
        private readonly Button _deleteSelected;
        private readonly Label _summary;
        private PositionManager _positionManager;

        /// <summary>
        /// Creates the editor showing no counters.
        /// </summary>
        public PositionManagerEditor()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                DataSource = _counters
            };
            _grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Key", HeaderText = "Key", ReadOnly = true });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Val", HeaderText = "Position" });

            _resetSelected = new Button { Text = "Reset Selected", AutoSize = true };
            _resetSelected.Click += (sender, e) => ResetSelected();
            _deleteSelected = new Button { Text = "Delete Selected", AutoSize = true };
            _deleteSelected.Click += (sender, e) => DeleteSelected();
            _summary = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { _resetSelected, _deleteSelected, _summary });

            Controls.Add(_grid);
            Controls.Add(buttons);
            UpdateDisplay();
        }

        /// <summary>
        /// Gets or sets the position counters shown; null shows none.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PositionManager PositionManager
        {
            get { return _positionManager; }
            set
            {
                _positionManager = value;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Gets or sets the job's resource mapper, whose pairs the counters belong to.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ResourceMapper ResourceMapper { get; set; }

        /// <summary>
        /// Gets or sets the extract task that gives the initial position for Reset Selected; null
        /// disables that button.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPositionCounterInitializer ExtractTask { get; set; }

        /// <summary>
        /// Shows the current counters again.
        /// </summary>
        public void UpdateDisplay()
        {
            _counters.DataSource = _positionManager == null ? null : _positionManager.PositionCounters;
            _counters.ResetBindings(false);
            int count = _positionManager == null ? 0 : _positionManager.PositionCounters.Count;
            _summary.Text = string.Format("{0} position counter(s)", count);
            _resetSelected.Enabled = ExtractTask != null && count > 0;
            _deleteSelected.Enabled = count > 0;
        }

        private PositionCounter[] SelectedCounters()
        {
            return _grid.SelectedRows.Cast<DataGridViewRow>().Select(row => row.DataBoundItem as PositionCounter).Where(pc => pc != null).ToArray();
        }

        private void ResetSelected()
        {
            string initial = ExtractTask.GetInitialPositionCounter();
            foreach (PositionCounter counter in SelectedCounters())
            {
                counter.Val = initial;
            }
            UpdateDisplay();
        }

        private void DeleteSelected()
        {
            foreach (PositionCounter counter in SelectedCounters())
            {
                _positionManager.DeletePositionCounter(counter);
            }
            UpdateDisplay();
        }
    }
}
