/*
 * Offers two context-menu actions on the resource mapper editor: looking up quantities associated
 * with a selected source mapping and adding them as quantity mappings, and changing quantity end
 * names. The lookup runs through a GenericTask. The click handler passes the selected source to
 * the work method through the _associatedResourceLookupContext field. The work method sets
 * _isCallUpdateFormAfterLookupEnabled so that the TaskComplete handler refreshes the form
 * afterwards. End-name editing stops while any source quantity mapping has unsaved state, then
 * either commits bulk downstream mappings from a dialog or renames one quantity under the selected
 * source or under every source sharing its start name, reporting the outcome through
 * SetSummaryMessageBoxParameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

using ValreNex.Tactical.AdminTool;
using Equin.ApplicationFramework;
using DevExpress.XtraGrid.Columns;
using JaldeMex.ETL.AdminGUI.Dialogs;
using DevExpress.XtraGrid.Views.Grid;

using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Interfaces;

namespace JaldeMex.ETL.AdminGUI
{
    public partial class ResourceMapperEditor : UserControlBase, IResourceMapperEditor
    {
        /// <summary>
        /// Starts an associated-quantities lookup for exactly one selected row of the source
        /// mappings grid; any other active grid, a missing selection or a multi-row selection
        /// leaves silently with no message.
        /// </summary>
        private void viewAssociatedQuantitiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_activeDataGridView != dgvSourceMappings)
            {
                return;
            }

            if (_activeDataGridView == null || _activeDataGridView.SelectedRows == null)
            {
                return;
            }
            if (_activeDataGridView.SelectedRows.Count == 0 || _activeDataGridView.SelectedRows.Count > 1)
            {
                return;
            }

            // The row's bound item is cast directly to ObjectView<SourceMapping>, so this relies
            // on the source mappings grid being bound to that view type.
            SourceMapping sourceMapping =
                ((ObjectView<SourceMapping>)_activeDataGridView.SelectedRows[0].DataBoundItem).Object;
            if (sourceMapping == null)
            {
                return;
            }

            // The selected mapping's start name, namespace, ID and resource type become the
            // DataResource that the work method passes to GetAssociatedResources as the lookup
            // key.
            var selectedSource = new DataResource(sourceMapping.StartName, sourceMapping.StartNameSpace,
                sourceMapping.StartID, sourceMapping.ResourceType);

            ILookupAssociatedResourceFeature lookupFeature;
            // The feature check is repeated here and in the work method; the menu item's
            // visibility follows the result, so when the feature is disabled the item is hidden
            // after this click and nothing is started.
            var isLookupFeatureEnabled = CheckForAssociatedResourceLookupTask(out lookupFeature);

            this.viewAssociatedQuantitiesToolStripMenuItem.Visible = isLookupFeatureEnabled;

            if (isLookupFeatureEnabled && lookupFeature != null)
            {
                // The work method reads this shared field instead of a parameter and clears it
                // when it finishes, so the field must be set before StartTask.
                _associatedResourceLookupContext = selectedSource;

                var lookupAssociatedResourcesWorkerTask = new GenericTask(LookupAssociatedResources_DoWork);
                // The completion handler is attached before StartTask so the refresh step cannot
                // be missed if the task finishes quickly.
                lookupAssociatedResourcesWorkerTask.TaskComplete += lookupAssociatedResourcesWorkerTask_TaskComplete;

                lookupAssociatedResourcesWorkerTask.StartTask();
            }
        }

        /// <summary>
        /// Runs the lookup as the task body; it re-checks the feature itself and uses BeginInvoke
        /// to queue the menu-item visibility change on the control's UI thread rather than setting
        /// it from this method's thread.
        /// </summary>
        private void LookupAssociatedResources_DoWork()
        {
            ILookupAssociatedResourceFeature lookupFeature;
            var isLookupFeatureEnabled = CheckForAssociatedResourceLookupTask(out lookupFeature);

            this.BeginInvoke((MethodInvoker)(() => this.viewAssociatedQuantitiesToolStripMenuItem.Visible = isLookupFeatureEnabled));

            if (isLookupFeatureEnabled && lookupFeature != null && _associatedResourceLookupContext != null)
            {
                var successfulLookup = true;
                List<DataResource> associatedResources = null;
                try
                {
                    associatedResources = lookupFeature.GetAssociatedResources(_associatedResourceLookupContext);
                }
                catch (OutOfMemoryException)
                {
                    // OutOfMemoryException is rethrown unchanged; every other exception is
                    // reported by message text only, and successfulLookup stays false so nothing
                    // is added and no result prompt appears.
                    successfulLookup = false;
                    throw;
                }
                catch (Exception lookupException)
                {
                    successfulLookup = false;
                    var errorMessage = string.Format("Associated quantities lookup failed with the following error details: [{0}]",
                        lookupException.Message);

                    MessageBox.Show(errorMessage, "Associated Quantities Lookup Error", MessageBoxButtons.OK);
                }

                if (successfulLookup)
                {
                    // A null list and an empty list are treated alike: both produce the "No
                    // associated quantities found" message.
                    if (associatedResources != null && associatedResources.Count > 0)
                    {
                        var commitChanges = DialogResult.Yes.Equals(MessageBox.Show(string.Format(CultureInfo.InvariantCulture, 
                            "Found {0} associated quantities for source {1}. Would you like to add these to the quantity mappings table?",
                            associatedResources.Count, _associatedResourceLookupContext.ResourceName), "Associated Quantities Lookup Finished", MessageBoxButtons.YesNo));
                        // Mappings are added only after the user answers Yes; No leaves the mapper
                        // untouched and the refresh flag unset.
                        if (commitChanges)
                        {
                            foreach (var resource in associatedResources)
                            {
                                if (resource == null)
                                {
                                    continue;
                                }

                                // Each associated resource becomes a quantity mapping with a
                                // scaling factor of 1.0 and an end name equal to its start name.
                                var quantity = new QuantityMapping
                                {
                                    StartID = resource.ResourceID,
                                    StartNameSpace = resource.ResourceNamespace,
                                    StartName = resource.ResourceName,
                                    ResourceType = resource.ResourceType,
                                    ScalingFactor = 1.0,
                                    EndName = resource.ResourceName
                                };

                                // A resource counts as already present when an existing quantity
                                // mapping matches on StartID, StartName, StartNameSpace and
                                // ResourceType; EndName and ScalingFactor are not compared, so an
                                // existing row renamed to another end name still blocks a re-add.
                                // Null resources are skipped.
                                var alreadyAdded = false;
                                foreach (var existingQuantity in _staticMapper.QuantityMappings)
                                {
                                    if (existingQuantity.StartID == quantity.StartID &&
                                        existingQuantity.StartName == quantity.StartName &&
                                        existingQuantity.StartNameSpace == quantity.StartNameSpace &&
                                        existingQuantity.ResourceType == quantity.ResourceType)
                                    {
                                        alreadyAdded = true;
                                        break;
                                    }
                                }

                                if (!alreadyAdded)
                                {
                                    _staticMapper.QuantityMappings.Add(quantity);
                                }
                            }

                            // The flag is set whenever the user answered Yes, even if every
                            // resource turned out to be a duplicate and nothing was added.
                            _isCallUpdateFormAfterLookupEnabled = true; // This extra step is needed because it is problematic to call UpdateFormFromMapper from the worker task causes serious UI proglems.
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(CultureInfo.InvariantCulture, "No associated quantities found for source {0}", _associatedResourceLookupContext.ResourceName));
                    }
                }
            }

            // Runs on every normal exit of this method, including failed or declined lookups, so a
            // later click always starts with a fresh context.
            _associatedResourceLookupContext = null; // reset the context after the API lookup is complete.
        }

        /// <summary>
        /// Refreshes the form only when the work method asked for it, then clears the flag so a
        /// later lookup that adds nothing does not refresh again.
        /// </summary>
        private void lookupAssociatedResourcesWorkerTask_TaskComplete(object sender, EventArgs e)
        {
            if (_isCallUpdateFormAfterLookupEnabled)
            {
                UpdateFormFromMapper();
                _isCallUpdateFormAfterLookupEnabled = false;
            }
        }

        /// <summary>
        /// Changes quantity end names for the rows selected in the quantities grid; a multi-row
        /// selection goes to the bulk downstream dialog, and a single row is renamed in one source
        /// or in all sources holding that quantity.
        /// </summary>
        private void editQuantityEndNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_staticMapper == null || _staticMapper.SourceQuantityMappings == null)
            {
                return;
            }
            // Proceeds only when the quantities grid is the active grid and its first selected row
            // is non-null and data-bound.
            if (_activeDataGridView != quantitesDataGridView || (_activeDataGridView.SelectedRows.Count == 0 ||
                (_activeDataGridView.SelectedRows.Count > 0 && _activeDataGridView.SelectedRows[0] == null) ||
                (_activeDataGridView.SelectedRows.Count > 0 && _activeDataGridView.SelectedRows[0].DataBoundItem == null)))

            {
                return;
            }
            // More than one selected source row stops the edit, so the source picked by
            // GetSelectedSourceRowDataBoundItem is never ambiguous.
            if (sourceQuantityMappingDataGridView.SelectedRows.Count > 1)
            {
                return;
            }

            var selectedSourceQuantityMappingItem = GetSelectedSourceRowDataBoundItem();

            var sourceStartNamesByQuantityStartName = new Dictionary<string, HashSet<string>>();
            var quantityStartNamesInSelectedSource = new Dictionary<string, string>();
            var areAnySqmItemsInNewState = false;
            var areAllSqmItemsInUnchangedState = false;
            var isSelectedItemQuantityMapping = false;
            // The "as" cast yields null for a row that is not an ObjectView<QuantityMapping>,
            // which leaves isSelectedItemQuantityMapping false.
            var gridViewRow = _activeDataGridView.SelectedRows[0].DataBoundItem as ObjectView<QuantityMapping>;
            var selectedQuantityMappingItem = gridViewRow != null && gridViewRow.Object != null ? gridViewRow.Object : null;
            isSelectedItemQuantityMapping = selectedQuantityMappingItem != null;

            // Fills the two dictionaries and the two state flags by reference.
            // sourceStartNamesByQuantityStartName is used below as a map from a quantity start
            // name to the start names of the sources holding that quantity.
            GetSourceQuantityRelationships(quantityStartNamesInSelectedSource, sourceStartNamesByQuantityStartName,
                ref areAnySqmItemsInNewState, ref areAllSqmItemsInUnchangedState, isSelectedItemQuantityMapping);

            if (_activeDataGridView.SelectedRows.Count > 1)
            {
                // When any source quantity mapping is not in the Unchanged state, the mapping has
                // unsaved content and the edit is refused.
                if (!areAllSqmItemsInUnchangedState) // bulk of downstream or bulk of standard quantity end name edits (not a combination of the two types)
                {
                    ShowUnsavedMappingContentFoundDialog();
                    return;
                }

                // Bulk edits require every selected quantity mapping to be of one kind, either all
                // downstream or all standard.
                var selectedQuantityMappingItems = GetSelectedQuantityMappingItems();
                if (DetectAndAbortOnMixedQuantityMappingTypes(selectedQuantityMappingItems))
                {
                    return;
                }

                var bulkEditMappingData = new BulkEditSourceAndQuantityMappingOperationData(_staticMapper,
                    selectedSourceQuantityMappingItem, selectedQuantityMappingItems);

                var currentQuantityEndNameText = "Enter New Quantity End Name";
                var bulkAddDownstreamSourceQuantityMappingsDialog =
                    new BulkAddDownstreamSourceQuantityMappingsDialog(currentQuantityEndNameText, bulkEditMappingData);
                // Cancel leaves everything unchanged; any other result goes on to commit whatever
                // the dialog placed on bulkEditMappingData.
                if (bulkAddDownstreamSourceQuantityMappingsDialog.ShowDialog() == DialogResult.Cancel)
                {
                    return;
                }

                // The dialog writes its results into bulkEditMappingData. Each non-null item that
                // has a downstream mapping is upserted into _staticMapper with the flag true, and
                // null entries are skipped.
                var downstreamMappingInfoExtendedItems = bulkEditMappingData.NewDownstreamSourceQuantityItems;

                if (downstreamMappingInfoExtendedItems != null)
                {
                    foreach (var downstreamMappingInfoExtendedItem in downstreamMappingInfoExtendedItems)
                    {
                        if (downstreamMappingInfoExtendedItem == null || downstreamMappingInfoExtendedItem.DowntreamMappingItem == null)
                        {
                            continue;
                        }

                        DownstreamMappingApi.CommitDownstreamMappingUpsert(_staticMapper, true, downstreamMappingInfoExtendedItem.DowntreamMappingItem);
                    }

                    // A new BindingListView is built over the mapper's SourceQuantityMappings so
                    // the grids show the upserted rows. The quantities DataMember is cleared
                    // before the rebind and set back to "QuantitiesView" after it.
                    _sourceQuantityMappings = new BindingListView<SourceQuantityMapping>(_staticMapper.SourceQuantityMappings);
                    quantitiesBindingSource.DataMember = string.Empty; // Mono reads the current pair of a list just bound before moving to it
                    sourceQuantityMappingBindingSource.DataSource = _sourceQuantityMappings; // rebind
                    quantitiesBindingSource.DataMember = "QuantitiesView"; // setup the quantities view
                }
                // The multi-row path always ends here, whether or not the dialog produced items;
                // the single-row logic below is never reached for it.
                return;
            }

            // The single-row path applies the same unsaved-state rule as the bulk path before any
            // dialog is shown.
            if (!areAllSqmItemsInUnchangedState)
            {
                ShowUnsavedMappingContentFoundDialog();
                return;
            }

            // Nothing happens when the selected row is not bound to a QuantityMapping.
            if (!isSelectedItemQuantityMapping)
            {
                return;
            }

            var selectedQuantityName = selectedQuantityMappingItem.StartName;
            // Number of sources holding the selected quantity start name, or 0 when the name is
            // missing from the map or its set is null. For example, a quantity named under sources
            // A, B and C gives 3.
            var numberOfSourcesWithThisQuantity = sourceStartNamesByQuantityStartName.ContainsKey(selectedQuantityName) &&
                                                  sourceStartNamesByQuantityStartName[selectedQuantityName] != null ?
                                                  sourceStartNamesByQuantityStartName[selectedQuantityName].Count : 0;

            var currentQuantityEndName = selectedQuantityMappingItem.EndName;
            // The edit dialog receives the current end name as both the initial text and the
            // reference value, along with the quantity's start name.
            var editQuantityEndNameDialog = new EditQuantityEndNameDialog(currentQuantityEndName, true, currentQuantityEndName, selectedQuantityName, true);
            if (editQuantityEndNameDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            var newQuantityEndName = editQuantityEndNameDialog.NewQuantityEndName;
            var enforceQuantityEndNameUniquenessWithinEachSourceEnabled = editQuantityEndNameDialog.IsEnforceQuantityEndNameUniquenessWithinEachSourceEnabled;
            var scanOtherSourcesForSameQuantityStartNameEnabled = editQuantityEndNameDialog.IsScanOtherSourcesForSameQuantityStartNameEnabled;

            // The all-or-one prompt appears only when the dialog's scan option is on and more than
            // one source holds the quantity; otherwise only the selected source is changed.
            if (scanOtherSourcesForSameQuantityStartNameEnabled && numberOfSourcesWithThisQuantity > 1) // quantity change was detected in more than one source
            {
                var dialogResult = PromptUserForEditAllOrOneDecision(selectedQuantityMappingItem, numberOfSourcesWithThisQuantity);

                // Yes renames the quantity under every source in the map, No renames it only under
                // the selected source, and Cancel abandons the change.
                if (dialogResult == DialogResult.Yes) // change accross All
                {
                    SetQuantityEndNameAcrossAllSourceMappingItems(selectedQuantityMappingItem, newQuantityEndName,
                        selectedQuantityName, sourceStartNamesByQuantityStartName, enforceQuantityEndNameUniquenessWithinEachSourceEnabled, scanOtherSourcesForSameQuantityStartNameEnabled);
                }
                else if (dialogResult == DialogResult.No) // change just selected source
                {
                    SetQuantityEndNameOnSelectedItem(selectedQuantityMappingItem, newQuantityEndName,
                        selectedSourceQuantityMappingItem, enforceQuantityEndNameUniquenessWithinEachSourceEnabled); // change just selected source
                }
                else if (dialogResult == DialogResult.Cancel)
                {
                    return;
                }
            }
            else // quantity change was detected in one source
            {
                SetQuantityEndNameOnSelectedItem(selectedQuantityMappingItem, newQuantityEndName,
                    selectedSourceQuantityMappingItem, enforceQuantityEndNameUniquenessWithinEachSourceEnabled); // change just selected source
            }
        }

        /// <summary>
        /// Collects the QuantityMapping objects behind the active grid's selected rows, in
        /// SelectedRows order. Null rows, unbound rows and rows not bound to
        /// ObjectView&lt;QuantityMapping&gt; are skipped, so the list can be shorter than the
        /// selection or empty.
        /// </summary>
        private List<QuantityMapping> GetSelectedQuantityMappingItems()
        {
            var selectedSourceQuantityMappingItems = new List<QuantityMapping>();

            foreach (DataGridViewRow dataGridViewRow in _activeDataGridView.SelectedRows)
            {
                if (dataGridViewRow == null || dataGridViewRow.DataBoundItem == null)
                {
                    continue;
                }

                var gridViewRowObject = dataGridViewRow.DataBoundItem as ObjectView<QuantityMapping>;
                if (gridViewRowObject == null || gridViewRowObject.Object == null)
                {
                    continue;
                }

                var quantityMappingItem = gridViewRowObject.Object;
                if (quantityMappingItem != null)
                {
                    selectedSourceQuantityMappingItems.Add(quantityMappingItem);
                }
            }

            return selectedSourceQuantityMappingItems;
        }

        /// <summary>
        /// Shows an explanatory message and returns true when the selection mixes downstream and
        /// standard entries; the caller aborts on true.
        /// </summary>
        private static bool DetectAndAbortOnMixedQuantityMappingTypes(List<QuantityMapping> selectedQuantityMappingItems)
        {
            var mixedSelectionDetected = CheckForMixedQuantityMappingTypes(selectedQuantityMappingItems);
            if (mixedSelectionDetected)
            {
                const string message = "The selection includes a mixture of downstream and standard quantity mapping entries. This operation cannot be run against such a mix. Please select entries of a single type (all downstream entries or all standard entries) and try again";
                const string title = "Mixed quantity mapping items detected";
                MessageBox.Show(message, title, MessageBoxButtons.OK);
            }

            return mixedSelectionDetected;
        }

        /// <summary>
        /// Each flag latches once set, and the loop stops as soon as both are set. For example,
        /// [downstream, downstream, standard] returns true at the third item. An empty or all-null
        /// list returns false.
        /// </summary>
        private static bool CheckForMixedQuantityMappingTypes(List<QuantityMapping> selectedQuantityMappingItems)
        {
            var mixedSelectionDetected = false;
            var anyDownstreamEntriesFound = false;
            var anyStandardEntriesFound = false;

            foreach (var selectedItem in selectedQuantityMappingItems)
            {
                if (selectedItem == null)
                {
                    continue;
                }

                if (!anyDownstreamEntriesFound)
                {
                    anyDownstreamEntriesFound = selectedItem.IsDownstream;
                }

                if (!anyStandardEntriesFound)
                {
                    anyStandardEntriesFound = !selectedItem.IsDownstream;
                }

                if (anyDownstreamEntriesFound && anyStandardEntriesFound)
                {
                    break; // mixed detected, proceed to break out here
                }
            }

            mixedSelectionDetected = anyDownstreamEntriesFound && anyStandardEntriesFound;
            return mixedSelectionDetected;
        }

        /// <summary>
        /// The Yes/No/Cancel answer is returned as is; the message shows the source count and the
        /// quantity start name.
        /// </summary>
        private static DialogResult PromptUserForEditAllOrOneDecision(QuantityMapping selectedQuantityMappingItem, int numberOfSourcesWithThisQuantity)
        {
            var result = MessageBox.Show(string.Format("There are {0} sources in total with the quantity \"{1}\". Would you like to apply this quantity end name change across all sources?  " +
                "Choose 'Yes' to apply to all sources. Choose 'No' to apply only to the selected source.", numberOfSourcesWithThisQuantity, selectedQuantityMappingItem.StartName), "Apply quantity end name change to all sources?", MessageBoxButtons.YesNoCancel);

            return result;
        }

        /// <returns>The item found, or null if no item is found or a selection was not made.</returns>
        private SourceQuantityMapping GetSelectedSourceRowDataBoundItem()
        {
            SourceQuantityMapping selectedSourceQuantityMappingItem = null;
            var selectedRowIndex = -1;

            if (sourceQuantityMappingDataGridView.SelectedRows != null)
            {
                if (sourceQuantityMappingDataGridView.SelectedRows.Count > 0)
                {
                    // Takes the last entry of SelectedRows. The edit handler has already refused
                    // more than one selected source row, so on that path this is the only selected
                    // row.
                    selectedRowIndex = sourceQuantityMappingDataGridView.SelectedRows.Count - 1;
                }
                else if (sourceQuantityMappingDataGridView.SelectedRows.Count == 1)
                {
                    selectedRowIndex = 0;
                }

                if (selectedRowIndex > -1)
                {
                    var gridViewRow = sourceQuantityMappingDataGridView.SelectedRows[selectedRowIndex].DataBoundItem as ObjectView<SourceQuantityMapping>;
                    if (gridViewRow != null && gridViewRow.Object != null)
                    {
                        selectedSourceQuantityMappingItem = gridViewRow.Object;
                    }
                }
            }
            return selectedSourceQuantityMappingItem;
        }

        /// <summary>
        /// Sets the new end name on every quantity with the given start name under each source
        /// listed for it in the map. Sources where the uniqueness rule blocks the change are
        /// collected for the summary message.
        /// </summary>
        private void SetQuantityEndNameAcrossAllSourceMappingItems(QuantityMapping selectedQuantityMappingItem, string newQuantityEndName,
            string quantityStartName, Dictionary<string, HashSet<string>> sourceStartNamesByQuantityStartName, bool isEnforceQuantityEndNameUniquenessWithinEachSourceRuleEnabled, bool isScanOtherSourcesForSameQuantityStartNameEnabled)
        {
            var selectedQuantityName = quantityStartName;

            // A missing key or an empty set returns without any change or message.
            var startNamesOfSourcesWithSelectedQuantity = sourceStartNamesByQuantityStartName.ContainsKey(selectedQuantityName) ? sourceStartNamesByQuantityStartName[selectedQuantityName] : null;
            if (startNamesOfSourcesWithSelectedQuantity == null || startNamesOfSourcesWithSelectedQuantity.Count == 0)
            {
                return;
            }

            var sourcesWithQuantitiesThatWereUpdated = new List<string>();
            var sourcesWithQuantitiesThatWereNotUpdated = new List<string>();
            var sourcesWithQuantitiesIgnored = new List<string>();

            var showSummaryMessageBox = false;
            var messageFormatString = string.Empty;
            var message = string.Empty;
            var summaryCaption = "Summary";
            var summaryIcon = MessageBoxIcon.None;

            var sourceQuantityMappings = _staticMapper.SourceQuantityMappings;
            var numberOfQuantityEndNamesUpdated = 0;
            var numberOfSourcesWithUnchangedEndNames = 0;
            var numberOfSourcesSkipped = 0;

            foreach (var sourceStartName in startNamesOfSourcesWithSelectedQuantity) // for each source with the selected quantity, set the new quantity end name
            {
                // Gathers every source quantity mapping whose source start name equals the current
                // name, so one name can yield several mappings.
                var sqmsByStartName = sourceQuantityMappings.FindAll(target =>
                {
                    return (target != null && target.Source != null && target.Source.StartName == sourceStartName);
                });

                var startNamesOfSqmItemsWithStateNew = string.Empty;
                // An unsaved group stops the whole operation after the bindings are reset; end
                // names already set for earlier sources in this loop stay set, and no summary is
                // shown.
                if (!CheckForUnsavedMappingItems(sqmsByStartName, out startNamesOfSqmItemsWithStateNew)) // unsaved content found during bulk specific changes, let user know and cancel the quantity change operatiion by returning
                {
                    sourceQuantityMappingBindingSource.ResetBindings(false);
                    return;
                }

                foreach (var sqm in sqmsByStartName)
                {
                    if (sqm == null || sqm.Quantities == null)
                    {
                        continue;
                    }

                    var newQuantityEndNameFoundInStart = GetNumberOfQuantitiesWithEndName(newQuantityEndName, sqm);

                    var quantitiesWithTargetStartName = GetQuantitiesByStartName(quantityStartName, sqm);

                    // The update is skipped only when the uniqueness rule is on and some quantity
                    // in this source already uses the new end name; with the rule off, the name is
                    // applied even if it repeats.
                    var isEndNameAlreadyInUseInSelectedSource = CheckQuantityEndNameRules(newQuantityEndName, sqm);
                    var quantityEndNameUpdateIsIgnored = isEnforceQuantityEndNameUniquenessWithinEachSourceRuleEnabled && isEndNameAlreadyInUseInSelectedSource;
                    if (isEndNameAlreadyInUseInSelectedSource && !quantityEndNameUpdateIsIgnored)
                    {
                        AddSourceNameToList(sourcesWithQuantitiesIgnored, sqm);
                    }

                    if (quantityEndNameUpdateIsIgnored)
                    {
                        AddSourceNameToList(sourcesWithQuantitiesThatWereNotUpdated, sqm); // aggregate the sources where this quantity occur, but update to new end name was disabled via rule
                    }
                    else
                    {
                        if (quantitiesWithTargetStartName != null)
                        {
                            // Every matching quantity is renamed, and each one bumps the count and
                            // adds the source name again. For example, two matching quantities
                            // under source A give a count of 2 and "A" listed twice.
                            foreach (var qm in quantitiesWithTargetStartName)
                            {
                                qm.EndName = newQuantityEndName;
                                SetMappingState(sqm, MappingState.Modified);
                                sourcesWithQuantitiesThatWereUpdated.Add(sourceStartName);
                                numberOfQuantityEndNamesUpdated++;
                            }
                        }
                    }

                    var isNoQuantityEndNameUpdatesMade = false;
                    // When the update was skipped because a matching quantity already carries the
                    // new end name, the source is also added to the updated list, so it appears in
                    // both lists.
                    if (quantityEndNameUpdateIsIgnored && quantitiesWithTargetStartName != null)
                    {
                        var quantityEndNameIsAlreadyInUse = quantitiesWithTargetStartName.FindAll(target =>
                        {
                            return (target != null && target.EndName == newQuantityEndName);
                        });

                        if (quantityEndNameIsAlreadyInUse != null && quantityEndNameIsAlreadyInUse.Count > 0)
                        {
                            numberOfSourcesWithUnchangedEndNames++;
                            sourcesWithQuantitiesThatWereUpdated.Add(sourceStartName);
                            isNoQuantityEndNameUpdatesMade = true;
                        }
                    }

                    if (!isNoQuantityEndNameUpdatesMade)
                    {
                        numberOfSourcesSkipped += newQuantityEndNameFoundInStart;
                    }
                }
            }

            // The skipped count given to the summary is the number of entries in the not-updated
            // list. For example, 3 renames with 1 skipped source gives a "Partial Success"
            // warning.
            SetSummaryMessageBoxParameters(sourcesWithQuantitiesThatWereUpdated, sourcesWithQuantitiesThatWereNotUpdated, MaxNumberSourcesInWarningMessages,
                ref showSummaryMessageBox, ref messageFormatString, ref message, ref summaryCaption, ref summaryIcon,
                numberOfQuantityEndNamesUpdated, sourcesWithQuantitiesThatWereNotUpdated.Count);

            // The bindings are reset before the summary box so the grid already shows the new
            // names and states while the message is open.
            sourceQuantityMappingBindingSource.ResetBindings(false);

            ShowUpdateQuantityEndNameSummaryMessageBox(showSummaryMessageBox, message, summaryCaption, summaryIcon);
        }

        /// <summary>
        /// Marks the owning source as Modified, which the unsaved-state checks then see; it does
        /// nothing when the mapping or its Source is null.
        /// </summary>
        private static void SetMappingState(SourceQuantityMapping sqm, MappingState newMappingState)
        {
            if (sqm != null && sqm.Source != null)
            {
                sqm.Source.MappingState = newMappingState;
            }
        }

        /// <summary>
        /// Sources without a start name are left out of the summary lists.
        /// </summary>
        private static void AddSourceNameToList(List<string> sourceList, SourceQuantityMapping sqm)
        {
            if (sqm != null && sqm.Source != null && !string.IsNullOrEmpty(sqm.Source.StartName))
            {
                sourceList.Add(sqm.Source.StartName);
            }
        }

        /// <summary>
        /// Returns the quantities of sqm whose start name equals the given name, in list order,
        /// possibly empty. sqm and its Quantities must be non-null, which the caller checks first.
        /// </summary>
        private static List<QuantityMapping> GetQuantitiesByStartName(string quantityStartName, SourceQuantityMapping sqm)
        {
            List<QuantityMapping> quantityFound = sqm.Quantities.FindAll(target =>
             {
                 return (target != null && target.StartName == quantityStartName);
             });

            return quantityFound;
        }

        /// <summary>
        /// Counts the quantities of sqm that already use the given end name, using the same
        /// case-sensitive match as CheckQuantityEndNameRules.
        /// </summary>
        private static int GetNumberOfQuantitiesWithEndName(string newQuantityEndName, SourceQuantityMapping sqm)
        {
            var quantityAlreadyContainsEndName = sqm.Quantities.FindAll(target =>
            {
                return (target != null && target.EndName == newQuantityEndName);
            });

            return quantityAlreadyContainsEndName != null ? quantityAlreadyContainsEndName.Count : 0;
        }

        private static void ShowUpdateQuantityEndNameSummaryMessageBox(bool showSummaryMessageBox, string message, string caption, MessageBoxIcon icon)
        {
            if (showSummaryMessageBox)
            {
                MessageBox.Show(message, caption, MessageBoxButtons.OK, icon);
            }
        }

        /// <summary>
        /// Picks one of three messages from the skipped and updated counts. When both are 0, none
        /// of the ref values change and showSummaryMessageBox stays false, so no box appears. The
        /// success case keeps the caller's icon, which is None from both callers.
        /// </summary>
        private static void SetSummaryMessageBoxParameters(List<string> sourcesWithQuantitiesThatWereUpdated, List<string> sourcesWithQuantitiesThatWereNotUpdated, 
            int maxNumberOfSourcesToIncludeInMessage, ref bool showSummaryMessageBox, ref string formatString, ref string message, 
            ref string caption, ref MessageBoxIcon icon, int numberOfQuantityEndNamesUpdated, int numberOfSourcesSkipped)
        {

            if (numberOfSourcesSkipped > 0 && numberOfQuantityEndNamesUpdated > 0)
            {
                // In this format {2} is the newline-separated list of skipped sources and {3} is
                // how many of them are listed.
                formatString = "The end name of {0} quantity entries were updated. The change was not applied under {1} sources because it would have introduced a conflict with another quantity under that source. " +
                    "Within each source, each quantity must have a unique end name. " + Environment.NewLine + "The following are the first {3} sources that were skipped: {2} ";

                var maxSources = GetNumberOfItemsToDisplay(sourcesWithQuantitiesThatWereNotUpdated.Count, maxNumberOfSourcesToIncludeInMessage);
                var takeSelection = sourcesWithQuantitiesThatWereNotUpdated.Take(maxSources);
                message = string.Format(CultureInfo.InvariantCulture, formatString, numberOfQuantityEndNamesUpdated, numberOfSourcesSkipped, Environment.NewLine + string.Join(Environment.NewLine, takeSelection), maxSources);
                caption = "Partial Success"; 
                icon = MessageBoxIcon.Warning; 
                showSummaryMessageBox = true;

            }
            else if (numberOfSourcesSkipped > 0 && numberOfQuantityEndNamesUpdated == 0)
            {
                // The wording is chosen by whether exactly one source was skipped; in this case
                // names are joined with commas rather than new lines.
                formatString = numberOfSourcesSkipped == 1 ? "The quantity end name change could not be applied because it would have introduced a conflict with other quantities. Within each source, each quantity must have a unique end name.  This conflict occurred in {0} sources, including the following: {1} "
                    : "The quantity end name change could not be applied under any source because it would have introduced a conflict with other quantities. Within each source, each quantity must have a unique end name.  This conflict occurred in {0} sources, including the following: {1} ";

                var maxSources = GetNumberOfItemsToDisplay(sourcesWithQuantitiesThatWereNotUpdated.Count, maxNumberOfSourcesToIncludeInMessage);
                var takeSelection = sourcesWithQuantitiesThatWereNotUpdated.Take(maxSources);
                message = string.Format(CultureInfo.InvariantCulture, formatString, numberOfSourcesSkipped, string.Join(",", takeSelection));
                caption = "No Quantity End Names Were Updated"; 
                icon = MessageBoxIcon.Warning; 
                showSummaryMessageBox = true;
            }
            else if (numberOfSourcesSkipped == 0 && numberOfQuantityEndNamesUpdated > 0)
            {
                formatString = "The quantity end name was updated in {0} locations, including under the following sources: {1}";

                var maxSources = GetNumberOfItemsToDisplay(sourcesWithQuantitiesThatWereUpdated.Count, maxNumberOfSourcesToIncludeInMessage);
                var takeSelection = sourcesWithQuantitiesThatWereUpdated.Take(maxSources);
                message = string.Format(CultureInfo.InvariantCulture, formatString, numberOfQuantityEndNamesUpdated, Environment.NewLine + string.Join(Environment.NewLine, takeSelection));
                caption = "Quantity End Name Successfully Updated";
                showSummaryMessageBox = true;
            }
        }

        /// <summary>
        /// Gets either the value specified for maxNumberOfItemsToDisplay parameter, or the itemsCount parameter value (if it is smaller than maxNumberOfItemsToDisplay parameter value).
        /// </summary>
        private static int GetNumberOfItemsToDisplay(int itemsCount, int maxNumberOfItemsToDisplay)
        {
            // Returns the smaller of the two values. For example, 12 items with a maximum of 5
            // gives 5, and 3 items gives 3. A negative count throws, and a negative maximum falls
            // back to MaxNumberSourcesInWarningMessages.
            if (itemsCount < 0)
            {
                throw new ArgumentOutOfRangeException("itemsCount");
            }

            if (maxNumberOfItemsToDisplay < 0)
            {
                maxNumberOfItemsToDisplay = MaxNumberSourcesInWarningMessages;
            }

            var numberOfItemsToDisplay = Math.Min(itemsCount, maxNumberOfItemsToDisplay);
            return numberOfItemsToDisplay;
        }

        /// <summary>
        /// Returns true when any quantity under sqm has exactly this end name (case-sensitive ==).
        /// The quantity being edited counts too, so re-entering its current end name is treated as
        /// in use.
        /// </summary>
        private static bool CheckQuantityEndNameRules(string newQuantityEndName, SourceQuantityMapping sqm)
        {
            var quantityAlreadyContainsEndName = sqm.Quantities.FindAll(t2 =>
            {
                return (t2 != null && t2.EndName == newQuantityEndName);
            });

            var isEndNameAlreadyInUseInSelectedSource = (quantityAlreadyContainsEndName != null && quantityAlreadyContainsEndName.Count > 0);
            return isEndNameAlreadyInUseInSelectedSource;
        }

        /// <summary>
        /// Renames one quantity under the selected source and then shows the same kind of summary
        /// as the all-sources path.
        /// </summary>
        private void SetQuantityEndNameOnSelectedItem(QuantityMapping selectedQuantityMappingItem, string newQuantityEndName, SourceQuantityMapping selectedSourceQuantityMappingItem,
            bool isEnforceQuantityEndNameUniquenessWithinEachSourceEnabled)
        {

            var sourcesWithQuantitiesThatWereUpdated = new List<string>();
            var sourcesWithQuantitiesThatWereNotUpdated = new List<string>();

            var numberOfQuantityEndNamesUpdated = 0;
            var numberOfSourcesSkipped = 0;

            var showSummaryMessageBox = false;
            var messageFormatString = string.Empty;
            var message = string.Empty;
            var summaryCaption = "Summary";
            var summaryIcon = MessageBoxIcon.None;

            // Falls back to an empty string when there is no selected source or its start name is
            // empty.
            var selectedSourceStartName = (selectedSourceQuantityMappingItem != null && selectedSourceQuantityMappingItem.Source != null && !string.IsNullOrEmpty(selectedSourceQuantityMappingItem.Source.StartName)) ? selectedSourceQuantityMappingItem.Source.StartName : string.Empty;
            var startNamesOfSqmItemsWithStateNew = string.Empty;
            if (!CheckForUnsavedMappingItems(selectedSourceQuantityMappingItem, out startNamesOfSqmItemsWithStateNew)) // unsaved content found during single change, let user know and cancel change operatiion by returning
            {
                return;
            }

            // The uniqueness check runs only when the rule is enabled and a source is selected;
            // otherwise the rename goes ahead.
            var isEndNameAlreadyInUseInSelectedSource = isEnforceQuantityEndNameUniquenessWithinEachSourceEnabled && selectedSourceQuantityMappingItem != null && CheckQuantityEndNameRules(newQuantityEndName, selectedSourceQuantityMappingItem);
            if (isEndNameAlreadyInUseInSelectedSource)
            {
                if (!string.IsNullOrEmpty(selectedSourceStartName))
                {
                    sourcesWithQuantitiesThatWereNotUpdated.Add(selectedSourceStartName);
                    numberOfSourcesSkipped++;
                }
            }
            else
            {
                // Without a source start name nothing changes, both counts stay 0, and no summary
                // box is shown.
                if (!string.IsNullOrEmpty(selectedSourceStartName))
                {
                    selectedQuantityMappingItem.EndName = newQuantityEndName;
                    SetMappingState(selectedSourceQuantityMappingItem, MappingState.Modified);

                    sourceQuantityMappingBindingSource.ResetBindings(false); // force a grid redraw for quantity mapping state changes

                    sourcesWithQuantitiesThatWereUpdated.Add(selectedSourceStartName);
                    numberOfQuantityEndNamesUpdated++;
                }
            }

            SetSummaryMessageBoxParameters(sourcesWithQuantitiesThatWereUpdated, sourcesWithQuantitiesThatWereNotUpdated, MaxNumberSourcesInWarningMessages,
                ref showSummaryMessageBox, ref messageFormatString, ref message, ref summaryCaption, ref summaryIcon,
                numberOfQuantityEndNamesUpdated, numberOfSourcesSkipped);

            ShowUpdateQuantityEndNameSummaryMessageBox(showSummaryMessageBox, message, summaryCaption, summaryIcon);
        }

        /// <summary>
        /// Wraps the single mapping in a one-item list for the list overload.
        /// </summary>
        private bool CheckForUnsavedMappingItems(SourceQuantityMapping selectedSourceQuantityMappingItem, out string startNamesOfSqmItemsWithStateNew)
        {
            return CheckForUnsavedMappingItems(new List<SourceQuantityMapping> { selectedSourceQuantityMappingItem }, out startNamesOfSqmItemsWithStateNew);
        }

        /// <summary>
        /// Returns true when no mapping is in the New state; otherwise it shows the unsaved-content
        /// dialog and returns false. Callers ignore the names returned through the out parameter.
        /// </summary>
        private bool CheckForUnsavedMappingItems(IEnumerable<SourceQuantityMapping> selectedSourceQuantityMappingItem, out string startNamesOfSqmItemsWithStateNew)
        {
            var noUnsavedChangesDetected = !IsAnyMappingItemsStateNew(selectedSourceQuantityMappingItem, out startNamesOfSqmItemsWithStateNew);
            if (!noUnsavedChangesDetected)
            {
                ShowUnsavedMappingContentFoundDialog();
            }

            return noUnsavedChangesDetected;
        }

        private static void ShowUnsavedMappingContentFoundDialog()
        {
            const string message = "This job contains at least one mapping row that was added or modified since the last save. You must save the job using either the Apply or OK button before making changes to quantity end names.";
            const string title = "Unsaved Mapping Content Found";
            MessageBox.Show(message, title, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Wraps the single mapping in a one-item list for the list overload, which provides the
        /// result and the out names.
        /// </summary>
        private bool IsAnyMappingItemsStateNew(SourceQuantityMapping sourceQuantityMappingItem, out string startNamesOfSqmItemsWithStateNew)
        {
            return IsAnyMappingItemsStateNew(new List<SourceQuantityMapping> { sourceQuantityMappingItem }, out startNamesOfSqmItemsWithStateNew);
        }
    }
}
