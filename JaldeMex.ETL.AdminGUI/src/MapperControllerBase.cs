/*
 * Abstract base for the controller behind the source-to-target mapping grid in the admin GUI. It
 * holds an extract task and a load task and forwards their status events as progress reports. It
 * fills binding sources with target device and measurement names read from the load task.
 * Subclasses supply the grid rows, which it copies into a bindable list, and it also offers
 * filtering helpers. Call order matters: ControllerLogic must be set before a non-null Mapper.
 * LoadSourceAndTargetData then sets mapper IDs, queries the extract task, queries the load task
 * and refreshes the grid. A measurement dialog provider is discovered from disk on first use and
 * given the load task's connection strings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using JaldeMex.ETL.Configuration.Common;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Interfaces;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.DataUtilities;
using JaldeMex.ETL.Configuration.Common.Implementations;
using System.Diagnostics;
using JaldeMex.ETL.Core.Discovery;
using ValreNex.Tactical.Common;

namespace JaldeMex.ETL.AdminGUI
{
	/// <summary>
	/// Subclasses provide the grid rows and the extract-side and load-side name mapping, while this
	/// class owns the binding lists, the progress reporting and the order of the load steps.
	/// </summary>
	public abstract class MapperControllerBase : IMapperControllerFeatures, IResourceMapperControllerLogicProvider
	{
		public const string DefaultSelectMeasurementButtonCaption = "Select...";

		#region IMapperControllerFeatures

		#region Filtering Properties

		/// <summary>
		/// A null value turns this filter off; true or false keeps only rows whose IsIncluded
		/// equals it.
		/// </summary>
		public Nullable<bool> IsIncludedFilter { get; set; }

		/// <summary>
		/// For this and the other string filters, null or empty matches every row; otherwise the
		/// row passes when its field contains the filter text, ignoring case (see
		/// DoesValueMatchFilter).
		/// </summary>
		public string SourceFilter { get; set; }

		/// <summary>
		/// Matched against the scaling factor formatted with the invariant culture, so a factor of
		/// 0.5 is searched as "0.5" and a filter of "0,5" finds nothing.
		/// </summary>
		public string ScaleFilter { get; set; }

		public string TimeZoneFilter { get; set; }

		public string TargetDeviceFilter { get; set; }

		public string TargetMeasurementFilter { get; set; }

		#endregion Filtering Properties

		#region MapperController Configuration

		/// <summary>
		/// The setter detaches the handlers from the previous task before attaching them to the new
		/// one, so a replaced task stops driving progress. Both the sources and quantities status
		/// events of the extract task report at progress 0.
		/// </summary>
		public ISourceQuantityTask ExtractTask
		{
			get
			{
				return _extractTask;
			}
			set
			{
				// Remove any previously registered event handlers
				if (_extractTask != null)
				{
					_extractTask.GetSourcesStatusUpdate -= new UpdateStatusEventHandler(UpdateGetSourcesAndQuantitiesStatusFromExtractTask);
					_extractTask.GetQuantitiesStatusUpdate -= new UpdateStatusEventHandler(UpdateGetSourcesAndQuantitiesStatusFromExtractTask);
				}

				_extractTask = value;

				// Register event handler to be informed when there is user feedback route in context of querying sources and quantities from Extract Task
				if (_extractTask != null)
				{
					_extractTask.GetSourcesStatusUpdate += new UpdateStatusEventHandler(UpdateGetSourcesAndQuantitiesStatusFromExtractTask);
					_extractTask.GetQuantitiesStatusUpdate += new UpdateStatusEventHandler(UpdateGetSourcesAndQuantitiesStatusFromExtractTask);
				}
			}
		}

		/// <summary>
		/// Same detach-then-attach pattern as ExtractTask, but the load task's status messages are
		/// reported at progress 50.
		/// </summary>
		public ISourceQuantityTask LoadTask
		{
			get
			{
				return _loadTask;
			}
			set
			{
				// Remove any previously registered event handlers.
				if (_loadTask != null)
				{
					_loadTask.GetSourcesStatusUpdate -= new UpdateStatusEventHandler(UpdateGetSourcesAndQuantitiesStatusFromLoadTask);
					_loadTask.GetQuantitiesStatusUpdate -= new UpdateStatusEventHandler(UpdateGetSourcesAndQuantitiesStatusFromLoadTask);
				}

				_loadTask = value;

				// Register event handler to be informed when there is user feedback route in context of querying sources and quantities from Load Task
				if (_loadTask != null)
				{
					_loadTask.GetSourcesStatusUpdate += new UpdateStatusEventHandler(UpdateGetSourcesAndQuantitiesStatusFromLoadTask);
					_loadTask.GetQuantitiesStatusUpdate += new UpdateStatusEventHandler(UpdateGetSourcesAndQuantitiesStatusFromLoadTask);
				}
			}
		}

		/// <summary>
		/// Must be assigned before a non-null Mapper, because the Mapper setter writes the mapper
		/// into this object without a null check.
		/// </summary>
		public virtual IResourceMapperControllerLogic ControllerLogic
		{
			get
			{
				return _controllerLogic;
			}
			set
			{
				_controllerLogic = value;
			}
		}

		#endregion MapperController Configuration

		/// <summary>
		/// Only read when the measurement dialog provider is first discovered, so setting it after
		/// that provider has been cached does not reach the cached provider.
		/// </summary>
		public void SetLoadTaskAsConnectionInfoProvider(ICategorizedConnectionInformationProvider provider)
		{
			_loadTaskConnectionProvider = provider;
		}

		/// <summary>
		/// Walks fieldKeys in order and picks the first non-blank key whose configured name is
		/// non-blank, then invokes only that key's delegate. Example: keys ["Source", "Tag"] with
		/// names {"Tag": "Meter"} skip "Source" and call the "Tag" delegate with "Meter". If the
		/// chosen key has no delegate, nothing is called, even when a later key has one.
		/// </summary>
		public static void UpdateMappingConfigurationFieldNames(IDictionary<string, Action<string>> updateCaptionDelegatesByFieldKey, IMappingConfigurationFieldNameOptions fieldNameOptionsProvider, IEnumerable<string> fieldKeys)
		{
			if (updateCaptionDelegatesByFieldKey != null && fieldKeys != null)
			{
				if (fieldNameOptionsProvider != null && fieldNameOptionsProvider.MappingFieldNamesByKey != null)
				{
					IDictionary<string, string> desiredTags = fieldNameOptionsProvider.MappingFieldNamesByKey;
					string serviceCaptionKey = string.Empty;
					string serviceCaption = string.Empty;

					foreach (var key in fieldKeys)
					{
						if (string.IsNullOrWhiteSpace(key))
							continue;

						if (desiredTags.ContainsKey(key) && !string.IsNullOrWhiteSpace(desiredTags[key]))
						{
							serviceCaption = desiredTags[key];
							serviceCaptionKey = key;
							break;
						}
					}

					if (!string.IsNullOrWhiteSpace(serviceCaption)
						&& !string.IsNullOrWhiteSpace(serviceCaptionKey)
						&& updateCaptionDelegatesByFieldKey.ContainsKey(serviceCaptionKey)
						&& updateCaptionDelegatesByFieldKey[serviceCaptionKey] != null)
					{
						// An exception thrown by the caption delegate is swallowed, so the caption
						// is left unchanged.
						try
						{
							var updateServiceCaption = updateCaptionDelegatesByFieldKey[serviceCaptionKey];
							updateServiceCaption(serviceCaption);
						}
						catch( Exception )
						{
							// fail silently
						}
					}
				}
			}
		}

		/// <summary>
		/// The visible-field option takes precedence. UseSingleGridMappingTab is consulted only
		/// when the task does not implement IMappingConfigurationVisibleFieldOptions, and a null
		/// task counts as not tag based.
		/// </summary>
		public static bool IsExtractTaskTagBased(ExtractTask extractTask)
		{
			if (extractTask == null)
			{
				return false;
			}

			var mappingConfigCore = extractTask as IMappingConfigurationCoreOptions;
			var mappingConfigVisibleFields = extractTask as IMappingConfigurationVisibleFieldOptions;
			var isExtractTaskTagBased = false;
			if (mappingConfigVisibleFields != null)
			{
				isExtractTaskTagBased = mappingConfigVisibleFields.IsSourceTagFieldEnabled;
			}
			else if (mappingConfigCore != null)
			{
				isExtractTaskTagBased = mappingConfigCore.UseSingleGridMappingTab;
			}
			return isExtractTaskTagBased;
		}

		#region Report Progress and Messages

		/// <summary>
		/// Each delegate is optional and is invoked only when set. Progress reports always carry
		/// the fixed _statusUpdateGuid as their first argument.
		/// </summary>
		public Action<Guid, int, string> ReportProgressDelegate { get; set; }

		public Action<string, string> DataLoadSummaryDelegate { get; set; }

		public Action<string, string> ExceptionDuringDiscoveryOperationMessageBoxDelegate { get; set; }

		#endregion Report Progress and Messages

		#endregion IMapperControllerFeatures

		#region Private Data Members

		readonly BindingSource _targetDeviceSource = new BindingSource();
		readonly BindingSource _targetMeasurementSource = new BindingSource();
		/// <summary>
		/// The rows the grid binds to. It is built in the constructor around the caller's sync
		/// object and is refilled in place, never replaced, so existing bindings stay valid.
		/// </summary>
		readonly SyncBindingList<TagToPairResourceMapping> _cellDataTable;
		private StaticResourceMapper _mapper;
		private IResourceMapperControllerLogic _controllerLogic;
		private IMeasurementSelectionAndCreationDialogProvider _measurementSelectionAndCreationConfigurationProvider;
		private ICategorizedConnectionInformationProvider _loadTaskConnectionProvider;

		/// <summary>
		/// These lookup tables start empty and are exposed through the public properties near the
		/// end of the class, whose setters replace the whole dictionary.
		/// </summary>
		private IDictionary<string, SourceAndQuantityDataResourcePair> _sourceAndQuantityItemsByTagId = new Dictionary<string, SourceAndQuantityDataResourcePair>();
		private IDictionary<string, SourceAndQuantityDataResourcePair> _sourceAndQuantityItemsByPairKey = new Dictionary<string, SourceAndQuantityDataResourcePair>();

		private IDictionary<string, string> _knownSourceEndNamesByTagId = new Dictionary<string, string>();
		private IDictionary<string, string> _knownSourceEndNamesByPairKey = new Dictionary<string, string>();

		private IDictionary<string, string> _knownQuantityEndNamesByTagId =  new Dictionary<string, string>();
		private IDictionary<string, string> _knownQuantityEndNamesByPairKey = new Dictionary<string, string>();

		/// <summary>
		/// Defaults to the application's base directory, which is the folder searched when
		/// discovering measurement dialog providers.
		/// </summary>
		private string _measurementConfigurationDiscoveryPath = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// Rows from the previous grid refresh, passed as the "original" set to
		/// DisplayMappingCountSummary. It starts empty, so the first summary compares against no
		/// rows.
		/// </summary>
		private IList<TagToPairResourceMapping> _previousUnfilteredData = new TagToPairResourceMapping[0];

		/// <summary>
		/// Fixed identifier attached to every progress report from this controller.
		/// </summary>
		private static readonly Guid _statusUpdateGuid = Guid.Parse("94997617-4B91-406F-9EF6-2531C56294F6");

		#endregion Private Data Members

		#region Constructors

		/// <summary>
		/// The sync object is passed to the SyncBindingList holding the grid rows; it is not stored
		/// here.
		/// </summary>
		protected MapperControllerBase( ISynchronizeInvoke syncObject )
		{
			_cellDataTable = new SyncBindingList<TagToPairResourceMapping>( syncObject );
		}

		#endregion Constructors

		#region Property Accessors

		private ISourceQuantityTask _extractTask;
		private ISourceQuantityTask _loadTask;

		public BindingSource TargetDeviceSource
		{
			get
			{
				return _targetDeviceSource;
			}
		}

		public BindingSource TargetMeasurementSource
		{
			get
			{
				return _targetMeasurementSource;
			}
		}

		public BindingList<TagToPairResourceMapping> CellData
		{
			get
			{
				return _cellDataTable;
			}
		}

		/// <summary>
		/// Assigning null only clears the field. A non-null mapper also sets its single-quantity
		/// mode, hands it to the controller logic, rebinds both target lists, fills a blank default
		/// time zone, flattens mappings if needed and rebuilds the grid.
		/// </summary>
		public StaticResourceMapper Mapper
		{
			get
			{
				return _mapper;
			}
			set
			{
				_mapper = value;

				if (value == null)
				{
					return;
				}

				var targetMapper = _mapper;
				var mappingConfigCore = ExtractTask as IMappingConfigurationCoreOptions;
				// The single-quantity flag changes only when the extract task's core option
				// UseSingleGridMappingTab is on; otherwise the mapper keeps its current setting.
				if (mappingConfigCore != null && mappingConfigCore.UseSingleGridMappingTab && ExtractTask != null)
				{
					// The flag is the inverse of tag-based: an extract task with the source tag
					// field enabled gives IsSingleQuantityPerMappingItemEnabled = false.
					targetMapper.IsSingleQuantityPerMappingItemEnabled = !IsExtractTaskTagBased(ExtractTask as ExtractTask);
				}

				_controllerLogic.Mapper = _mapper;
				
				_targetDeviceSource.DataSource = Mapper.EndSourceSelections;
				_targetMeasurementSource.DataSource = Mapper.EndQuantitySelections;

				if (string.IsNullOrWhiteSpace(_mapper.DefaultTimezone))
				{
					// Use current available time zone because the default time zone property should be blank.  The user can select a time zone
					// to see the currrently selected measurement and scaling factors and message body if applicable.  Previously, we had set to time zone to be America/Anchorage
					// in an environment where this ISS didn't have that installed. 
					_mapper.DefaultTimezone = IONTimeZoneBase.CurrentIONTimeZone.StandardName;
				}

				// In single-quantity mode the stored mappings are replaced by their flattened form
				// before the grid is rebuilt, so GetGridData sees the flattened list.
				if (targetMapper.IsSingleQuantityPerMappingItemEnabled)
				{
					targetMapper.SourceQuantityMappings = SourceQuantityMapping.GetFlattenedSourceQuantityMappings(targetMapper.SourceQuantityMappings);
				}

				// Update grid to point at new data
				UpdateCellData();
			}
		}

		public void UpdateCellData()
		{
			UpdateCellData(false);
		}

		/// <summary>
		/// GetGridData is enumerated once into a list. Change notifications are off while the list
		/// is refilled, so the grid gets one reset instead of one event per row. Nothing happens
		/// while Mapper is null.
		/// </summary>
		public void UpdateCellData( bool displayMappingCountSummary )
		{
			if( Mapper == null )
				return;

			var newMappings = GetGridData().ToList();

			_cellDataTable.RaiseListChangedEvents = false;
			_cellDataTable.Clear();
			foreach( var item in newMappings )
			{
				_cellDataTable.Add( item );
			}
			_cellDataTable.RaiseListChangedEvents = true;
			_cellDataTable.ResetBindings();

			// The summary compares the previous rows with the new ones and always reports the data
			// as unfiltered.
			if( displayMappingCountSummary )
				DisplayMappingCountSummary( _previousUnfilteredData, newMappings, false );
			// Stored after the summary so the next refresh compares against this set.
			_previousUnfilteredData = newMappings;
		}

		public void AddNamesToMeasurementList( IEnumerable<string> measurementNamesToAdd )
		{
			// Returns early when there is no mapper, no measurement list, no input, or input made
			// only of nulls.
			if( Mapper == null || Mapper.EndQuantitySelections == null || measurementNamesToAdd == null || measurementNamesToAdd.Count( n => n != null ) == 0 )
				return;

			// Notifications stay off while names are appended and are followed by a single reset,
			// the same pattern UpdateCellData uses.
			_targetMeasurementSource.RaiseListChangedEvents = false;

			// Make a list of all unique UOM names that are already in the list so we don't add duplicates
			HashSet<string> uniqueAlreadyAdded = new HashSet<string>();
			foreach( var measurement in Mapper.EndQuantitySelections )
			{
				if( !uniqueAlreadyAdded.Contains( measurement ) )
					uniqueAlreadyAdded.Add( measurement );
			}

			// Only the names already in EndQuantitySelections are checked, and blank or whitespace
			// names are skipped.
			foreach( var measurement in measurementNamesToAdd )
			{
				if( string.IsNullOrWhiteSpace(measurement) || uniqueAlreadyAdded.Contains( measurement ) )
					continue;

				Mapper.EndQuantitySelections.Add(measurement);
			}

			_targetMeasurementSource.RaiseListChangedEvents = true;
			_targetMeasurementSource.ResetBindings( false );
		}

		/// <summary>
		/// Queries the load task for measurement names
		/// </summary>
		/// <returns></returns>
		public DiscoveredResourceNames QueryLoadTaskForQuantityNames()
		{
			// With no load task, an empty name list is returned instead of null.
			if( LoadTask == null )
			{
				return new DiscoveredResourceNames{ ResourceNames = new List<string>() };
			}

			var dataResourceNames = LoadTask.GetQuantities();
			// Null entries and blank names are dropped, and a null or all-null result yields an
			// empty list. The Where/Select query is not materialised, so it runs when
			// ResourceNames is enumerated.
			var quantityNames = new DiscoveredResourceNames{ ResourceNames = dataResourceNames != null && dataResourceNames.Any( qdr => qdr != null ) 
				? dataResourceNames
					.Where( qdr => qdr != null && !string.IsNullOrWhiteSpace( qdr.ResourceName ) )
					.Select( qdr => qdr.ResourceName ) 
				: new List<string>() };
			return quantityNames;
		}

		#endregion Property Accessors

		#region Event Handlers

		/// <summary>
		/// Appends without checking for an existing mapping with the same source, and silently
		/// ignores the call when the mapper, its list or the argument is null.
		/// </summary>
		public virtual void SaveSourceMapping( SourceMapping sourceMapping )
		{
			if( Mapper != null && Mapper.SourceMappings != null && sourceMapping != null )
				Mapper.SourceMappings.Add( sourceMapping );
		}

		#endregion

		#region Instance Data and Methods

		/// <summary>
		/// Every active filter must pass; the first failing one rejects the row.
		/// </summary>
		bool GridFilter( TagToPairResourceMapping mappingIn )
		{
			//Apply the Is Included Filter

			if (this.IsIncludedFilter.HasValue)
			{
				if (mappingIn.IsIncluded != IsIncludedFilter.Value)
				{
					return false;
				}
			}

			//Apply the Source Filter

			if (!DoesValueMatchFilter(this.SourceFilter, mappingIn.SourceTag))
			{
				return false;
			}

			//Apply the Time Zone Filter
			
			if (!DoesValueMatchFilter(this.TimeZoneFilter, mappingIn.TimeZone))
			{
				return false;
			}

			//Apply the Target Device Filter

			if (!DoesValueMatchFilter(this.TargetDeviceFilter, mappingIn.TargetDevice))
			{
				return false;
			}

			//Apply the Target Measurement Filter

			if (!DoesValueMatchFilter(this.TargetMeasurementFilter, mappingIn.TargetMeasurement ))
			{
				return false;
			}

			//Apply the Scale Filter.  

			//Must first convert the Scaling Factor to a string since we only allow users to search in the Scaling Factor using a string (their option).

			if (!DoesValueMatchFilter(this.ScaleFilter, mappingIn.ScalingFactor.ToString(System.Globalization.CultureInfo.InvariantCulture)))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Does nothing when no progress delegate is set.
		/// </summary>
		protected void ReportProgress( int val, string message )
		{
			if( ReportProgressDelegate != null )
			{
				ReportProgressDelegate( _statusUpdateGuid, val, message );
			}
		}

		protected void DataLoadSummary(string message, string caption)
		{
			if ( DataLoadSummaryDelegate != null )
			{
				DataLoadSummaryDelegate( message,caption );
			}
		}

		public void ExceptionDuringDiscoveryOperationSummary(string message, string caption)
		{
			if( ExceptionDuringDiscoveryOperationMessageBoxDelegate != null )
				ExceptionDuringDiscoveryOperationMessageBoxDelegate( message, caption );
		}

		/// <summary>
		/// Example: filter "pump" against "Main PUMP 2" gives index 5, so it matches. An empty
		/// filter matches everything, even a null value, and a non-empty filter never matches an
		/// empty value. The comparison uses the current culture.
		/// </summary>
		static bool DoesValueMatchFilter( string filter, string value )
		{
			if ( string.IsNullOrEmpty(filter))
			{
				return true;
			}

			if ( string.IsNullOrEmpty(value))
			{
				return false;
			}

			int indexPosition = value.IndexOf(filter,System.StringComparison.CurrentCultureIgnoreCase);
								
			return (indexPosition >= 0);
		}

		/// <summary>
		/// Called by UpdateCellData and enumerated once per refresh.
		/// </summary>
		protected abstract IEnumerable<TagToPairResourceMapping> GetGridData();

		protected abstract void DisplayMappingCountSummary( IEnumerable<TagToPairResourceMapping> originalMappings, IEnumerable<TagToPairResourceMapping> newMappings, bool dataIsFiltered );

		/// <summary>
		/// Progress goes 0, then the load task's own steps, then 99 before the grid refresh. The
		/// finally block always posts 100 with an empty message, even when a step throws, and the
		/// exception still propagates to the caller.
		/// </summary>
		public void LoadSourceAndTargetData()
		{
			try
			{
				ReportProgress( 0, "Loading source and target information..." );

				QueryForSources();

				ReportProgress( 99, "Refreshing the grid..." );

				UpdateCellData( true );
			}
			finally
			{
				ReportProgress( 100, string.Empty );
			}
		}

		/// <summary>
		/// The extract task is queried before the load task.
		/// </summary>
		void QueryForSources()
		{
			// Also keep the IDs of the LoadTask and ExtractTask with the mapper.
			SetMapperIds();

			QueryExtractTask();
			QueryLoadTask();
		}

		/// <summary>
		/// IDs are set only when both tasks are the concrete ExtractTask and LoadTask types; for
		/// any other implementations this step is skipped.
		/// </summary>
		void SetMapperIds()
		{
			var extractTask = ExtractTask as ExtractTask;
			var loadTask = LoadTask as LoadTask;
			if( extractTask != null && loadTask != null )
			{
				Job.SetMapperIDs( extractTask, loadTask );
			}
		}

		protected abstract void QueryExtractTask();
		protected abstract void GatherMappingInputsFromExtractTask(List<DataResource> tags, List<DataResource> quantities);

		#region Conversion

		/// <summary>
		/// Returns null when the pair or either side is null. Otherwise it copies ID, name,
		/// namespace and type into the start fields and builds a mapping with one source and
		/// exactly one quantity.
		/// </summary>
		public SourceQuantityMapping ConvertToSourceQuantityMapping( SQData pair )
		{
			SourceQuantityMapping retVal = null;

			if( pair == null || pair.Source == null || pair.Quantity == null )
				return retVal;

			var source = new SourceMapping
				{
					StartID = pair.Source.ResourceID,
					StartName = pair.Source.ResourceName,
					StartNameSpace = pair.Source.ResourceNamespace,
					ResourceType = pair.Source.ResourceType
				};
			
			var quantity = new QuantityMapping
			{
				StartID = pair.Quantity.ResourceID,
				StartName = pair.Quantity.ResourceName,
				StartNameSpace = pair.Quantity.ResourceNamespace,
				ResourceType = pair.Quantity.ResourceType
			};

			retVal = new SourceQuantityMapping( source, new List<QuantityMapping>{ quantity } );

			return retVal;
		}

    #endregion Conversion

		/// <summary>
		/// Extract task status text is shown at progress 0.
		/// </summary>
		void UpdateGetSourcesAndQuantitiesStatusFromExtractTask( string status )
		{
			ReportProgress( 0, status );
		}

		/// <summary>
		/// Load task status text is shown at progress 50, the point where QueryLoadTask starts.
		/// </summary>
		void UpdateGetSourcesAndQuantitiesStatusFromLoadTask( string status )
		{
			ReportProgress( 50, status );
		}

		/// <summary>
		/// Removes source mappings and source/quantity mappings whose start name is not among the
		/// tags' StartName values. Each collection is copied with ToArray first so items can be
		/// removed while looping. Mapper and tags must be non-null.
		/// </summary>
		public void RemoveOrphanedSources( List<DataResource> tags )
		{
			var tagNames = tags.Select( tag => tag.StartName ).ToList();
			
			//Remove Orphaned Source Mappings
			foreach( var mapping in Mapper.SourceMappings.ToArray() )
			{
				if( !tagNames.Contains( mapping.StartName ) )
				{
					Mapper.SourceMappings.Remove( mapping );
				}
			}

			//Remove Orphaned Source/Quantity Mappings
			foreach( var mapping in Mapper.SourceQuantityMappings.ToArray() )
			{
				if( !tagNames.Contains( mapping.SourceStartName ) )
				{
					Mapper.SourceQuantityMappings.Remove( mapping );
				}
			}
		}

		/// <summary>
		/// Steps report 50, 60, 70 and 80. Any exception is shown in a message box and swallowed,
		/// so LoadSourceAndTargetData still refreshes the grid afterwards.
		/// </summary>
		void QueryLoadTask()
		{
			if( LoadTask == null )
			{
				ReportProgress( 50, "Unable to load sources with out a configured Load Task." );
				return;
			}

			try
			{
				if( LoadTask != null )
				{
					ReportProgress( 50, "Attempting to load start source names from Load Task..." );

					var targets = LoadTask.GetSources();
					Mapper.EndSourceSelections = GetDataResourceNames( targets );
					// The device binding is refreshed right after the source names are replaced,
					// while the measurement binding is refreshed only after both name-mapping
					// steps.
					_targetDeviceSource.DataSource = Mapper.EndSourceSelections;

					ReportProgress( 60, "Attempting to load start quantity names from Load Task..." );

					var quantities = LoadTask.GetQuantities();
					Mapper.EndQuantitySelections = GetDataResourceNames( quantities );

					ReportProgress( 70, "Mapping source names..." );

					DoLoadTaskSourceNameMapping();

					ReportProgress( 80, "Mapping quantity names..." );

					DoLoadTaskQuantityNameMapping();

					_targetMeasurementSource.DataSource = Mapper.EndQuantitySelections;
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.Message, @"Error loading sources and quantities from the Load task.", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Starts from the resource name, lets an extract task implementing
		/// ISourceAndQuantityMapperExtractTask replace it, then lets the optional name mapper
		/// replace that result. Each stage's output feeds the next stage.
		/// </summary>
		protected string GetSourceEndName(DataResource source, ISourceNameMapper sourceNameMapper)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
		    string sourceName = source.ResourceName;
		    var extractTask = _extractTask as ISourceAndQuantityMapperExtractTask;
			if( extractTask != null )
			{
				extractTask.GetEndSourceName(source, out sourceName);
			}
			if (sourceNameMapper != null)
			{
				sourceNameMapper.MapSourceName(sourceName, source, out sourceName);
			}
			return sourceName;
		}

		/// <summary>
		/// Keeps order and duplicates and drops blank names. A null sequence or a null element
		/// throws.
		/// </summary>
		static List<string> GetDataResourceNames( IEnumerable<DataResource> resources )
		{
			return resources.Select( resource => resource.ResourceName ).Where( name => !string.IsNullOrWhiteSpace( name ) ).ToList();
		}

		protected abstract void DoLoadTaskSourceNameMapping();
		protected abstract void DoLoadTaskQuantityNameMapping();

		
		public abstract void SaveSourceQuantityMapping( TagToPairResourceMapping mapping );
		public abstract void RemovePair( TagToPairResourceMapping resourceMapping );

		#endregion Instance Data and Methods

		/// <summary>
		/// Indicates the current local path to be used to discover one or more IMeasurementSelectionAndCreationDialogProvider configurations.
		/// </summary>
		public string MeasurementConfigurationDiscoveryPath
		{
			get { return _measurementConfigurationDiscoveryPath; }
			set { _measurementConfigurationDiscoveryPath = value; }
		}

		/// <summary>
		/// Gets the IMeasurementSelectionAndCreationDialogProvider configuration to use with controls that allow users to select or create measurements.
		/// </summary>
		public IMeasurementSelectionAndCreationDialogProvider MeasurementSelectionAndCreationConfigurationProvider
		{
			// The cached provider is created only while the field is null, so a discovery that
			// returns null is retried on every get.
			get
			{
				if (_measurementSelectionAndCreationConfigurationProvider == null)
				{
					_measurementSelectionAndCreationConfigurationProvider = DiscoverMeasurementSelectionAndCreationDialogProvider();
				}
				return _measurementSelectionAndCreationConfigurationProvider;
			}
		}

		/// <summary>
		/// Each of the three providers is found separately in the same folder. The selection and
		/// creation providers, possibly null, are attached to the combined provider only when one
		/// exists; otherwise null is returned and they are discarded.
		/// </summary>
		IMeasurementSelectionAndCreationDialogProvider DiscoverMeasurementSelectionAndCreationDialogProvider()
		{
			var selectionAndCreationProvider = ItemDiscovery.DiscoverItemsByTypeAndInstantiateFirst(typeof(MeasurementSelectionAndCreationDialogProviderBase), MeasurementConfigurationDiscoveryPath) as IMeasurementSelectionAndCreationDialogProvider;
			var selectionProvider = ItemDiscovery.DiscoverItemsByTypeAndInstantiateFirst(typeof( MeasurementSelectionDialogProviderBase ), MeasurementConfigurationDiscoveryPath) as IMeasurementSelectionDialogProvider;
			var creationProvider = ItemDiscovery.DiscoverItemsByTypeAndInstantiateFirst(typeof(MeasurementCreationDialogProviderBase), MeasurementConfigurationDiscoveryPath) as IMeasurementCreationDialogProvider;

			if (selectionAndCreationProvider != null)
			{
				selectionAndCreationProvider.MeasurementCreationDialogProvider = creationProvider;
				selectionAndCreationProvider.MeasurementSelectionDialogProvider = selectionProvider;

				GatherConnectionInformationFromTasks(selectionAndCreationProvider, _loadTaskConnectionProvider);
			}

			return selectionAndCreationProvider;
		}

		/// <summary>
		/// Runs only when the dialog lists at least one non-null required key and implements
		/// IConfigurableConnectionInformation. Empty keys and keys with no connection string from
		/// the provider are skipped.
		/// </summary>
		public void GatherConnectionInformationFromTasks(IMeasurementSelectionAndCreationDialogProvider measurementSelectionAndCreationDialog, ICategorizedConnectionInformationProvider connectionInfoProviderTask)
		{
			if (connectionInfoProviderTask != null && measurementSelectionAndCreationDialog != null && measurementSelectionAndCreationDialog.RequiredConnectionKeys != null && measurementSelectionAndCreationDialog.RequiredConnectionKeys.Any(k => k != null))
			{
				var configurableCxInfo = measurementSelectionAndCreationDialog as IConfigurableConnectionInformation;
				if (configurableCxInfo != null)
				{
					foreach (var connectionKey in measurementSelectionAndCreationDialog.RequiredConnectionKeys)
					{
						if(string.IsNullOrEmpty(connectionKey))
							continue;
						
						var connectionInfo = connectionInfoProviderTask.GetConnectionStringByKey(connectionKey);
						if (connectionInfo != null)
						{
							configurableCxInfo.AddOrUpdateConnectionInformation(connectionKey, connectionInfo);
						}
					}
				}
			}
		}

		/// <summary>
		/// Public wrapper over the protected ReportProgress.
		/// </summary>
		public void DoReportProgress(int val, string message)
		{
			ReportProgress(val, message);
		}

		/// <summary>
		/// Shared lookup tables. The setters replace the whole dictionary, so anyone holding the
		/// old instance keeps the old contents.
		/// </summary>
		public IDictionary<string, SourceAndQuantityDataResourcePair> SourceAndQuantityItemsByTagId
		{
			get
			{
				return _sourceAndQuantityItemsByTagId;
			}
			set
			{
				_sourceAndQuantityItemsByTagId = value;
			}
		}

		public IDictionary<string, SourceAndQuantityDataResourcePair> SourceAndQuantityItemsByPairKey
		{
			get
			{
				return _sourceAndQuantityItemsByPairKey;
			}
			set
			{
				_sourceAndQuantityItemsByPairKey = value;
			}
		}

		public IDictionary<string, string> KnownSourceEndNamesByTagId
		{
			get
			{
				return _knownSourceEndNamesByTagId;
			}
			set
			{
				_knownSourceEndNamesByTagId = value;
			}
		}

		public IDictionary<string, string> KnownSourceEndNamesByPairKey
		{
			get
			{
				return _knownSourceEndNamesByPairKey;
			}
			set
			{
				_knownSourceEndNamesByPairKey = value;
			}
		}

		public IDictionary<string, string> KnownQuantityEndNamesByTagId
		{
			get
			{
				return _knownQuantityEndNamesByTagId;
			}
			set
			{
				_knownQuantityEndNamesByTagId = value;
			}
		}

		public IDictionary<string, string> KnownQuantityEndNamesByPairKey
		{
			get
			{
				return _knownQuantityEndNamesByPairKey;
			}
			set
			{
				_knownQuantityEndNamesByPairKey = value;
			}
		}

		/// <summary>
		/// Checks the list currently bound to TargetMeasurementSource, which the Mapper setter and
		/// QueryLoadTask point at EndQuantitySelections. It throws on a null mapping.
		/// </summary>
		public bool TargetMeasurementSourceContains(TagToPairResourceMapping mapping)
		{
			if (mapping == null)
			{
				throw new ArgumentNullException("mapping");
			}

			return TargetMeasurementSource.Contains(mapping.TargetMeasurement);
		}

		/// <summary>
		/// Public wrapper over the protected DataLoadSummary.
		/// </summary>
		public void DoDataLoadSummary(string message, string caption)
		{
			DataLoadSummary(message, caption);
		}


		/// <summary>
		/// Public wrapper over the protected GetSourceEndName; it throws the same way on a null
		/// source.
		/// </summary>
		public string RunGetSourceEndName(DataResource source, ISourceNameMapper sourceNameMapper)
		{
			return GetSourceEndName(source, sourceNameMapper);
		}

	}
}
