using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Equin.ApplicationFramework;
using ValreNex.Tactical.AdminTool;
using JaldeMex.ETL.Configuration.Common;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Interfaces;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Resource Mapping Editor.
    /// Note: This will edit the XML file directly; no Undo/Redo support.
    /// Note: UI will auto-save current editing instead of requesting user to save it.
    /// </summary>
    public partial class ResourceMapperEditor : UserControlBase, IResourceMapperEditor
    {
        /// <summary>
        /// Checks if any one of the SourceQuantityMappingItem has State as New.
        /// </summary>
        /// <param name="sourceQuantityMappingItem">The list of SourceQuantityMappings item.</param>
        /// <param name="startNamesOfSqmItemsWithStateNew">output list of names of start names of Sqm items with state as new.</param>
        /// <returns></returns>
        private bool IsAnyMappingItemsStateNew(IEnumerable<SourceQuantityMapping> sourceQuantityMappingItem, out string startNamesOfSqmItemsWithStateNew)
        {
            bool areAnySqmItemsWithStateNew = false;

            HashSet<string> sqmItemsWithStateNew = new HashSet<string>();

            foreach (SourceQuantityMapping sqmItem in sourceQuantityMappingItem)
            {
                if (sqmItem == null)
                {
                    continue;
                }

                // Null entries are skipped above, so only real items decide the result.
                if (sqmItem.SourceMappingState.Equals(MappingState.New))
                {
                    areAnySqmItemsWithStateNew = true;

                    // Sources without a start name still set the flag above but add no name to the
                    // list, so the result can be true with an empty name string.
                    if (sqmItem.Source != null && !string.IsNullOrEmpty(sqmItem.Source.StartName) && !sqmItemsWithStateNew.Contains(sqmItem.Source.StartName))
                    {
                        sqmItemsWithStateNew.Add(sqmItem.Source.StartName);
                    }
                }
            }

            // Names are joined one per line for display, e.g. two new sources "A" and "B" give "A"
            // + NewLine + "B"; no new items give an empty string.
            startNamesOfSqmItemsWithStateNew = string.Join(Environment.NewLine, sqmItemsWithStateNew);

            return areAnySqmItemsWithStateNew;
        }

        /// <summary>
        /// Gets the source quantity relationships.
        /// Edge cases:
        /// Relationship between quantity start name and its association with source start name.
        /// If selected sqm row is invalid then relationship between quantity end name and corresponding quantity start name for selected source row will be empty.
        /// </summary>
        /// <param name="quantityStartNameByQuantityEndNameForSelectedSourceRow">Quantity end name to quantity start name mapping for selected Source start name.</param>
        /// <param name="sourceStartNamesByQuantityStartName">Quantitiy start name to source start name mapping</param>
        /// <param name="areAnySqmItemsInNewState">if set to <c>true</c> [are any SQM items in new state].</param>
        /// <param name="areAllSqmItemsInUnchangedState">if set to <c>true</c> [are all SQM items in unchanged state].</param>
        /// <param name="isSelectedRowValid">if selected sqm row is valid or not.</param>
        private void GetSourceQuantityRelationships(Dictionary<string, string> quantityStartNameByQuantityEndNameForSelectedSourceRow, Dictionary<string, HashSet<string>> sourceStartNamesByQuantityStartName,
            ref bool areAnySqmItemsInNewState, ref bool areAllSqmItemsInUnchangedState, bool isSelectedRowValid)
        {
            // Both flags are reset before the scan, so values passed in are ignored; with no
            // mappings the result is "none new" and "all unchanged".
            areAnySqmItemsInNewState = false;
            areAllSqmItemsInUnchangedState = true;

            var sourceQuantityMappings = _staticMapper.SourceQuantityMappings;

            SourceQuantityMapping selectedMapping = null;
            if (isSelectedRowValid && this.sourceQuantityMappingDataGridView != null && this.sourceQuantityMappingDataGridView.SelectedRows != null && this.sourceQuantityMappingDataGridView.SelectedRows.Count > 0)
            {
                DataGridViewRow selectedRow = this.sourceQuantityMappingDataGridView.SelectedRows[0];
                ObjectView<SourceQuantityMapping> selectedView = selectedRow == null ? null : selectedRow.DataBoundItem as ObjectView<SourceQuantityMapping>;
                selectedMapping = selectedView == null ? null : selectedView.Object;
            }

            foreach (var mapping in sourceQuantityMappings)
            {
                // Mappings without a source are skipped entirely and affect neither flag.
                if (mapping == null || mapping.Source == null)
                {
                    continue;
                }

                if (mapping.SourceMappingState.Equals(MappingState.New))
                {
                    areAnySqmItemsInNewState = true;
                }

                // Any state other than Unchanged, New included, clears the all-unchanged flag.
                if (!mapping.SourceMappingState.Equals(MappingState.Unchanged))
                {
                    areAllSqmItemsInUnchangedState = false;
                }

                string sourceStartName = mapping.Source.StartName;

                foreach (var quantity in mapping.Quantities)
                {
                    // Quantities without a start name cannot be keyed and are skipped.
                    if (quantity == null || quantity.StartName == null)
                    {
                        continue;
                    }

                    string quantityStartName = quantity.StartName;
                    string quantityEndName = quantity.EndName;

                    if (!sourceStartNamesByQuantityStartName.ContainsKey(quantityStartName))
                    {
                        // Each quantity start name gets one set of the source start names that use
                        // it, with no duplicates; a source that lists the same quantity twice is
                        // counted once.
                        sourceStartNamesByQuantityStartName.Add(quantityStartName, new HashSet<string> { sourceStartName });
                    }
                    else
                    {
                        // A key can map to a null set; the fresh set made here is never stored
                        // back, so names added below are lost for that key.
                        HashSet<string> associatedSourcesStartNames = sourceStartNamesByQuantityStartName[quantityStartName];
                        if (associatedSourcesStartNames == null)
                        {
                            associatedSourcesStartNames = new HashSet<string>();
                        }
                        if (!associatedSourcesStartNames.Contains(sourceStartName))
                        {
                            associatedSourcesStartNames.Add(sourceStartName);
                        }
                    }

                    // Only the quantities of the selected row's mapping are collected.
                    if (isSelectedRowValid && ReferenceEquals(mapping, selectedMapping))
                    {
                        // Only the first end name seen is kept; a later quantity with the same end
                        // name keeps the earlier start name. A null end name would throw here.
                        if (!quantityStartNameByQuantityEndNameForSelectedSourceRow.ContainsKey(quantityEndName))
                        {
                            quantityStartNameByQuantityEndNameForSelectedSourceRow.Add(quantityEndName, quantityStartName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the editSourceEndNameToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void editSourceEndNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HashSet<string> sourceEndNames = new HashSet<string>();
            // End names of all mappings are collected, including the selected one, so the dialog
            // can reject duplicates; empty names are left out.
            foreach (SourceQuantityMapping mapping in this._staticMapper.SourceQuantityMappings)
            {
                // Mappings without a source have no end name and are skipped.
                if (mapping == null || mapping.Source == null)
                {
                    continue;
                }
                string endName = mapping.Source.EndName;
                if (!string.IsNullOrEmpty(endName) && !sourceEndNames.Contains(endName))
                {
                    sourceEndNames.Add(endName);
                }
            }

            // The end-name set is built before the selection check, so it is built even when there
            // is nothing to edit.
            if (this.sourceQuantityMappingDataGridView == null || this.sourceQuantityMappingDataGridView.SelectedRows == null || this.sourceQuantityMappingDataGridView.SelectedRows.Count == 0)
            {
                return;
            }

            DataGridViewRow row = this.sourceQuantityMappingDataGridView.SelectedRows[0];

            if (row == null || row.DataBoundItem == null)
            {
                return;
            }

            // Rows are bound through a BindingListView, so the bound item is an ObjectView wrapper
            // and the mapping is its Object.
            SourceQuantityMapping mappingItem = ((ObjectView<SourceQuantityMapping>)row.DataBoundItem).Object;
            string existingEndName = string.Empty;
            if (mappingItem != null)
            {
                existingEndName = mappingItem.Source.EndName;
            }

            // The single quote is passed to the dialog as a forbidden character for new end names.
            List<string> restrictedForbiddenCharacters = new List<string>() { "'" };

            EditSourceEndNameDialog editEndNameDialog = new EditSourceEndNameDialog(sourceEndNames, existingEndName, restrictedForbiddenCharacters);
            var dialogResult = editEndNameDialog.ShowDialog();

            // Only Cancel stops the edit; any other dialog result applies the candidate name to
            // the selected row.
            if (dialogResult == DialogResult.Cancel)
            {
                return;
            }

            ApplySourceEndNameEdits(row, editEndNameDialog.NewSourceEndNameCandidate);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Whether to dispose of managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the fileLoadTask as ConnectionInfoProvider
        /// </summary>
        /// <param name="provider">The file load task provider</param>
        public void SetLoadTaskAsConnectionInfoProvider(JaldeMex.ETL.Core.Data.Interfaces.ICategorizedConnectionInformationProvider provider)
        {

        }
    }
}
