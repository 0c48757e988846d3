using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Used to define what extractions look like.
    /// </summary>
    public abstract class SQThreadExtractTaskBase : ExtractTask, ISourceQuantityExtractTask, IPositionCounterExtractTask, ISourceQuantityPositionCounterKeyRetriever, IPositionCounterInitializer, ITimestampExtractTask, IPipelineOverrideExtractTask
    {
        #region Fields, Properties and Events

        /// <summary>
        /// Whether the extracted local time ignores DST and is always in Standard time.
        /// </summary>
        protected bool timstampIgnoresDST = false;

        /// <summary>
        /// This value depends on the extract routine.  If true the extracted timezone will be used to correct the timestamp to UTC time.  If false the value has to come from the Mappings window.
        /// </summary>
		protected bool hasSourceTimeZoneInformation = false;

        /// <summary>
        /// This value depends on the extract routine.  If true the timestamp is in UTC time and no conversion will be applied.  If false the extracted timestamp will be in the local time.
        /// </summary>
        protected bool hasUTCTime = false;

        /// <summary>
        /// This value depends on the cabiliites of the extract routine.  If true, the extract() method will be responsible for adding the
        /// SourceTimeZone and TimestampUTC to the SQData objects.
        /// If false, the ETL will be responsible for converting the timestamp portion of the SQData object to it's UTC equivalent.
        /// </summary>
		protected bool hasAdditionalTimestampsForConversion = false;

        /// <summary>
        /// Whether the task should automatically (EnableIntervalLengthDiscovery == true),
        /// or via a static setting (EnableIntervalLengthDiscovery == false) set the reading interval lengths.
        /// </summary>
		protected bool enableIntervalLengthDiscovery = true;

        /// <summary>
        /// The interval to use if the ETL engine cannot determine the reading interval from the data.
        /// Or if the EnableIntervalLengthDiscovery != true.
        /// </summary>
		protected int defaultIntervalLengthMinutes = 15;

        /// <summary>
        /// Determines if the pipeline override should be enabled for the task.
        /// If true, the ETL Engine breaks up the list of source quantity pairs into N groups,
        /// where N = the configurable pipeline size.  If false, the ETL Engine uses the default pipeline
        /// behavior where all source quantity pairs are processed N times per job run.
        /// </summary>
        protected bool isPipelineOverrideEnabled = false;

        /// <summary>
        /// This fires an event to allow the status of the task to be shown to the user. Subscribers can 
        /// show the status in anyway they chose.
        /// </summary>
        public event UpdateStatusEventHandler GetSourcesStatusUpdate;

        /// <summary>
        /// This fires an event to allow the status of the task to be shown to the user. Subscribers can 
        /// show the status in anyway they chose.
        /// </summary>
        public event UpdateStatusEventHandler GetQuantitiesStatusUpdate;

        /// <summary>
		/// The hasSourceTimeZoneInformation property tells the ETL process that timezone information comes from the extraction datastore.
		/// If this property is false then timezone is taken from the Mappings tab. 
		/// </summary>
		[System.ComponentModel.Category("Extract")]
		[System.ComponentModel.Description("Tells the ETL process that timezone information comes from the extraction datastore. If this property is false then timezone is taken from the Mappings tab.")]
		[System.ComponentModel.DisplayName("Can Extract Time Zone")]
		public virtual bool HasSourceTimeZoneInformation
		{
			get
			{
				// When false, the time zone comes from the Mappings tab rather than from the
				// extracted data.
				return hasSourceTimeZoneInformation;
			}
			set
			{
				hasSourceTimeZoneInformation = value;
			}
		}

		/// <summary>
		/// The hasUTCTime property tells the ETL process that the time in the extraction datastore is in UTC or if it is in local time.
		/// </summary>
        [System.ComponentModel.Category("Extract")]
        [System.ComponentModel.Description("Tells the ETL process that the time in the extraction datastore is in UTC. If false, the time is in local time.")]
        [System.ComponentModel.DisplayName("Can Extract UTC time")]
        public virtual bool HasUTCTime
		{
			get
			{
				// When true, extracted timestamps are taken as UTC and no conversion is applied.
				return hasUTCTime;
			}
			set
			{
				hasUTCTime = value;
			}
		}
		
		/// <summary>
		/// The hasAdditionalTimestampsForConversion property tells the ETL process that timezone information must be taken from the SourceTimeZone in the SQData object.
		/// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool HasAdditionalTimestampsForConversion
		{
			get
			{
				// Read-only from outside; only a derived extract routine can set the field to say
				// it fills SourceTimeZone and TimestampUTC itself.
				return hasAdditionalTimestampsForConversion;
			}
		}

		/// <summary>
        /// The TimestampIgnoresDST property tells the ETL process that the local time given ignores DST.
        /// Extracted timestamps will always be in Standard time for the given timezone.
		/// </summary>
		[System.ComponentModel.Category("Extract")]
        [System.ComponentModel.Description("Tells the ETL process that the local time given ignores DST.  Extracted timestamps will always be in Standard time for the given timezone.")]
		[System.ComponentModel.DisplayName("Timestamp Ignores DST")]
		public virtual bool TimestampIgnoresDST
		{
			get
			{
				// When true, local timestamps are read as Standard time all year, so no DST shift
				// is applied.
				return timstampIgnoresDST;
			}
			set
			{
				timstampIgnoresDST = value;
			}
		}
		
	    /// <summary>
        /// Whether the task should automatically (EnableIntervalLengthDiscovery == true), or via a static setting (EnableIntervalLengthDiscovery == false) set
        /// the reading interval lengths.
	    /// </summary>
        [System.ComponentModel.Category("Reading Interval")]
        [System.ComponentModel.Description("Have the extract task determine the reading interval for each pair based on each pair's data.")]
        [System.ComponentModel.DisplayName("Interval Length Discovery")]
        public virtual bool EnableIntervalLengthDiscovery
		{
			get
			{
				// When false, every pair uses DefaultIntervalLengthMinutes instead of an interval
				// found from its data.
				return enableIntervalLengthDiscovery;
			}
			set
			{
				enableIntervalLengthDiscovery = value;
			}
		}
	
		/// <summary>
        /// The interval (in minutes) to use if the actual interval cannot be determined based on the extracted data,
        /// or if the EnableIntervalLengthDiscovery is false.
		/// </summary>
        [System.ComponentModel.Category("Reading Interval")]
        [System.ComponentModel.Description("The interval (in minutes) to use if the actual interval cannot be determined based on the extracted data, or if the EnableIntervalLengthDiscovery is false.")]
        [System.ComponentModel.DisplayName("Default Interval Length")]
		[System.ComponentModel.Browsable(false)]
        public virtual int DefaultIntervalLengthMinutes
		{
			get
			{
				// Fallback interval in minutes, 15 by default; also used when discovery is on but
				// the data gives no interval.
				return defaultIntervalLengthMinutes;
			}
			set
			{
				defaultIntervalLengthMinutes=value;
			}
		}

        /// <summary>
        /// Causes the ETL Engine to change the behavior of the pipeline feature.
        /// If the pipeline override is enabled, the ETL Engine breaks up the list of
        /// source quantity pairs into N groups, where N = the configurable pipeline size.  If the
        /// pipeline override is disabled, the ETL Engine uses the default pipeline
        /// behavior where all source quantity pairs are processed N times per job run.
        /// </summary>
        [System.ComponentModel.Category("Extract")]
        [System.ComponentModel.Description("Causes the ETL Engine to change the behavior of the pipeline feature. If the pipeline override is enabled, the ETL Engine breaks up the list of source quantity pairs into N groups, where N = the configurable pipeline size.  If the pipeline override is disabled, the ETL Engine uses the default pipeline behavior where all source quantity pairs are processed N times per job run.")]
        [System.ComponentModel.DisplayName("Override the Default ETL Pipeline Behavior")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsPipelineOverrideEnabled
        {
            get
            {
                // When true, pairs are split into N groups for the pipeline; when false, all pairs
                // run N times per job.
                return isPipelineOverrideEnabled;
            }
            set
            {
                isPipelineOverrideEnabled = value;
            }
        }
        #endregion

        #region Empty Virtual Methods

        /// <summary>
        /// Allows the ETL Client project to prepare for an extraction. As the ETL Engine executes tasks linearly, any 
        /// expensive initialization or housekeeping can be done here.
        /// </summary>
        protected virtual void PrepareForExtract()
        { }
        #endregion
        #region Virtual Methods

        /// <summary>
        /// Populate metadata dictionary if the task implements the IResourceMetadataDictionaryPopulator interface.
        /// </summary>
        /// <param name="data"></param>
        protected void CheckForMetadataPopulator(TaskData data)
        {
            // The cast yields null when the task does not implement the populator interface, so
            // the step is optional and silent for such tasks.
            IResourceMetadataDictionaryPopulator retriever = this as IResourceMetadataDictionaryPopulator;
            if (retriever != null)
            {
                // A failed metadata lookup is only logged as a warning; extraction continues
                // without it.
                if (!retriever.PopulateDataResourceMetaData(data))
                {
                    LogWarn("Failed to retrieve metadata in extract task.");
                }
            }
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Called by the GetSources method. Calls any listeners about status to be displayed on the gui
        /// </summary>
        /// <param name="status"></param>
        protected virtual void UpdateGetSourcesStatus(string status)
        {
            // Raising an event with no subscribers would throw, so the null check lets tasks
            // report status without any GUI attached.
            if (GetSourcesStatusUpdate != null)
            {
                GetSourcesStatusUpdate(status);
            }
        }

        /// <summary>
        /// Called by the GetQuantities method. Calls any listeners about status to be displayed on the gui
        /// </summary>
        /// <param name="status"></param>
        protected virtual void UpdateGetQuantitiesStatus(string status)
        {
            // Same guard as for sources: with no subscriber the status update is simply dropped.
            if (GetQuantitiesStatusUpdate != null)
            {
                GetQuantitiesStatusUpdate(status);
            }
        }

        #endregion
        #region Abstract Methods

        #region ISourceQuantityPositionCounterKeyRetriever Implementation

        /// <summary>
        /// Places the Source entity and Quantity entity under the same PositionCounter entry. The pair is uniquely identified by the position counter key.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public abstract string GetPositionCounterKey(DataResource source, DataResource quantity);

        #endregion

        #region IPositionCounterInitializer Implementation

        /// <summary>
        /// This value depends on the extraction routine. Determines where and how extraction should begin.
        /// </summary>
        /// <returns></returns>
        public abstract string GetInitialPositionCounter();
        #endregion

        #region ISourceQuantityExtractTask Implementation

        /// <summary>
        /// This value depends on the extraction routine. Determines where we get our items for extraction.
        /// </summary>
        /// <returns></returns>
        public abstract List<DataResource> GetSources();

        /// <summary>
        /// This value depends on the extraction routine. Determines where we get our items for extraction.
        /// </summary>
        /// <returns></returns>
        public abstract List<DataResource> GetQuantities();
        #endregion
        #endregion
    }
}
