/*
 * Holds the parts of the resource mapper editor that filter the three mapping grids, delete
 * selected mappings, switch the form between mapping modes, draw state icons and fonts on the
 * source-quantity grids, and open the timezone, downstream-device and start-name dialogs. The text
 * and import filters are predicates handed to each BindingListView's ApplyFilter, so rows are
 * hidden rather than removed. Deleting goes in a fixed order: the click handler fills the m_
 * fields and detaches the grids, a GenericTask runs deleteMappings_DoWork against those fields,
 * and removeMappingsTask_TaskComplete rebinds the grids and re-enables the control. The formatting
 * handlers read each row's MappingState and downstream flag and cache composite icons in
 * _bitmapCache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Equin.ApplicationFramework;
using ValreNex.Tactical.AdminTool;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;
using JaldeMex.ETL.Core;
using Timer = System.Windows.Forms.Timer;

namespace JaldeMex.ETL.AdminGUI
{
    public partial class ResourceMapperEditor : UserControlBase, IResourceMapperEditor
    {
        #region SourceMapping Methods
        /// <summary>
        /// Sets the timezone of SourceMappings to selected timezone.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setTimezoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //make sure there is a selected item
            if (sourceQuantityMappingDataGridView.CurrentRow == null)
            {
                // With no current row there is no mapping whose timezone could seed the dialog, so
                // nothing happens.
                return;
            }

            //get the selected SourceQuantityMapping
            SourceQuantityMapping sqm = ((ObjectView<SourceQuantityMapping>)sourceQuantityMappingDataGridView.CurrentRow.DataBoundItem).Object;

            //Get the determined/current TimeZone
            TimeZone timezone = null;
            // If the stored timezone name cannot be resolved, the error is swallowed and the
            // dialog opens with a null timezone.
            try
            {
                timezone = IONTimeZoneBase.GetTimeZone(sqm.Source.Timezone);
            }
            catch { }

            // Only the current row's timezone seeds the dialog, but the chosen timezone is written
            // to every selected row below.
            TimezoneChangeDialog timezoneDialog = new TimezoneChangeDialog(timezone);

            // Cancel returns before any mapping has been touched.
            if (timezoneDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            //Create Collection of selected DataGridView index
            List<int> selectedRows = new List<int>();

            //if we didn't cancel the above, we're ok to update all the selected timezones.
            foreach (DataGridViewRow row in sourceQuantityMappingDataGridView.SelectedRows)
            {
                // The indices are saved now because ResetBindings below clears the grid's
                // selection.
                selectedRows.Add(row.Index);
                // Every row is expected to be bound through the ObjectView wrapper of a
                // BindingListView; a mapping that comes back null is skipped.
                var sourceQuantityMapping = ((ObjectView<SourceQuantityMapping>)row.DataBoundItem).Object;
                if (sourceQuantityMapping != null)
                {
                    // The StandardName is stored, so the next time this dialog opens, that name is
                    // what gets passed to GetTimeZone.
                    sourceQuantityMapping.Source.Timezone = timezoneDialog.TimeZone.StandardName;
                }
            }

            //reset the binding to show the new changes
            sourceQuantityMappingBindingSource.ResetBindings(false);

            //Reselect all the rows that were selected before the reset
            foreach (int rowIndex in selectedRows)
            {
                // The old indices are reused as they are, so this depends on the row order staying
                // the same across the reset.
                sourceQuantityMappingDataGridView.Rows[rowIndex].Selected = true;
            }
        }

        /// <summary>
        /// DataError handler shared by the mapping grids; it names the grid in the message so the
        /// user can tell which grid failed.
        /// </summary>
        private void dgvMappings_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (sender == null || !(sender is Control))
            {
                // Any sender that is not a Control throws, because the Name used in the message
                // comes from Control.
                throw new ArgumentNullException("sender", "sender must be a Control object");
            }

            MessageBox.Show("Error from " + ((Control)sender).Name, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Cancels the event after the message has been shown.
            e.Cancel = true;
        }

        #endregion

        #region FilterEventHandlers

        /// <summary>
        /// Applies the automatic-source-discovery layout and mode; the handler does not read the
        /// button's Checked value.
        /// </summary>
        private void rbSourceMapper_AutoMap_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFormBasedOnMappingMode(ResourceMappingMode.AutoSourceDiscovery);
        }

        /// <summary>
        /// Applies the manual (use list) layout and mode; the button's Checked value is not read.
        /// </summary>
        private void rbSourceMapper_UseList_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFormBasedOnMappingMode(ResourceMappingMode.Manual);
        }

        /// <summary>
        /// Applies the automatic-pair-discovery layout and mode; the button's Checked value is not
        /// read.
        /// </summary>
        private void rbSourceMapper_AutoPair_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFormBasedOnMappingMode(ResourceMappingMode.AutoPairDiscovery);
        }

        /// <summary>
        /// Handles the TextChanged event for the source name filter textboxes.
        /// </summary>
        private void OnSourceFilterTextChanged(object sender, EventArgs e)
        {
            // The filter is rerun on every text change, so each keystroke narrows or widens the
            // visible rows at once.
            ApplySourceMappingTextFilter();
        }

        /// <summary>
        /// Main entry point for the entire source filter process. This method compares each item in the
        /// underlying data source to the text filters.
        /// </summary>
        private void ApplySourceMappingTextFilter()
        {
            // The list view is null until mappings have been loaded, and typing in a filter box
            // before that does nothing.
            if (_sourceMappings == null)
            {
                return;
            }

            // Under Mono the grid (EditOnEnter) focuses itself when the filter's reset ends its edit
            // and focuses the cell editor it then opens; the edit is left without focus and none is
            // opened, so the filter box keeps the focus.
            dgvSourceMappings.EndEdit(DataGridViewDataErrorContexts.LeaveControl);
            // EditOnEnter is put back right after the filter, so clicking a cell afterwards still
            // opens its editor.
            dgvSourceMappings.EditMode = DataGridViewEditMode.EditProgrammatically;
            // Rows that fail ApplySourceFilters are hidden from the view; the underlying mappings
            // stay in the list.
            _sourceMappings.ApplyFilter(ApplySourceFilters);
            dgvSourceMappings.EditMode = DataGridViewEditMode.EditOnEnter;
        }

        /// <summary>
        /// Determines if the provided SourceMapping object passes the text filters provided.
        /// All text provided in each filter must match a portion of the appropriate field in the provided sourceMapping.
        /// If any field fails its filter we return false. If all of the fields pass we return true.
        /// </summary>
        private bool ApplySourceFilters(SourceMapping sourceMaping)
        {
            // Check our text filters
            if (!DoesStringContainText(sourceMaping.StartName, _sourceStartNameFilter.Text))
            {
                // Filters are combined with AND: a mapping is shown only when the start and end
                // name both pass.
                return false;
            }
            // For example, start filter "pl" and end filter "xyz" hide a mapping named "Plant1" to
            // "Plant1" because the end name fails.
            if (!DoesStringContainText(sourceMaping.EndName, _sourceEndNameFilter.Text))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests the provided text against the provided filter and returns true if the text contains the filter or
        /// if the filter is empty/whitespace.
        /// </summary>
        private static bool DoesStringContainText(string text, string filter)
        {
            // An empty or all-whitespace filter passes everything; a filter with text is used as
            // typed, so " a" still requires the space.
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true; // true for empty/whitespace filters
            }

            // Case-insensitive substring search in the current culture: "Pump-01" with filter
            // "pump" gives 0 and passes, while "Valve" gives -1 and fails.
            int returnValue = text.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase);

            return returnValue >= 0;
        }

        /// <summary>
        /// Handles the TextChanged event for the quantity name and id filter textboxes.
        /// </summary>
        private void OnQuantityFilterTextChanged(object sender, EventArgs e)
        {
            // Shared by the quantity start-id, start-name and end-name filter boxes.
            ApplyQuantityMappingTextFilter();
        }

        /// <summary>
        /// Main entry point for the entire quantity filter process. This method compares each item in the
        /// underlying data source to the text filters.
        /// </summary>
        private void ApplyQuantityMappingTextFilter()
        {
            // Null until quantity mappings have been loaded.
            if (_quantityMappings == null)
            {
                return;
            }
            // Same end-edit and edit-mode switch as the source filter, so the quantity filter box
            // keeps focus while the grid refreshes.
            dgvQuantityMappings.EndEdit(DataGridViewDataErrorContexts.LeaveControl);
            dgvQuantityMappings.EditMode = DataGridViewEditMode.EditProgrammatically;
            // Only the visibility of rows in the view changes; the quantity mappings themselves
            // are left as they are.
            _quantityMappings.ApplyFilter(QuantityFilter);
            dgvQuantityMappings.EditMode = DataGridViewEditMode.EditOnEnter;
        }

        /// <summary>
        /// Determines if the provided QuantityMapping object passes the text filters provided.
        /// All text provided in each filter must match a portion of the appropriate field in the provided quantityMapping.
        /// If any field fails its filter we return false. If all of the fields pass we return true.
        /// </summary>
        private bool QuantityFilter(QuantityMapping quantityMaping)
        {
            // Check our text filters
            if (!DoesStringContainText(quantityMaping.StartID, _quantityStartIdFilter.Text))
            {
                // Unlike the source filter, the quantity filter also checks the start ID; all
                // three tests must pass.
                return false;
            }

            if (!DoesStringContainText(quantityMaping.StartName, _quantityStartNameFilter.Text))
            {
                // The start name is tested only after the start ID has passed.
                return false;
            }

            if (!DoesStringContainText(quantityMaping.EndName, _quantityEndNameFilter.Text))
            {
                // The end name is the last test; a row that reaches the return below has passed
                // all three.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles changes to the source quantity filter controls.
        /// </summary>
        private void OnSourceQuantityFilter(object sender, EventArgs e)
        {
            // Shared by the import-state selector and the two name boxes of the source-quantity
            // grid.
            ApplySourceQuantityFilter();
        }

        /// <summary>
        /// This method handles checking each item in the dataTable and determining if it should be displayed or not.
        /// </summary>
        private void ApplySourceQuantityFilter()
        {
            // Null until source-quantity mappings have been bound.
            if (_sourceQuantityMappings == null)
            {
                return;
            }

            // Unlike the other two filters, the grid's edit mode is not switched around this call.
            _sourceQuantityMappings.ApplyFilter(SourceQuantityFilter);
        }

        /// <summary>
        /// Determines if the provided SourceQuantityMapping passes the import and name filters,
        /// invoking on the UI thread when required.
        /// </summary>
        /// <param name="sourceQuantityMapping"></param>
        /// <returns></returns>
        private bool SourceQuantityFilter(SourceQuantityMapping sourceQuantityMapping)
        {
            // The predicate reads combo box and textbox values, so if it is called off the UI
            // thread it marshals the check onto that thread. Invoke waits for the result, which is
            // then unboxed to bool.
            if (_sourceQuantityImportFilter.InvokeRequired)
            {
                SourceQuantityFilterDelegate d = DoesSourceQuantityMappingItemPassFilter;
                // The mapping is passed as the single element of the argument array, matching the
                // delegate's one parameter.
                return (bool)Invoke(d, new object[] { sourceQuantityMapping });
            }

            return DoesSourceQuantityMappingItemPassFilter(sourceQuantityMapping);
        }

        /// <summary>
        /// Performs the actual check on the UI thread: the import state first, then the two name
        /// filters, all combined with AND.
        /// </summary>
        private bool DoesSourceQuantityMappingItemPassFilter(SourceQuantityMapping sourceQuantityMapping)
        {
            //First check whether this item has the right quantityImport value
            if (_sourceQuantityImportFilter.SelectedIndex > 0)
            {
                // Index 0 means no import filter. Index 1 shows only rows with Import true, and
                // any higher index shows only rows with Import false. For example, index 2 gives
                // filterResult false, so a row with Import true is hidden.
                bool filterResult = _sourceQuantityImportFilter.SelectedIndex == 1;
                if (filterResult != sourceQuantityMapping.Import)
                {
                    return false;
                }
            }

            //Now check for SourceStartName
            if (!DoesStringContainText(sourceQuantityMapping.SourceStartName, _sourceQuantityStartNameFilter.Text))
            {
                // The source start name must contain the start-name filter text, unless that
                // filter is blank.
                return false;
            }

            //Now check for SourceEndName
            if (!DoesStringContainText(sourceQuantityMapping.SourceEndName, _sourceQuantityEndNameFilter.Text))
            {
                // The source end name is checked the same way, with a blank filter letting every
                // row through.
                return false;
            }
            return true;
        }

        #endregion

        #region Remove/Delete Mappings

        /// <summary>
        /// Removes the selected row in the datagridview and updates the Mapper object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // True when the source-quantity grid or its quantities grid is active; these are the
            // grids whose deletions also pull in linked downstream device mappings.
            var isSourceQuantityMappingView = (_activeDataGridView == sourceQuantityMappingDataGridView || _activeDataGridView == quantitesDataGridView);

            if (_activeDataGridView == null)
            {
                return;
            }

            // With nothing selected there is nothing to delete and no status is posted.
            if (_activeDataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            if (isSourceQuantityMappingView)
            {
                // The warning appears only for the source-quantity and quantities grids; answering
                // No returns before any state is changed.
                if (MessageBox.Show($"All linked Downstream devices will also be deleted. Are you sure you want to continue?", @"Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return;
                }
            }

            // The whole control stays disabled until removeMappingsTask_TaskComplete sets Enabled
            // back to true.
            Enabled = false;
            // The status text counts the selected rows, including any whose bound item is null and
            // will be skipped.
            OnStatusBarUpdate(sender, new StatusArgs($"Deleting {_activeDataGridView.SelectedRows.Count} mappings..."));

            //kick off a task to delete the selected mappings
            var deleteMapping = new GenericTask(deleteMappings_DoWork);
            deleteMapping.ProgressChanged += simple_ProgressChanged;
            deleteMapping.TaskComplete += removeMappingsTask_TaskComplete;

            // These lists are shared with deleteMappings_DoWork and
            // AddLinkedDownstreamDevicesForDeletion, so they must be filled before StartTask.
            m_ResourcesForDeletetion = new List<object>(_activeDataGridView.SelectedRows.Count);
            m_DSResourcesForDeletetion = new List<object>();

            foreach (DataGridViewRow row in _activeDataGridView.SelectedRows)
            {
                // Rows with no bound item are left out of the deletion list.
                if (row.DataBoundItem != null)
                {
                    // The stored item is the grid's bound wrapper object, so the parent binding
                    // source can remove it directly.
                    m_ResourcesForDeletetion.Add(row.DataBoundItem);
                }
            }

            // Reset on every delete so that a binding source left over from an earlier delete is
            // not used; null here later tells the task and the completion handler that the
            // source-quantity grid is not involved.
            m_DSBindingSource = null;
            if (isSourceQuantityMappingView)
            {
                // Held so that downstream mappings can be removed from the source-quantity list
                // and the grid rebound afterwards.
                m_DSBindingSource = sourceQuantityMappingDataGridView.DataSource as BindingSource;
                // Must run after m_ResourcesForDeletetion has been filled, because it reads that
                // list to find linked downstream devices.
                AddLinkedDownstreamDevicesForDeletion();
            }

            // The binding source of the active grid is kept; deleteMappings_DoWork removes the
            // selected items from it.
            m_ParentBindingSource = _activeDataGridView.DataSource as BindingSource;

            m_ChildBindingSource = null;
            if (_activeChildDataGridView != null)
            {
                // A child grid that depends on the active grid is detached too, and its source is
                // kept for rebinding.
                m_ChildBindingSource = _activeChildDataGridView.DataSource as BindingSource;
                _activeChildDataGridView.DataSource = null;
            }

            // The grids are detached from their binding sources while the task removes items. The
            // sources are held in the fields above and bound again in
            // removeMappingsTask_TaskComplete.
            _activeDataGridView.DataSource = null;
            if (m_DSBindingSource != null)
            {
                // When the quantities grid is active, this also detaches the source-quantity grid
                // that the downstream mappings are removed from.
                sourceQuantityMappingDataGridView.DataSource = null;
            }
            deleteMapping.StartTask();
        }

        /// <summary>
        /// Rebinds in the reverse order of detaching; it uses _activeDataGridView and
        /// _activeChildDataGridView as they are at completion, so those must still point to the
        /// grids that were detached.
        /// </summary>
        private void removeMappingsTask_TaskComplete(object sender, EventArgs e)
        {
            //If we were working with resources, take the items and reset their selected status
            _activeDataGridView.DataSource = m_ParentBindingSource;

            if (_activeChildDataGridView != null)
            {
                _activeChildDataGridView.DataSource = m_ChildBindingSource;
            }

            if (m_DSBindingSource != null)
            {
                // The source-quantity grid is rebound only when it was detached for downstream
                // removal.
                sourceQuantityMappingDataGridView.DataSource = m_DSBindingSource;
            }

            Enabled = true;
            // An empty status clears the "Deleting N mappings" message.
            OnStatusBarUpdate(sender, new StatusArgs(string.Empty));
        }

        /// <summary>
        /// The selected items are removed from the active grid's source first, then the linked
        /// downstream mappings from the source-quantity source.
        /// </summary>
        private void deleteMappings_DoWork()
        {
            if (m_ParentBindingSource != null)
            {
                foreach (var resource in m_ResourcesForDeletetion)
                {
                    // Each removal uses the wrapper object taken from the row's DataBoundItem.
                    m_ParentBindingSource.Remove(resource);
                }
            }

            //The downstreams reside on the sourceQuantityTable
            if (m_DSBindingSource != null)
            {
                foreach (object resource in m_DSResourcesForDeletetion)
                {
                    // These entries are the SourceQuantityMapping objects returned by the mapper's
                    // downstream lookups.
                    m_DSBindingSource.Remove(resource);
                }
            }
        }

        /// <summary>
        /// Fills m_DSResourcesForDeletetion with the downstream device mappings linked to the rows
        /// chosen for deletion, skipping downstream rows that are already being deleted directly.
        /// </summary>
        private void AddLinkedDownstreamDevicesForDeletion()
        {
            if (m_ResourcesForDeletetion == null)
            {
                return;
            }

            List<SourceQuantityMapping> linkedDownstreamsToBeRemoved
                = new List<SourceQuantityMapping>();
            // Used as a set of downstream mappings that are themselves selected; the value 1 is
            // never read.
            Dictionary<SourceQuantityMapping, int> existingResourceForDeletion
                = new Dictionary<SourceQuantityMapping, int>();

            //Not gonna worry about SQ Source here, as the control is disabled for downstreams
            bool isSourceQuantityGridActive = _activeDataGridView == sourceQuantityMappingDataGridView;

            // Source
            if (isSourceQuantityGridActive)
            {
                // When the source-quantity grid is active, every queued item wraps a
                // SourceQuantityMapping.
                foreach (var toDelete in m_ResourcesForDeletetion)
                {
                    SourceQuantityMapping sourceQuantityMapping = ((ObjectView<SourceQuantityMapping>)toDelete).Object;
                    if (sourceQuantityMapping == null || sourceQuantityMapping.Source == null)
                    {
                        continue;
                    }

                    // A selected downstream row is already deleted as a parent row, so it is
                    // recorded here and kept out of the downstream list below.
                    if (sourceQuantityMapping.Source.IsDownstream)
                    {
                        existingResourceForDeletion.Add(sourceQuantityMapping, 1);
                        continue;
                    }

                    // For a regular source, every downstream device registered under its start
                    // name is collected.
                    Dictionary<string, SourceQuantityMapping> downstreamMappings = _staticMapper.LookupDownstreamDevices(sourceQuantityMapping.Source.StartName);

                    if (downstreamMappings != null && downstreamMappings.Count > 0 && downstreamMappings.Values != null)
                    {
                        linkedDownstreamsToBeRemoved.AddRange(downstreamMappings.Values);
                    }
                }
            }
            else // Quantity
            {
                //get the selected SourceQuantityMapping
                if (sourceQuantityMappingDataGridView.CurrentRow == null)
                {
                    // Quantity rows belong to the current source-quantity row; without one, no
                    // downstream key can be built.
                    return;
                }

                // All the selected quantity rows are paired with this one current source mapping.
                SourceQuantityMapping sourceQuantityMapping = ((ObjectView<SourceQuantityMapping>)sourceQuantityMappingDataGridView.CurrentRow.DataBoundItem).Object;

                if (sourceQuantityMapping == null || sourceQuantityMapping.Source == null
                    || string.IsNullOrEmpty(sourceQuantityMapping.Source.StartName))
                {
                    // A source with no start name cannot form a downstream key, so no downstream
                    // mappings are queued.
                    return;
                }

                foreach (var toDelete in m_ResourcesForDeletetion)
                {
                    // In this branch the queued items wrap QuantityMapping objects from the
                    // quantities grid.
                    QuantityMapping quantity = ((ObjectView<QuantityMapping>)toDelete).Object;
                    if (quantity == null || string.IsNullOrEmpty(quantity.StartName))
                    {
                        continue;
                    }

                    // The key is "source.quantity": source "Plant1" with quantity "kWh" gives
                    // "Plant1.kWh", the same format used when a downstream device is edited.
                    string key = $"{sourceQuantityMapping.Source.StartName}.{quantity.StartName}";
                    if (string.IsNullOrEmpty(key))
                    {
                        continue;
                    }

                    // At most one downstream mapping is found for each source and quantity pair.
                    var downstreamMapping = _staticMapper.LookupDownstreamDevice(key);

                    if (downstreamMapping != null)
                    {
                        linkedDownstreamsToBeRemoved.Add(downstreamMapping);
                    }
                }
            }

            // Merges the found downstream mappings into the shared deletion list, dropping nulls.
            foreach (SourceQuantityMapping toBeDeleted in linkedDownstreamsToBeRemoved)
            {
                if (toBeDeleted == null)
                {
                    continue;
                }

                //If the item appears on the source list we already put it in there but just don't delete it yet.
                if (existingResourceForDeletion.ContainsKey(toBeDeleted))
                {
                    continue;
                }

                // This list is read by deleteMappings_DoWork when the task runs.
                m_DSResourcesForDeletetion.Add(toBeDeleted);
            }
        }

        #endregion

        #region GridView Checkbox Click

        /// <summary>
        /// A right click on a column header opens the column chooser menu for the source grid.
        /// </summary>
        private void dgvSourceMappings_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button.ToString() == "Right")
            {
                cmSourceColumnChooser.Show(dgvSourceMappings, e.Location);
            }
        }

        /// <summary>
        /// Same column chooser behaviour for the quantity grid.
        /// </summary>
        private void dgvQuantityMappings_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button.ToString() == "Right")
            {
                cmQuantityColumnChooser.Show(dgvQuantityMappings, e.Location);
            }
        }

        /// <summary>
        /// A left click on a row header makes that row the current row, as on Windows (Mono only
        /// selects it), since the menu commands and the Associated Quantities grid follow the current
        /// row. The selection the click made is kept.
        /// </summary>
        private void dgvMappings_MouseClick(object sender, MouseEventArgs e)
        {
            // Shared by several grids, so the grid comes from the sender.
            var grid = (DataGridView)sender;
            var hit = grid.HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && hit.Type == DataGridViewHitTestType.RowHeader)
            {
                // The selection is copied first because setting CurrentCell below changes the
                // selection.
                var selected = grid.SelectedRows.Cast<DataGridViewRow>().ToList();
                // The first visible column is used because a hidden cell cannot become current;
                // First throws if every column is hidden.
                grid.CurrentCell = grid[grid.Columns.Cast<DataGridViewColumn>().First(column => column.Visible).Index, hit.RowIndex];
                foreach (DataGridViewRow row in grid.Rows)
                {
                    // Every row gets back exactly the selected state it had in the saved copy.
                    row.Selected = selected.Contains(row);
                }
            }
        }

        /// <summary>
        /// Called when a column chooser item in the quantity menu is toggled.
        /// </summary>
        private void dgvQuantityMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            UpdateQuantityGridView();
        }

        /// <summary>
        /// Called when a column chooser item in the source menu is toggled.
        /// </summary>
        private void dgvSourceMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSourceGridView();
        }

        private void UpdateSourceGridView()
        {
            // Each optional column's visibility follows the Checked state of its menu item.
            this.dgvcSourceStartID.Visible = tsSourceStartID.Checked;
            this.dgvcSourceResourceType.Visible = tsSourceResourceType.Checked;
            this.dgvcSourceStartNameSpace.Visible = tsSourceNamespace.Checked;
        }

        private void UpdateQuantityGridView()
        {
            // The quantity grid also has a scaling-factor column that can be toggled.
            this.dgvcQuantityStartID.Visible = tsQuantityStartID.Checked;
            this.dgvcQuantityResourceType.Visible = tsQuantityResourceType.Checked;
            this.dgvcQuantityStartNameSpace.Visible = tsQuantityNamespace.Checked;
            this.dgvcQuantityScalingFactor.Visible = tsQuantityScaling.Checked;
        }

        #endregion

        #region Utility Methods
        /// <summary>
        /// This method accepts a ResourceMappingMode value and updates the Mapper object and
        /// the form layout to relfect the new mode that is passed in.
        /// </summary>
        /// <param name="mode"></param>
        private void UpdateFormBasedOnMappingMode(ResourceMappingMode mode)
        {
            // Any mode not listed here leaves both the form and the mapper unchanged.
            switch (mode)
            {
                // Manual mode enables every list, filter and button, and makes the source grid
                // editable.
                case ResourceMappingMode.Manual:

                    lblAutoSourceMappings.Visible = false;
                    _sourceFilterPanel.Enabled = true;
                    btnAddSelected.Enabled = true;
                    btnRecommendPairs.Enabled = true;
                    gbSourceQuantityPairs.Enabled = true;
                    scPairMappings.Visible = true;
                    scPairMappings.Panel2.Visible = true;
                    dgvSourceMappings.ReadOnly = false;
                    _quantityFilterPanel.Enabled = true;
                    dgvQuantityMappings.Enabled = true;
                    btnPopulate.Enabled = true;
                    // The mode is stored on _mapper; the other methods in this file work on
                    // _staticMapper.
                    _mapper.ResourceMappingMode = ResourceMappingMode.Manual;
                    chkDiscoverNewOnly.Enabled = true;
                    break;

                case ResourceMappingMode.AutoSourceDiscovery:
                    // Source auto-discovery hides the source-quantity pair area and makes the
                    // source grid read-only, but keeps the quantity grid and Populate enabled,
                    // since the label says quantity mappings must still exist.
                    lblAutoSourceMappings.Text = "     You have elected to allow the ETL Engine to automatically detect and map all sources in the system. \r\n\r\n     Some implications of this are:\r\n           - No source names can be aliased. Start names will match end names for the sources.\r\n           - Quantity mappings must be present.\r\n           - For every source the engine finds, data will be extracted based on all quantity mappings listed. If no data is found, the engine will simply skip that pairing.";
                    lblAutoSourceMappings.Visible = true;
                    lblAutoSourceMappings.Dock = DockStyle.Fill;
                    _sourceFilterPanel.Enabled = false;
                    btnAddSelected.Enabled = false;
                    btnRecommendPairs.Enabled = false;
                    gbSourceQuantityPairs.Enabled = false;
                    scPairMappings.Visible = false;
                    scPairMappings.Panel2.Visible = false;
                    dgvSourceMappings.ReadOnly = true;
                    btnPopulate.Enabled = true;
                    _quantityFilterPanel.Enabled = true;
                    dgvQuantityMappings.Enabled = true;
                    _mapper.ResourceMappingMode = ResourceMappingMode.AutoSourceDiscovery;
                    // The discover-new-only option is unchecked and disabled in both automatic
                    // modes.
                    chkDiscoverNewOnly.Checked = false;
                    chkDiscoverNewOnly.Enabled = false;
                    break;

                case ResourceMappingMode.AutoPairDiscovery:
                    // Pair auto-discovery shows its own explanation in the same label.
                    lblAutoSourceMappings.Text = "     You have elected to allow the ETL Engine to automatically detect and map all pairs in the system. \r\n\r\n     Some implications of this are:\r\n           - No source or quantity names can be aliased through this page. Start names will match end names for the sources unless mapped by the extract task itself.";
                    lblAutoSourceMappings.Visible = true;
                    lblAutoSourceMappings.Dock = DockStyle.Fill;
                    _sourceFilterPanel.Enabled = false;
                    btnAddSelected.Enabled = false;
                    btnRecommendPairs.Enabled = false;
                    gbSourceQuantityPairs.Enabled = false;
                    scPairMappings.Visible = false;
                    scPairMappings.Panel2.Visible = false;
                    dgvSourceMappings.ReadOnly = true;
                    // Unlike source auto-discovery, this mode also disables Populate, the quantity
                    // filter and the quantity grid.
                    btnPopulate.Enabled = false;
                    _quantityFilterPanel.Enabled = false;
                    dgvQuantityMappings.Enabled = false;
                    _mapper.ResourceMappingMode = ResourceMappingMode.AutoPairDiscovery;
                    chkDiscoverNewOnly.Checked = false;
                    chkDiscoverNewOnly.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Marks every source and quantity mapping as Unchanged, which removes the bold font and
        /// the new and modified icons the formatting handlers draw.
        /// </summary>
        public void ClearNewStatus()
        {
            SetSourceQuantityMappingsState(MappingState.Unchanged);
        }

        private void SetSourceQuantityMappingsState(MappingState state)
        {
            // Goes through the mapper's full list rather than the filtered view, so hidden rows
            // are reset as well.
            foreach (SourceQuantityMapping sqm in _staticMapper.SourceQuantityMappings)
            {
                sqm.SetMappingStateForSourceAndAllQuantities(state);
            }
        }

        #region Formatting SourceQuantity Datagrid
        /// <summary>
        /// Makes the row font bold for new or changed mappings and italic when the source is a downstream device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sourceQuantityMappingDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Shared by the source-quantity grid and the quantities grid; which one is painting
            // decides where the state comes from.
            DataGridView dgv = sender as DataGridView;

            // Rows with no bound item and an empty source-quantity grid keep their current font.
            if (dgv == null || dgv.Rows[e.RowIndex].DataBoundItem == null
                || sourceQuantityMappingDataGridView.Rows.Count == 0)
            {
                return;
            }

            bool isDownstream = false;
            MappingState state = MappingState.Unchanged;

            // Derive font from current font.
            FontStyle newFontStyle;
            if (dgv == sourceQuantityMappingDataGridView)
            {
                // For the source-quantity grid, each row uses its own mapping's source state.
                SourceQuantityMapping sqm = ((ObjectView<SourceQuantityMapping>)sourceQuantityMappingDataGridView.Rows[e.RowIndex].DataBoundItem).Object;
                state = sqm.SourceMappingState;
                isDownstream = sqm.Source.IsDownstream;
            }
            else if (sourceQuantityMappingDataGridView != null && sourceQuantityMappingDataGridView.CurrentRow != null)
            {
                // For the quantities grid, the row index is used as an index into the current
                // source mapping's Quantities list, so that grid must show those quantities in the
                // same order.
                SourceQuantityMapping sqm = ((ObjectView<SourceQuantityMapping>)sourceQuantityMappingDataGridView.CurrentRow.DataBoundItem).Object;
                state = sqm.GetQuantityState(sqm.Quantities[e.RowIndex]);
                isDownstream = sqm.Source.IsDownstream;
            }

            // Unchanged gives Regular and any other state gives Bold; a modified quantity under a
            // downstream source becomes Bold and Italic.
            newFontStyle = state == MappingState.Unchanged ? FontStyle.Regular : FontStyle.Bold;

            if (isDownstream)
            {
                newFontStyle |= FontStyle.Italic;
            }

            // A new Font built from the column header font is assigned for the row on each
            // pre-paint.
            dgv.Rows[e.RowIndex].DefaultCellStyle.Font = new Font(dgv.ColumnHeadersDefaultCellStyle.Font, newFontStyle);
        }

        /// <summary>
        /// Loading an image is expensive. We'll keep a shared collection of images.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sourceQuantityMappingDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            // Indices past the end of the grid and unbound rows are ignored, as is everything
            // while the source-quantity grid is empty.
            if (dgv == null || e.RowIndex >= dgv.Rows.Count
                || dgv.Rows[e.RowIndex].DataBoundItem == null
                || sourceQuantityMappingDataGridView == null
                || sourceQuantityMappingDataGridView.Rows.Count == 0)
            {
                return;
            }

            // Only column 0 is replaced with a state icon; every other column is formatted
            // normally.
            if (e.ColumnIndex == 0)
            {
                MappingState state = MappingState.Unchanged;
                bool isDownstream = false;
                if (dgv == sourceQuantityMappingDataGridView)
                {
                    if (e.Value != null)
                    {
                        // In the source-quantity grid, column 0's own value is the MappingState; a
                        // null value counts as Unchanged.
                        state = (MappingState)e.Value;
                    }

                    SourceQuantityMapping sqm = ((ObjectView<SourceQuantityMapping>)sourceQuantityMappingDataGridView.Rows[e.RowIndex].DataBoundItem).Object;
                    isDownstream = sqm.Source.IsDownstream;
                }
                else if (sourceQuantityMappingDataGridView != null && sourceQuantityMappingDataGridView.CurrentRow != null)
                {
                    SourceQuantityMapping sqm = ((ObjectView<SourceQuantityMapping>)sourceQuantityMappingDataGridView.CurrentRow.DataBoundItem).Object;
                    // In the quantities grid the state is looked up through the current source
                    // mapping, the same way as in RowPrePaint.
                    state = sqm.GetQuantityState(sqm.Quantities[e.RowIndex]);
                    isDownstream = sqm.Source.IsDownstream;
                }

                Bitmap img = null;

                // Selected rows use the "_sel" icon variants, except for Unchanged.
                bool selected = dgv.Rows[e.RowIndex].Selected;

                switch (state)
                {
                    case MappingState.New:
                        img = selected ? AdminGUIResource.add_sel : AdminGUIResource.add;
                        img.Tag = selected ? "add_sel" : "add";
                        break;

                    case MappingState.Modified:
                        img = selected ? AdminGUIResource.edit_sel : AdminGUIResource.edit;
                        img.Tag = selected ? "edit_sel" : "edit";
                        break;

                    // Unchanged, and any state not listed above, uses a single icon whether or not
                    // the row is selected.
                    default:
                        img = AdminGUIResource.unchanged;
                        img.Tag = "unchanged";
                        break;
                }

                if (isDownstream)
                {
                    Bitmap downstreamIcon = selected ? AdminGUIResource.downstream_sel : AdminGUIResource.downstream;
                    downstreamIcon.Tag = selected ? "downstream_sel" : "downstream";

                    // The key joins both tags, for example "edit_sel.downstream_sel", so these
                    // lines can produce at most ten distinct cache entries.
                    string imageKey = $"{img.Tag}.{downstreamIcon.Tag}";
                    if (!_bitmapCache.TryGetValue(imageKey, out Bitmap newImage))
                    {
                        // Composite width is the two icon widths added together; the height is the
                        // downstream icon's height.
                        newImage = new Bitmap(downstreamIcon.Width + img.Width, downstreamIcon.Height);

                        PasteImage(newImage, downstreamIcon, 0);

                        // An Unchanged downstream row shows only the downstream icon, with the
                        // right half left blank.
                        if (state != MappingState.Unchanged)
                        {
                            PasteImage(newImage, img, downstreamIcon.Width);
                        }
                        _bitmapCache.Add(imageKey, newImage);
                    }

                    // The cached composite replaces the state icon for downstream rows.
                    img = newImage;
                }

                // MakeTransparent with no argument makes the bitmap's lower-left pixel colour
                // transparent, changing the shared resource or cached bitmap itself.
                img.MakeTransparent();
                e.Value = img;
            }
        }

        /// <summary>
        /// Copies one pixel at a time, shifted right by offset; destBitmap must be at least offset
        /// plus the source width wide and as tall as the source. A 16-pixel icon at offset 16 fills
        /// columns 16 to 31.
        /// </summary>
        private void PasteImage(Bitmap destBitmap, Bitmap fromBitmap, int offset)
        {
            for (int x = 0; x < fromBitmap.Width; x++)
            {
                for (int y = 0; y < fromBitmap.Height; y++)
                {
                    destBitmap.SetPixel(x + offset, y, fromBitmap.GetPixel(x, y));
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the downstream device assignment dialog for the selected source or quantity mapping.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setEditDownstreamDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stays null if no branch below builds a device, and is then passed to the dialog as
            // null.
            DownstreamMapping downstreamDevice = null;
            if (_activeDataGridView.CurrentRow != null)
            {
                // From the source-quantity grid, the dialog edits that mapping itself.
                if (_activeDataGridView == sourceQuantityMappingDataGridView)
                {
                    SourceQuantityMapping sqm = ((ObjectView<SourceQuantityMapping>)_activeDataGridView.CurrentRow.DataBoundItem).Object;
                    downstreamDevice = new DownstreamMapping(_staticMapper, sqm);
                }
                else
                {
                    if (sourceQuantityMappingDataGridView.CurrentRow != null)
                    {
                        SourceQuantityMapping sourceQuantityMapping = ((ObjectView<SourceQuantityMapping>)sourceQuantityMappingDataGridView.CurrentRow.DataBoundItem).Object;
                        QuantityMapping quantityMapping = ((ObjectView<QuantityMapping>)_activeDataGridView.CurrentRow.DataBoundItem).Object;
                        // A quantity that is already downstream opens the dialog on the current
                        // source mapping.
                        if (quantityMapping.IsDownstream)
                        {
                            downstreamDevice = new DownstreamMapping(_staticMapper, sourceQuantityMapping);
                        }
                        else
                        {
                            // Uses the same "source.quantity" key format as the deletion lookup.
                            string key = $"{sourceQuantityMapping.Source.StartName}.{quantityMapping.StartName}";
                            // If a downstream device already exists for this pair, it is edited
                            // rather than a new one being built.
                            SourceQuantityMapping existingDownstream = _staticMapper.LookupDownstreamDevice(key);
                            if (existingDownstream != null)
                            {
                                downstreamDevice = new DownstreamMapping(_staticMapper, existingDownstream);
                            }
                            //Start with this map and build it up
                            else
                            {
                                // Don't update till we know it "OK" is clicked.
                                downstreamDevice = new DownstreamMapping(_staticMapper, key, quantityMapping);
                            }
                        }
                    }
                }

                // The dialog works on downstreamDevice, and nothing is written to the mapper until
                // OK.
                var assignDialog = new SourceAndQuantityAssignmentDialog(downstreamDevice);

                assignDialog.ShowDialog();

                // Any other result discards the dialog's work.
                if (assignDialog.DialogResult == DialogResult.OK)
                {
                    //this needs to be added
                    if (downstreamDevice != null)
                    {
                        // A new device is added to the mapper as a new source with its quantities;
                        // an existing one applies its changes through Commit.
                        if (downstreamDevice.IsNew)
                        {
                            List<SourceMapping> sources
                                = new List<SourceMapping>() { downstreamDevice.SourceQuantityMapping.Source };

                            _staticMapper.AddSourceQuantityMappings(sources, downstreamDevice.SourceQuantityMapping.Quantities);
                        }
                        else
                        {
                            // Existing "Used List"
                            downstreamDevice.Commit();
                        }
                    }

                    // A new view is built over the mapper's list so that added mappings appear; it
                    // starts with no filter applied.
                    _sourceQuantityMappings = new BindingListView<SourceQuantityMapping>(_staticMapper.SourceQuantityMappings);
                    // The quantities DataMember is cleared before the data source changes and set
                    // back afterwards, so the quantities binding attaches to the new list.
                    quantitiesBindingSource.DataMember = string.Empty; // Mono reads the current pair of a list just bound before moving to it
                    sourceQuantityMappingBindingSource.DataSource = _sourceQuantityMappings;
                    quantitiesBindingSource.DataMember = "QuantitiesView";
                }
            }
        }

        /// <summary>
        /// Opens the dialog that renames a source start name and passes the result to
        /// UpdateSourceStartName.
        /// </summary>
        private void setSourceStartNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_staticMapper == null || _staticMapper.SourceQuantityMappings == null)
            {
                return;
            }

            // Works only on the source-quantity grid with exactly one selected, bound row.
            if (_activeDataGridView != sourceQuantityMappingDataGridView ||
                !(_activeDataGridView.SelectedRows.Count == 1 && _activeDataGridView.SelectedRows[0] != null) ||
                _activeDataGridView.SelectedRows[0].DataBoundItem == null)
            {
                return;
            }

            // Used as a set of distinct start names that the dialog receives; the values are
            // always null.
            Dictionary<string, object> existingSources = new Dictionary<string, object>();

            List<SourceQuantityMapping> sourceQuantityMappings = _staticMapper.SourceQuantityMappings;

            foreach (SourceQuantityMapping sourceQuantityMapping in sourceQuantityMappings)
            {
                if (sourceQuantityMapping == null || sourceQuantityMapping.Source == null)
                {
                    continue;
                }

                // A start name shared by several mappings is added only once, since Dictionary.Add
                // throws on a duplicate key.
                if (!existingSources.ContainsKey(sourceQuantityMapping.Source.StartName))
                {
                    existingSources.Add(sourceQuantityMapping.Source.StartName, null);
                }
            }

            EditSourceStartNameDialog editSourceStartNameDialog = new EditSourceStartNameDialog(existingSources);
            if (editSourceStartNameDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            // The new name and the position-counter-key option are both taken from the dialog
            // after it closes with a result other than Cancel.
            UpdateSourceStartName(editSourceStartNameDialog.NewSourceStartName, editSourceStartNameDialog.IsUpdatePositionCounterKeysEnabled);
        }

        #endregion
    }
}
