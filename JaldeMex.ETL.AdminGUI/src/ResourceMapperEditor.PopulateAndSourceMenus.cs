using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Equin.ApplicationFramework;
using JaldeMex.ETL.AdminGUI.Properties;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.JobManagement;
using JaldeMex.ETL.Core.Interfaces;
using ValreNex.Tactical.AdminTool;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.FileUtilities;

namespace JaldeMex.ETL.AdminGUI
{
	/// <summary>
	/// A user control that is used to edit the contents of an <see cref="IResourceMapper"/>.
	/// </summary>
	public partial class ResourceMapperEditor : UserControlBase, IResourceMapperEditor
	{
		private void RunTaskRecommendPairsRoutine(IPairRecommender pairRecommender)
		{
            // Only runs when a recommender exists and reports the feature as available; otherwise
            // the mapper is left exactly as it was.
            if (pairRecommender != null && pairRecommender.IsRecommendPairsFeatureAvailable)
			{
				List<SQData> recommendedPairs = pairRecommender.GetRecommendedPairs();
				IGetRecommendedPairsResult getRecommendedPairsResult = pairRecommender.GetRecommendedPairsResult();

				ExtractTask eTask = _extractTask as ExtractTask;
				LoadTask lTask = _loadTask as LoadTask;
				// Mapper IDs are assigned only when both an extract task and a load task are
				// present.
				if ((_extractTask != null) && (_loadTask != null))
				{
					Job.SetMapperIDs(eTask, lTask);
				}

				if (recommendedPairs != null)
				{
					string eTaskName = ResourceMappingHelper.GetTaskName(_extractTask as Task);
					string lTaskName = ResourceMappingHelper.GetTaskName(_loadTask as Task);

					// The extract and load task names are passed through so that one source name
					// mapper is chosen for this task pair.
					ISourceNameMapper sourceNameMapper = ResourceMappingHelper.PickOneSourceNameMapper(_extractTask, _loadTask, eTaskName, lTaskName);
					IQuantityNameMapper quantityNameMapper = null;
					IQuantityNameMapperProvider quantityNameMapperProvider = _loadTask as IQuantityNameMapperProvider;
					IQuantityNameMapperExtended quantityNameMapperExtended = null;
					IQuantityNameMapperProviderExtended extendedQuantityNameMapperProvider = _loadTask as IQuantityNameMapperProviderExtended;

					// Only one kind of quantity mapper is used. When the load task provides the
					// plain mapper, the extended provider is ignored even if the task implements
					// both.
					if (quantityNameMapperProvider != null)
					{
						quantityNameMapper = quantityNameMapperProvider.GetQuantityNameMapper(eTaskName);

						// Check to see if this implements the interface IQuantityNameMapperWithInitialization.
						// If so, we will call the only method in the interface, which will allow the implementer to
						// perform some initialization operation, such as read association files from disk.
                        IQuantityNameMapperWithInitialization quantityNameMapperInit = quantityNameMapper as IQuantityNameMapperWithInitialization;

						// Initialization runs on every recommend-pairs run, just before mapping
						// starts, so the mapper works from freshly prepared state.
						if (quantityNameMapperInit != null)
						{
							quantityNameMapperInit.InitQuantityNameMapper();
						}
					}
					else if (extendedQuantityNameMapperProvider != null)
					{
						quantityNameMapperExtended = extendedQuantityNameMapperProvider.GetQuantityNameMapper(eTaskName);
					}

					// If the mapper default timezone is specified, use that. Otherwise, use the current I/ON system default.
					string timezone = string.IsNullOrEmpty(_staticMapper.DefaultTimezone) ? IONTimeZoneBase.CurrentIONTimeZone.StandardName : _staticMapper.DefaultTimezone;

					// The dictionary is keyed by the source's fully qualified name, so all
					// recommended quantities for the same source collect under one
					// SourceQuantityMapping. The first pair seen for a source sets its name,
					// timezone and grouping prefix.
					Dictionary<string, SourceQuantityMapping> sourceQuantityMappingDict = new Dictionary<string, SourceQuantityMapping>();
					IQuantityNameMapperConfiguration qntyNameMapperConfiguration = _loadTask as IQuantityNameMapperConfiguration;
					// When the load task does not implement the configuration interface, no
					// quantities are excluded.
					bool exlcudeQuantitiesThatAreNotSuccesfullyMapped = qntyNameMapperConfiguration != null && qntyNameMapperConfiguration.ExcludeUnsuccesfullyMappedQuantities;

					foreach (SQData sqData in recommendedPairs)
					{
						// Pairs with a null source, a null quantity or a null resource name are
						// skipped silently.
						if (sqData != null && sqData.Source != null && sqData.Source.ResourceName != null && sqData.Quantity != null && sqData.Quantity.ResourceName != null)
						{
							QuantityMapping qm = new QuantityMapping();

							qm.StartName = sqData.Quantity.ResourceName;
							qm.StartID = sqData.Quantity.ResourceID;

							string endName;
							double scalingFactor = 1.0;
							// The scaling factor starts at 1.0. GetQuantityEndName replaces it
							// only with a non-zero value.
							bool isQuantityMapped = GetQuantityEndName(sqData.Quantity, quantityNameMapper, quantityNameMapperExtended, sqData.Source, out endName, out scalingFactor);

							qm.EndName = endName;
							qm.ResourceType = sqData.Quantity.ResourceType;
							qm.ScalingFactor = scalingFactor;
						    qm.StartNameSpace = sqData.Quantity.ResourceNamespace;

							// An unmapped quantity is kept unless the load task asks for
							// exclusion. A source whose quantities are all excluded gets no
							// mapping at all.
							if (isQuantityMapped || !exlcudeQuantitiesThatAreNotSuccesfullyMapped)
							{
								string recommendedPairKey = sqData.Source.GetFullyQualifiedName();

								// A quantity recommended twice for the same source is added twice.
								// Nothing here removes duplicates.
								if (sourceQuantityMappingDict.ContainsKey(recommendedPairKey))
								{
									SourceQuantityMapping sourceQuantityMapping = sourceQuantityMappingDict[recommendedPairKey];
									sourceQuantityMapping.Quantities.Add(qm);
								}
								else
								{
									SourceMapping sm = new SourceMapping();
									sm.StartName = sqData.Source.ResourceName;
									sm.StartID = sqData.Source.ResourceID;
									sm.EndName = GetSourceEndName(sqData.Source, sourceNameMapper);
									sm.StartNameSpace = sqData.Source.ResourceNamespace;
									sm.Timezone = timezone;
									sm.ResourceType = sqData.Source.ResourceType;
									string groupingPrefix;

									// If the source metadata has no non-empty grouping prefix,
									// GroupingPrefixForEndName is left at its default.
									if (GetSourceGroupingPrefix(sqData.Source, out groupingPrefix))
									{
										sm.GroupingPrefixForEndName = groupingPrefix;
									}

									List<QuantityMapping> listOfQuantityMappings = new List<QuantityMapping>();
									listOfQuantityMappings.Add(qm);
									SourceQuantityMapping sqMapping = new SourceQuantityMapping(sm, listOfQuantityMappings);
									sourceQuantityMappingDict.Add(recommendedPairKey, sqMapping);
								}
							}
						}
					}

					List<SourceQuantityMapping> sourceQuantityMappings = new List<SourceQuantityMapping>();


					foreach (SourceQuantityMapping sourceQuantityMapping in sourceQuantityMappingDict.Values)
					{
						sourceQuantityMappings.Add(sourceQuantityMapping);
					}

					// An empty result changes nothing, even in replace mode, so existing mappings
					// survive a run that produced no pairs.
					if (sourceQuantityMappings.Count > 0)
					{
						// In discover-new-only mode, each source is passed to
						// AddSourceQuantityMappings one at a time, in a single-item list.
						if (chkDiscoverNewOnly.Checked)
						{
							// Instead of replacing any existing source quantity mappings with the new list generated by running tasks, add them to the existing collection but only
							// if there isn't already a mapping for this source.

							foreach (SourceQuantityMapping sourceQuantities in sourceQuantityMappings)
							{
								List<SourceMapping> sources = new List<SourceMapping>();
								sources.Add(sourceQuantities.Source);

								// When we add to an existing source mapping, need to add quantities that
								// don't already exist.
								_staticMapper.AddSourceQuantityMappings(sources, sourceQuantities.Quantities);
							}
						}
						else
						{
							// Replace any existing source quantity mappings with the new list.
							_staticMapper.SourceQuantityMappings = sourceQuantityMappings;
							// The state flag is set only in replace mode. The add path here does
							// not set it.
							SetSourceQuantityMappingsState(MappingState.Modified);
						}
					}
				}
			}
		}

		/// <summary>
		/// Chooses between the extract task's and the load task's source name mapper. The extract task's mapper is returned
		/// if it is exclusive and the load task's mapper is not, or if there is no load task mapper. Otherwise the load task's
		/// mapper is returned, which may be null.
		/// </summary>
		/// <param name="extractTaskSourceNameMapper"></param>
		/// <param name="loadTaskSourceNameMapper"></param>
		private static ISourceNameMapper ChooseOneSourceNameMapper(ISourceNameMapper extractTaskSourceNameMapper, ISourceNameMapper loadTaskSourceNameMapper)
		{
			// Choosing between the two mappers works like this. If only one is non-null, that one
			// wins. If both are exclusive or both are not, the load task's mapper wins. If only
			// the extract task's mapper is exclusive, it wins. Example: extract exclusive and load
			// not exclusive gives the extract mapper; extract not exclusive and load not null
			// gives the load mapper.
			ISourceNameMapper retSourceMapper = loadTaskSourceNameMapper;

			if (extractTaskSourceNameMapper != null)
			{
				if (extractTaskSourceNameMapper.IsExclusive)
				{
					if ((loadTaskSourceNameMapper == null) || (loadTaskSourceNameMapper.IsExclusive == false))
					{
						retSourceMapper = extractTaskSourceNameMapper;
					}
				}
				else if (loadTaskSourceNameMapper == null)
				{
					retSourceMapper = extractTaskSourceNameMapper;
				}
			}

			return retSourceMapper;
		}

		/// <summary>
		/// Returns false, with the prefix set to an empty string, when the metadata is missing, the
		/// key is absent, the value is null or its text is empty.
		/// </summary>
		private static bool GetSourceGroupingPrefix(DataResource source, out string groupingPrefix)
		{
			// Retrieve the group name from the metadata dictionary of the source.

			bool groupingPrefixWasFound = false;
			groupingPrefix = string.Empty;

			// If the resource metadata dictionary contains a key for "GroupingPrefixForSourceName" and the value is not null.
			if ((source.ResourceMetaDataDictionary != null) && source.ResourceMetaDataDictionary.ContainsKey("GroupingPrefixForSourceName") && (source.ResourceMetaDataDictionary["GroupingPrefixForSourceName"] != null))
			{
				// The value may be any object. Its ToString result is what is tested and stored.
				if (!string.IsNullOrEmpty(source.ResourceMetaDataDictionary["GroupingPrefixForSourceName"].ToString()))
				{
					groupingPrefix = source.ResourceMetaDataDictionary["GroupingPrefixForSourceName"].ToString();
					groupingPrefixWasFound = true;
				}
			}

			return groupingPrefixWasFound;
		}

		/// <summary>
		/// Generate the end name for a source
		/// </summary>
		/// <param name="source"></param>
		/// <param name="sourceNameMapper"></param>
		/// <returns></returns>
		private string GetSourceEndName(DataResource source, ISourceNameMapper sourceNameMapper)
		{
			// The start name is the fallback when neither the extract task nor the mapper changes
			// it.
			string sourceEndName = source.ResourceName;
			
			// If field does not have an association, test EndName to see if it is associated.
			ISourceAndQuantityMapperExtractTask extractTask = _extractTask as ISourceAndQuantityMapperExtractTask;

			if (extractTask != null)
			{
				// The extract task's rename is applied first. A source name mapper then receives
				// that result as its input, so the mapper has the last word.
				extractTask.GetEndSourceName(source, out sourceEndName);
			}

			if (sourceNameMapper != null)
			{
				// If user has not chosen a particular mapper at all (including "none"), ResourceNameMapper is null.
				sourceNameMapper.MapSourceName(sourceEndName, source, out sourceEndName);
			}

			return sourceEndName;
		}

		/// <summary>
		/// Generate the end name for a quantity
		/// </summary>
		/// <param name="quantity"></param>
		/// <param name="quantityNameMapper"></param>
		/// <param name="quantityNameMapperExtended"></param>
		/// <param name="source"></param>
		/// <param name="quantityEndName"> </param>
		/// <param name="scalingFactor"> </param>
		/// <returns> true if the quantity was mapped, otherwise false</returns>
		private bool GetQuantityEndName(DataResource quantity, IQuantityNameMapper quantityNameMapper, IQuantityNameMapperExtended quantityNameMapperExtended, DataResource source, out string quantityEndName, out double scalingFactor)
		{
			// These defaults hold when neither the extract task nor any mapper supplies a value:
			// end name equals start name, factor is 1 and the quantity counts as mapped.
			quantityEndName = quantity.ResourceName;
			scalingFactor = 1;
			double? overrideScalingFactor = null;

			ISourceAndQuantityMapperExtractTask extractTask = _extractTask as ISourceAndQuantityMapperExtractTask;

			if (extractTask != null)
			{
				// A scaling factor returned by the extract task takes priority over any factor
				// from a name mapper.
				extractTask.GetEndQuantityName(quantity, out quantityEndName, out overrideScalingFactor);
			}

			// With no name mapper at all, the quantity is always reported as mapped.
			bool retMapSuccess = true;
			
			if (quantityNameMapper != null)
			{
				double outputScalingFactor;
				// The mapper's end name overwrites any name the extract task set, because it is
				// written to the same out variable.
				retMapSuccess = quantityNameMapper.MapQuantityName(quantity, out quantityEndName, out outputScalingFactor);

				if (!overrideScalingFactor.HasValue)
				{
					overrideScalingFactor = outputScalingFactor;
				}
			}
			else if (quantityNameMapperExtended != null)
			{
				double outputScalingFactor;
				retMapSuccess = quantityNameMapperExtended.MapQuantityName(quantity, source, out quantityEndName, out outputScalingFactor);

				if (!overrideScalingFactor.HasValue)
				{
					overrideScalingFactor = outputScalingFactor;
				}
			}

			// Zero means "no factor". For example, extract task gives null and mapper gives 0.0:
			// the factor stays 1. Extract task gives 2.5 and mapper gives 0.001: the factor is
			// 2.5.
			if (overrideScalingFactor.HasValue && (overrideScalingFactor != 0.0)) // don't consider 0.0 a valid scaling factor
			{
				scalingFactor = overrideScalingFactor.Value;
			}

			return retMapSuccess;
		}

        private void btnPopulate_Click(object sender, EventArgs e)
        {
			// The selected timezone is read here on the UI thread, before the worker starts, and
			// the worker reads it from the field.
			_selectedTimezone = cbDefualtTimezone.SelectedValue.ToString();
            bwPopulate.RunWorkerAsync();
			// The control stays disabled until RunWorkerCompleted turns it back on.
			Enabled = false;
        }

		private void bwPopulate_DoWork(object sender, DoWorkEventArgs e)
		{
		    bool preserveEntriesWithEndNames = preserveEntriesWithEndNamesCheckBox != null &&
		                                        preserveEntriesWithEndNamesCheckBox.Checked;
		    // The flag is reset on every run. A "No" answer sets it so the completion handler
		    // leaves the results label unchanged.
		    _suppressPopulateResults = false;
		    bool okToProceed = true;
		    if (preserveEntriesWithEndNames)
		    {
		        DialogResult proceedWithPopulateDlgResult = MessageBox.Show(CPreserveEntriesWithNonEmptyEndNamesPromptMessage, CPreserveEntriesWithNonEmptyEndNamesPromptCaption, MessageBoxButtons.YesNo);
		        if (proceedWithPopulateDlgResult == DialogResult.No)
		        {
		            okToProceed = false;
		            _suppressPopulateResults = true;
		        }
		    }
		    if (okToProceed)
		    {
		        BackgroundWorker bw = sender as BackgroundWorker;
		        if (bw == null)
		        {
		            // DoWork is only meaningful when it is raised by a BackgroundWorker, because
		            // progress is reported through the sender.
		            throw new ArgumentNullException("sender", "sender must be a BackgroundWorker object");
		        }

		        try
		        {
                    //Set the mapper's default timezone to what the user has selected in the TimeZone ComboBox
                    _staticMapper.DefaultTimezone = _selectedTimezone;
                    bw.ReportProgress(0, "Attempting to load start source names from Extract Task...");
		            IEndNameGenerationOptionProvider endNameProvider = LoadTask as IEndNameGenerationOptionProvider;

		            //Source Start/End names are only generated in the normal resource mapping mode
		            bool isResourceMappingModeNormal = _mapper.ResourceMappingMode == ResourceMappingMode.Manual;

		            if (_extractTask != null)
		            {
		                if (isResourceMappingModeNormal)
		                {
		                    // Update the start source name list.
		                    List<DataResource> sources = _extractTask.GetSources();

		                    // Start sources are set before end sources, and both use the same list
		                    // that was fetched from the extract task.
		                    _staticMapper.SetStartSources(sources, preserveEntriesWithEndNames);

                            //With no load task, or when the load task allows it, the end source names are set from the start sources.
                            if ((_loadTask == null) || ((endNameProvider != null) && endNameProvider.IsSetSourceEndNameOnPopulateAllowed))
                            {
                                _staticMapper.SetEndSources(sources, preserveEntriesWithEndNames);
                            }

                        }

		                bw.ReportProgress(25, "Attempting to load start quantity names from Extract Task...");
		                List<DataResource> quantities = _extractTask.GetQuantities();
		                // Update the start quantity name list.
		                _staticMapper.SetStartQuantities(quantities, preserveEntriesWithEndNames);

		                // With no load task, or when the load task allows it, the end quantity names are set from the start quantities.
		                if ((_loadTask == null) || ((endNameProvider != null) && endNameProvider.IsSetQuantityEndNameOnPopulateAllowed))
		                {
		                    _staticMapper.SetEndQuantities(quantities, preserveEntriesWithEndNames);
		                }
		            }

		            bw.ReportProgress(50, "Attempting to load end source names from Load Task...");


		            if (_loadTask != null)
		            {
		                if (isResourceMappingModeNormal)
		                {
		                    List<DataResource> sources = _loadTask.GetSources();

		                    // Update the Source Selections listbox.
		                    List<string> endSourceNames = GetSourceNames(sources);
		                    // End source choices are replaced with the load task's names, sorted,
		                    // rather than merged with the previous list.
		                    _staticMapper.EndSourceSelections = endSourceNames;
		                }

                        bw.ReportProgress(75, "Attempting to load end quantity names from Load Task...");
		                List<DataResource> quantities = _loadTask.GetQuantities();

		                // Update the Quantity Names listbox.
		                List<string> endQuantityNames = GetQuantityNames(quantities);
		                _staticMapper.EndQuantitySelections = endQuantityNames;
		            }
		            else
		            {
		                // No load task so nothing to map sources to. Clear the end source list.
		                _staticMapper.EndSourceSelections = new List<string>();
		                // No load task so nothing to map quantity names to. Clear the end quantity list.
		                _staticMapper.EndQuantitySelections = new List<string>();
		            }
		        }
                catch (InvalidFileApplicationException invalidFileEx)
		        {
                    if (!string.IsNullOrEmpty(invalidFileEx.Message))
                    {
                        // An empty message is not pushed to the status bar.
                        OnStatusBarUpdate(sender, new StatusArgs(invalidFileEx.Message));
                    }

                    // Rethrowing sends this exception to RunWorkerCompleted through e.Error. Any
                    // other exception is shown and then swallowed.
                    throw;
                }
		        catch (Exception ex)
		        {
		            MessageBox.Show(ex.Message, "Lookup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		        }
		        finally
		        {
		            // 100 percent is always reported, including after an exception, so the
		            // progress bar is reset.
		            bw.ReportProgress(100, string.Empty);
		        }
		    }
		}

		private static List<string> GetQuantityNames(IEnumerable<DataResource> quantities)
		{
			// Names are sorted with the default string comparer so the drop-down lists come out in
			// order.
			List<string> quantityNames = quantities.Select(q => q.ResourceName).ToList();
			quantityNames.Sort();
			return quantityNames;
		}

		private static List<string> GetSourceNames(IEnumerable<DataResource> sources)
		{
			List<string> sourceNames = sources.Select(s => s.ResourceName).ToList();
			sourceNames.Sort();
			return sourceNames;
		}

		private void bwPopulate_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// UserState is assumed to be non-null. Every ReportProgress call in this control
			// passes a string.
			OnStatusBarUpdate(this, new StatusArgs(e.UserState.ToString()));
			OnProgressBarUpdate(this, new ProgressArgs(e.ProgressPercentage));
		}

		private void bwPopulate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// This runs after every run, including cancelled or failed ones, so the form is always
			// re-enabled and refreshed from the mapper.
			Enabled = true;
			UpdateFormFromMapper();

			// The four counts come from the mapper after the refresh and reflect its whole
			// contents, not only what this run added.
			string results = string.Format("Source Start Names Loaded = {0}, Source End Names Loaded = {1}, Quantity Start Names Loaded = {2}, Quantity End Names Loaded = {3}", _staticMapper.SourceMappings.Count, _staticMapper.EndSourceSelections.Count, _staticMapper.QuantityMappings.Count, _staticMapper.EndQuantitySelections.Count);
		    if (!_suppressPopulateResults)
		    {
		        lblPopulateResults.Text = results;
		    }
		    else
		    {
		        _suppressPopulateResults = false;
		    }
		}

		private void dgvSourceMappings_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Only combo box cells are handled. Other cell types pass validation unchanged.
			DataGridViewComboBoxCell cell = dgvSourceMappings.CurrentCell as DataGridViewComboBoxCell;

			int colIndex = 0;
			// The end-name column is looked up by name. If it is missing, colIndex ends equal to
			// the column count, which never matches a real column.
			while (colIndex < dgvSourceMappings.Columns.Count)
			{
				if (dgvSourceMappings.Columns[colIndex].Name == dgvcSourceEndName.Name)
				{
					break;
				}

				colIndex++;
			}

			if (cell != null && e.ColumnIndex == colIndex)
			{
				// A typed value that is not in the list is added to the choices first, because a
				// combo box cell rejects values outside its items.
				if (!_staticMapper.EndSourceSelections.Contains(e.FormattedValue.ToString()))
				{
					_staticMapper.EndSourceSelections.Add(e.FormattedValue.ToString());
					endSourceSelectionsBindingSource.ResetBindings(false);
				}

				cell.Value = e.FormattedValue.ToString();
			}
		}

		private void dgvQuantityMappings_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			DataGridViewComboBoxCell cell = dgvQuantityMappings.CurrentCell as DataGridViewComboBoxCell;

			int colIndex = 0;
			while (colIndex < dgvQuantityMappings.Columns.Count)
			{
				if (dgvQuantityMappings.Columns[colIndex].Name == dgvcQuantityEndName.Name)
				{
					break;
				}

				colIndex++;
			}

			if (cell != null && e.ColumnIndex == colIndex)
			{
				// This works the same way as the source grid: a free-typed quantity end name is
				// added to the choice list, and then the cell takes it.
				if (!_staticMapper.EndQuantitySelections.Contains(e.FormattedValue.ToString()))
				{
					_staticMapper.EndQuantitySelections.Add(e.FormattedValue.ToString());
					endQuantitySelectionsBindingSource.ResetBindings(false);
				}

				cell.Value = e.FormattedValue.ToString();
			}
		}

		private void dgvMappings_Enter(object sender, EventArgs e)
		{
			// The active grid decides which context-menu items apply. Only the source-quantity
			// grid has a child grid.
			_activeDataGridView = sender as DataGridView;

			if (_activeDataGridView == sourceQuantityMappingDataGridView)
			{
				_activeChildDataGridView = quantitesDataGridView;
			}
			else
			{
				_activeChildDataGridView = null;
			}
		}

		private void cmMappings_Opening(object sender, CancelEventArgs e)
		{
			// With no selected row, the menu does not open.
			if (_activeDataGridView.SelectedRows.Count <= 0)
			{
				e.Cancel = true;
				return;
			}

			// Set the state of the "Edit Quantity End Name" menu item, according to whether
			// the quantities grid is currently active and there is exactly 
			// one source mapping and one quantity mapping currently selected.
			// This will only let you access "Edit Quantity End Name" if you are confident
			// that your edit will result in specifying a new and unique association because
			// the quantity's associated source will be the selected source, which is currently only
			// one.
			editQuantityEndNameToolStripMenuItem.Visible = false;
			if (_activeDataGridView == sourceQuantityMappingDataGridView)
			{
				importToolStripMenuItem.Visible = true;
				endNamePrefixToolStripMenuItem.Visible = true;
				editSourceEndNameToolStripMenuItem.Visible = _activeDataGridView.SelectedRows.Count == 1;
				setTimezoneToolStripMenuItem.Visible = true;
				setSourceStartNameToolStripMenuItem.Visible = _activeDataGridView.SelectedRows.Count == 1;
			}
			else
			{
				importToolStripMenuItem.Visible = false;
				endNamePrefixToolStripMenuItem.Visible = false;
				editSourceEndNameToolStripMenuItem.Visible = false;
				setTimezoneToolStripMenuItem.Visible = false;
				setSourceStartNameToolStripMenuItem.Visible = false;
			}
            
            // initially enable delete menu item, after checking conditions below 
            // just disable for downstream quantities since they cant be deleted
            deleteToolStripMenuItem.Visible = true;

			
			viewAssociatedQuantitiesToolStripMenuItem.Visible = false;
			ILookupAssociatedResourceFeature lookupTask;
			bool showViewAssociatedQuantities = CheckForAssociatedResourceLookupTask(out lookupTask);
			// Associated quantities are offered only for the source mappings grid and only when
			// the extract task enables the lookup feature.
			showViewAssociatedQuantities = showViewAssociatedQuantities && (_activeDataGridView == dgvSourceMappings);
			viewAssociatedQuantitiesToolStripMenuItem.Visible = showViewAssociatedQuantities;

			// If a downstream quantity is selected, hide the delete menu item
			bool mayBeDownstreamNode = false;
			if ((_activeDataGridView == sourceQuantityMappingDataGridView) || (_activeDataGridView == quantitesDataGridView))
			{
				// In the quantities grid, these are selected quantity rows.
				int selectedActiveGridRowCount = _activeDataGridView.SelectedRows.Count;

				if (selectedActiveGridRowCount == 1)
				{
					if (_activeDataGridView == sourceQuantityMappingDataGridView)
					{
						ObjectView<SourceQuantityMapping> objectView = _activeDataGridView.CurrentRow.DataBoundItem as ObjectView<SourceQuantityMapping>;
						SourceQuantityMapping sourceQuantityMapping = objectView.Object;

						mayBeDownstreamNode = sourceQuantityMapping.Source.IsDownstream;
					}
					else
					{
						ObjectView<QuantityMapping> objectView = _activeDataGridView.CurrentRow.DataBoundItem as ObjectView<QuantityMapping>;
						QuantityMapping quantityMapping = objectView.Object;

						if (quantityMapping.IsDownstream)
						{
                            deleteToolStripMenuItem.Visible = false;
						}

						// Any single selected quantity row counts as possibly downstream, whatever
						// its flag is.
						mayBeDownstreamNode = true;
					}
				}

				// Enable menu item only if appropriate
				int selectedSourceRowCount = sourceQuantityMappingDataGridView.SelectedRows != null ? sourceQuantityMappingDataGridView.SelectedRows.Count : 0;
				// The end-name edit needs exactly one selected source. The wording changes when
				// more than one quantity is selected.
				if ((selectedActiveGridRowCount > 0) && (_activeDataGridView == quantitesDataGridView) && (selectedSourceRowCount == 1))
				{
					editQuantityEndNameToolStripMenuItem.Visible = true;
					editQuantityEndNameToolStripMenuItem.Text = (selectedActiveGridRowCount > 1) ? "Edit Quantity End Name and Map to Different Source" : "Edit Quantity End Name";
				}
			}

			// hide EditDownstreamDevice menu item if node is upstream
			editDownstreamDeviceToolStripMenuItem.Visible = mayBeDownstreamNode;
		}

		private bool CheckForAssociatedResourceLookupTask(out ILookupAssociatedResourceFeature lookupTask)
		{
			bool returnVal = IsViewAssociatedResourceFeatureAvailable(out lookupTask);

			return returnVal;
		}

		private bool IsViewAssociatedResourceFeatureAvailable(out ILookupAssociatedResourceFeature lookupTask)
		{
			bool returnVal = false;
			lookupTask = null;

			if (ExtractTask != null)
			{
				lookupTask = ExtractTask as ILookupAssociatedResourceFeature;
				returnVal = (lookupTask != null) && lookupTask.IsLookupAssociatedResourceFeatureEnabled;
			}

			return returnVal;
		}

		private void enableToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetImport(true);
		}

		private void disableToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetImport(false);
		}

		private void SetImport(bool import)
		{
			// Import is changed only in the source-quantity grid. In other grids this does
			// nothing.
			if (_activeDataGridView == sourceQuantityMappingDataGridView)
			{
				foreach (DataGridViewRow row in sourceQuantityMappingDataGridView.SelectedRows)
				{
					ObjectView<SourceQuantityMapping> objectView = row.DataBoundItem as ObjectView<SourceQuantityMapping>;
					SourceQuantityMapping sourceQuantityMapping = objectView.Object;

					if (sourceQuantityMapping != null)
					{
						sourceQuantityMapping.Import = import;
					}
				}

				// ResetBindings refreshes the grid. Selection is not restored here.
				sourceQuantityMappingBindingSource.ResetBindings(false);
			}
		}

		/// <summary>
		/// This function is called when the "Set End Name Prefix" menu item is clicked in the "right-click"
		/// popup menu.  The function displays a dialog that fills in choices using the list of available group names,
		/// regardless of how they were obtained, and allows the user to add a name.  After that is complete, 
		/// the function gets the prefix set by the user (either an existing selection or a new one that was just added)
		/// and assigns it to any selected rows (by calling the AssignGroupName method).  The latter action is only
		/// taken if the prefix dialog was dismissed by selecting OK in its dialog box.
		/// </summary>
		/// <param name="sender">(ignored)</param>
		/// <param name="e">(ignored)</param>
		private void endNamePrefixToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// This collects distinct, non-empty prefixes in first-seen order to fill the dialog.
			List<string> listGroupNames = new List<string>();
			foreach (SourceQuantityMapping sourceQuantityMapping in _staticMapper.SourceQuantityMappings)
			{
				if (!string.IsNullOrEmpty(sourceQuantityMapping.Source.GroupingPrefixForEndName) &&
				    (!listGroupNames.Contains(sourceQuantityMapping.Source.GroupingPrefixForEndName)))
				{
					listGroupNames.Add(sourceQuantityMapping.Source.GroupingPrefixForEndName);
				}
			}

			EndNamePrefixDialog endNamePrefixDialog = new EndNamePrefixDialog(listGroupNames);
			DialogResult dlgResult = endNamePrefixDialog.ShowDialog();
			// Cancel leaves the prefixes unchanged. OK with no prefix set clears the prefix on the
			// selected rows.
			if (dlgResult == DialogResult.Cancel)
			{
				// Do nothing.
			}
			else if (endNamePrefixDialog.IsSet)
			{
				AssignGroupName(endNamePrefixDialog.Prefix);
			}
			else
			{
				AssignGroupName(string.Empty);
			}
		}

        private void UpdateSourceStartName(string newSourceStartName, bool isUpdatePositionCounterKeysEnabled)
        {
            //Maintain a list of selected indexes so that the same rows would be selected after the rows are updated
            List<int> selectedRowsList = new List<int>();

            // Row indexes are recorded before ResetBindings, which clears the selection. Rows are
            // later re-selected by index.
            foreach (DataGridViewRow row in sourceQuantityMappingDataGridView.SelectedRows)
            {
                selectedRowsList.Add(row.Index);

                ObjectView<SourceQuantityMapping> objectView = row.DataBoundItem as ObjectView<SourceQuantityMapping>;
                SourceQuantityMapping sourceQuantityMapping = objectView.Object;

                if (sourceQuantityMapping != null)
                {
                    //Make a copy of the source mapping before you change the source mapping start name.
                    //This is done because the position counter key contains Source Start Name.
                    //The above mentioned code needs the Source Mapping with old start name to retrieve the old key.
                    SourceMapping sourceMappingWithOldStartName = sourceQuantityMapping.Source.Clone();

                    sourceQuantityMapping.Source.StartName = newSourceStartName;

                    // Counter key updates are optional. When they are skipped, the counters keep
                    // their old keys.
                    if (isUpdatePositionCounterKeysEnabled)
                    {
                        //Update the Positions in Postion File Counter Manager to reflect the new start name of the source
                        UpdatePositionCounterEntriesResults updateResults = UpdatePositionCounterKeys(sourceMappingWithOldStartName, sourceQuantityMapping.Quantities,
                                                  sourceQuantityMapping.Source);

                        if (updateResults == null || !updateResults.WasUpdateOperationSuccessful)
                        {
                            sourceQuantityMapping.Source.StartName = sourceMappingWithOldStartName.StartName;
                            MessageBox.Show(updateResults == null ? string.Empty : updateResults.ErrorMessage, "Set Source Start Name", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }

            sourceQuantityMappingBindingSource.ResetBindings(false);

            //Restore the row selection
            foreach (int rowIndex in selectedRowsList)
            {
                sourceQuantityMappingDataGridView.Rows[rowIndex].Selected = true;
            }    
        }

        private UpdatePositionCounterEntriesResults UpdatePositionCounterKeys(SourceMapping sourceMappingWithOldStartName, IEnumerable<QuantityMapping> quantities, SourceMapping sourceMappingWithNewStartName)
        {
            UpdatePositionCounterEntriesResults retUpdatePositionCounterEntriesResults = new UpdatePositionCounterEntriesResults(true);

            IPositionCounterExtractTask positionCounterExtractTask = PositionCounterKeyProviderExtractTask;
            PositionManager positionCounterManager = PositionCounterManager;
            Dictionary<string, PositionCounter> positionCountersDict = positionCounterManager == null
                                                                           ? null
                                                                           : positionCounterManager.PositionCounterDictionary;

            // If any required object is missing, nothing is changed and the result reports
            // failure.
            if (positionCounterExtractTask == null || sourceMappingWithOldStartName == null || quantities == null ||
                positionCounterManager == null ||
                (positionCountersDict == null))
            {
                retUpdatePositionCounterEntriesResults.WasUpdateOperationSuccessful = false;
                retUpdatePositionCounterEntriesResults.ErrorMessage =
                    Resources.UpdatePositionCountersFailedDueToRequiredObjectNull;
                return retUpdatePositionCounterEntriesResults;
            }

            foreach (QuantityMapping qMap in quantities)
            {
                if (qMap == null)
                    continue;

                // The old key is rebuilt from the pre-rename source and each quantity.
                DataResource sourceDataResourceForCounterKey = DataResource.FromSourceMapping(sourceMappingWithOldStartName);
                DataResource quantityDataResourceForCounterKey = DataResource.FromQuantityMapping(qMap);

                if (sourceDataResourceForCounterKey != null && quantityDataResourceForCounterKey != null)
                {
                   string positionCounterKeyOld = positionCounterExtractTask.GetPositionCounterKey(sourceDataResourceForCounterKey, quantityDataResourceForCounterKey);

                    // Quantities that have no counter under the old key are skipped.
                    if (positionCountersDict.ContainsKey(positionCounterKeyOld))
                    {
                        PositionCounter positionCouneterPreviousWithOldKey = positionCountersDict[positionCounterKeyOld];
                        PositionCounter positionCouneterNew =  positionCouneterPreviousWithOldKey.Clone();

                        positionCouneterNew.Key = positionCounterExtractTask.GetPositionCounterKey(DataResource.FromSourceMapping(sourceMappingWithNewStartName), quantityDataResourceForCounterKey);

                        // If the new key is already taken, the loop stops. Counters added for
                        // earlier quantities stay added.
                        if (positionCountersDict.ContainsKey(positionCouneterNew.Key))
                        {
                            retUpdatePositionCounterEntriesResults.WasUpdateOperationSuccessful = false;
                            retUpdatePositionCounterEntriesResults.ErrorMessage =
                                Resources.UpdatePositionCountersFailedDueToDuplicate;

                            break;
                        }

                        // The counter is added under the new key. The entry under the old key is
                        // not removed here.
                        positionCounterManager.AddPositionCounter(positionCouneterNew.Key, positionCouneterNew.Val);
                    }
                }
            }

            return retUpdatePositionCounterEntriesResults;
        }

		/// <summary>
		/// This function assigns the specified group name to the selected source-quantity mappings.
		/// </summary>
		/// <param name="groupName">the group name to be assigned</param>
		private void AssignGroupName(string groupName)
		{
			//Maintain a list of selected indexes so that the same rows would be selected after the rows are updated
			List<int> selectedRowsList = new List<int>();

			// The same prefix is written to every selected row, including an empty string to clear
			// it.
			foreach (DataGridViewRow row in sourceQuantityMappingDataGridView.SelectedRows)
			{
				selectedRowsList.Add(row.Index);

				ObjectView<SourceQuantityMapping> objectView = row.DataBoundItem as ObjectView<SourceQuantityMapping>;
				SourceQuantityMapping sourceQuantityMapping = objectView.Object;

				if (sourceQuantityMapping != null)
				{
					sourceQuantityMapping.Source.GroupingPrefixForEndName = groupName;
				}
			}

			// Tell the binding source that the data bound to the grid has changed.
			sourceQuantityMappingBindingSource.ResetBindings(false);

			//Restore the row selection
			foreach (int rowIndex in selectedRowsList)
			{
				sourceQuantityMappingDataGridView.Rows[rowIndex].Selected = true;
			}
		}

		/// <summary>
		/// This function changes the source end name for the selected mapping and keeps the row selected.
		/// </summary>
		/// <param name="selectedRow">The row whose mapping is edited</param>
		/// <param name="newSourceEndName">The new value for the source end name</param>
		private void ApplySourceEndNameEdits(DataGridViewRow selectedRow, string newSourceEndName)
		{
            // A null row leaves both the data and the selection untouched.
            if(selectedRow == null) return;

            ObjectView<SourceQuantityMapping> objectView = selectedRow.DataBoundItem as ObjectView<SourceQuantityMapping>;
            SourceQuantityMapping sourceQuantityMapping = objectView.Object;
			if (sourceQuantityMapping != null)
			{
				sourceQuantityMapping.Source.EndName = newSourceEndName;
			}

			int rowIndex = selectedRow.Index;

			// Tell the binding source that the data bound to the grid has changed.
			sourceQuantityMappingBindingSource.ResetBindings(false);

			// Guards against the row count shrinking after the refresh before the row is
			// re-selected.
			if (rowIndex < sourceQuantityMappingDataGridView.Rows.Count)
			{
				sourceQuantityMappingDataGridView.Rows[rowIndex].Selected = true;
			}
		}

	}
}
