using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;

using JaldeMex.ETL.Core.Data;
using JaldeMex.ETL.Core.Interfaces;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Subclasses extract data from a file source.
    /// </summary>
    public abstract class FileSQThreadExtractTask : ExtractTask, IFileSQExtractTask, ISourceQuantityTask, ISourceTask, IQuantityTask, IFileSQPositionCounterExtractTask, IFileSQPositionCounterKeyRetriever, IPositionCounterInitializer, ITimestampExtractTask, IFileTask, IPairRecommender, IPairRecommenderBatchLookup
    {
        private const String loc_ExceptionMessage_NoFileInfoFound = "Unexpected casting error in file extract base class. Unable to retrieve file information from task data.";
        private const String loc_ExceptionMessage_ExaminPairsValidationStepFailed = "Could not proceed with the extract routine. A validation step failed prior to the creation of the extract task's worker threads. ";
        private const String loc_ExceptionMsgTag_ExaminePairsFailed = "Details: {0}";

        /// <summary>
        /// The flag that is true is the timestamp given from the source ignores DST.
        /// </summary>
        protected Boolean timstampIgnoresDST;

        /// <summary>
        /// Tells the ETL process that the extract task can read timezone information from the data store.
        /// </summary>
        protected Boolean hasSourceTimeZoneInformation;

        /// <summary>
        /// Tells the ETL process that the timestamp is in UTC time, which is true of most enterprise databases.
        /// </summary>
        protected Boolean hasUTCTime;
        protected Boolean hasAdditionalTimestampsForConversion;
        protected ShoulderManager shoulderManager;

        /// <summary>
        /// Gets or sets the number of files to extract.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual UInt32 NumberOfFilesToExtract
        {
            // The base class reports 0 and ignores the setter, so the limit has effect only in
            // classes that override both.
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the number of files to extract is limited.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual Boolean IsNumberOfFilesToExtractEnabled
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Extracts data from the file referenced by the given pair.
        /// The values inside the pair are populated with this latest extraction.
        /// </summary>
        /// <param name="pair">The file pair to extract a data set from</param>
        protected abstract void ExtractFile(FileSQData pair);

        /// <summary>
        /// Gets the position counter key string.  Normally this is the file name, but subclasses can be more specific using the source/quantity.
        /// </summary>
        /// <param name="file">The file whose position counter key is being extracted.</param>
        /// <returns>The counter key string to reference when extracting the position counter</returns>
        public abstract String GetPositionCounterKey(FileInfo file, DataResource source, DataResource quantity);

        /// <summary>
        /// Gets the string to use to initialize the position counters for this extract task.
        /// </summary>
        /// <returns>the "zero" position counter string.</returns>
        public abstract String GetInitialPositionCounter();

        /// <summary>
        /// Gets all files, sources, and quantities for use by the etl engine, which in this case means all
        /// the files that can be extracted.  The implementation is required to check for updated QS list, validity of files (getting rid of
        /// files with out-of-range timestamps, etc).
        /// </summary>
        /// <param name="positionCounters">The query results for all matching file-specific position counters.</param>
        /// <param name="invalidFiles">An output parameter that contains a collection of files that are invalid in some sense (but not corrupt, which in this case means that the file is unopenable).</param>
        /// <returns>A collection of files with sources/quantities to import.</returns>
        [Obsolete("This method is deprecated. For improved performance, use the GetFiles overload that returns a dictionary instead.")]
        public abstract List<FileSQData> GetFiles(IList<PositionCounter> positionCounters, out List<FileInfo> invalidFiles);

        /// <summary>
        /// Gets a collection of data sources, whether that be by the sheets in an excel document, or perhaps files in a directory.
        /// </summary>
        /// <returns>A collection of data (file) sources</returns>
        public abstract List<DataResource> GetSources();

        /// <summary>
        /// Gets a collection of data quantities, whether that be columns in an excel sheet, or perhaps column headers in a CSV file.
        /// </summary>
        /// <returns>A collection of data (file) quantities</returns>
        public abstract List<DataResource> GetQuantities();

        /// <summary>
        /// Gets a flag indicating whether the caller is allowed to filter the result returned by GetFiles.  If set to false, it will mean basically that we've already
        /// taken the first x number of files, and the position counters that were used to query the files in the FileSQThreadExtractTask derived classes, and we're telling
        /// the caller of that method to not filter the SQData objects.  Useful for extract tasks whose multiple source/quantity pairs reference the same physical file.
        /// </summary>
        [Browsable(false)]
        public virtual Boolean IsCallerAllowedToFilterGetFilesResult
        {
            get
            {
                return isCallerAllowedToFilterGetFilesResult;
            }
            set
            {
                isCallerAllowedToFilterGetFilesResult = value;
            }

        }

        /// <summary>
        /// The default of true lets callers filter GetFiles results. Tasks that map several pairs
        /// to one file set it to false.
        /// </summary>
        protected Boolean isCallerAllowedToFilterGetFilesResult = true;

        /// <summary>
        /// Gets a value indicating whether the recommender is supported or not
        /// </summary>
        [Browsable(false)]
        public virtual Boolean IsRecommendPairsFeatureAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the extract task will perform pair recommendation operations at appchannel
        /// runtime.
        /// </summary>
        [Browsable(false)]
        public virtual Boolean IsRuntimeRecommendPairsSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether pairs batch mode feature is enabled. Since we didn't need to modify contract for IPairRecommender,
        /// and additional interface was defined..IPairRecommenderBatchLookup. By default, batch mode is set to false,
        /// and to enable it classes will need to support the interface and override it.
        /// </summary>
        [Browsable(false)]
        public virtual Boolean IsRecommendPairsBatchModeFeatureEnabled 
        {
            get { return false; }
            // The setter ignores its value. Only an override can turn batch mode on.
            set { } //do nothing
        }

        public virtual List<SQData> GetRecommendedPairsBatch(IGetRecommendedPairsBatchParameters parameters)
        {
            return new List<SQData>();
        }

        /// <summary>
        /// Gets the total number of items available on the system.
        /// </summary>
        /// <returns>Total number of items available on the system.</returns>
        public virtual Int32 GetTotalNumberOfItems()
        {
            return 0;
        }

        /// <summary>
        /// Gets the list of recommended pairs based on the source-quantity combination provided as parameters.
        /// </summary>
        /// <returns>List of <see cref="SQData"/> objects which represent pairs of source and quantity. Represents the recommendations
        /// to bring the user back on track, if they specified an invalid pair.</returns>
        public virtual List<SQData> GetRecommendedPairs()
        {
            return new List<SQData>();
        }

        /// <summary>
        /// Gets the list of recommended pairs based on the source-quantity combination provided as parameters.
        /// </summary>
        /// <returns>Implementation of <see cref="IGetRecommendedPairsResult"/>. Represents the recommendations
        /// to bring the user back on track, if they specified an invalid pair.</returns>
        public virtual IGetRecommendedPairsResult GetRecommendedPairsResult()
        {
            return new GetRecommendedPairsResult();
        }

       /// <summary>
        /// Gets or sets a boolean value indicating whether the extract task can directly obtain time zone information from the source.
        /// </summary>
        [Category("Extract")]
        [Description("Tells the ETL process that the extract task can read timezone information from the data store. If this property is false then timezone is taken from the Mappings tab.")]
        [DisplayName("Can Extract Time Zone")]
        public virtual Boolean HasSourceTimeZoneInformation
        {
            get { return this.hasSourceTimeZoneInformation; }
            set { this.hasSourceTimeZoneInformation = value; }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the file data source's timestamps are in UTC time (like most enterprise databases).
        /// </summary>
        [Category("Extract")]
        [Description("Tells the ETL process that the time in the extraction data store is in UTC. If false, the time is in local time.")]
        [DisplayName("Can Extract UTC time")]
        public virtual Boolean HasUTCTime
        {
            get { return this.hasUTCTime; }
            set { this.hasUTCTime = value; }
        }

        /// <summary>
        /// Gets or sets the boolean value indicating whether timestamps extracted from the underlying data source are Standard time or local.
        /// </summary>
        [Category("Extract")]
        [Description("Tells the ETL process that the local time given ignores DST. Extracted timestamps will always be in Standard time for the given timezone.")]
        [DisplayName("Timestamp Ignores DST")]
        public virtual Boolean TimestampIgnoresDST
        {
            get { return this.timstampIgnoresDST; }
            set { this.timstampIgnoresDST = value; }
        }

        [Browsable(false)]
        public virtual Boolean HasAdditionalTimestampsForConversion
        {
            get { return this.hasAdditionalTimestampsForConversion; }
        }
        

        /// <summary>
        /// A flag to enable interval length discovery. This flag can be set to false when the source does not give timestamps that have times on 
        /// standard reading interval boundaries, but the user wants to force interpolation for the resultant data to be on standard reading interval boundaries. 
        /// In that scenario, the ETL engine will try to discover the interval length and use it for interpolated output timestamps, so the engine can
        /// perform this feature if the source is kind enough to conform to standard reading interval boundaries. But if the user sets this flag to
        /// false, interval length discovery will use the DefaultIntervalLengthMinutes value to interpolate the source to.
        /// </summary>
        [Category("Extract")]
        [Description("Have the ETL engine discover the reading interval automatically from the data.")]
        [DisplayName("Enable Interval Length Discovery")]
        public virtual Boolean EnableIntervalLengthDiscovery
        {
            get { return enableIntervalLengthDiscovery; }
            set { enableIntervalLengthDiscovery = value; }
        }


        protected Boolean enableIntervalLengthDiscovery = true;


        /// <summary>
        /// If enableIntervalLengthDiscovery is true, and the interval length cannot be discovered (i.e. the source's timestamps
        /// are notconforming to standard reading interval boundaries), the input data will hold FIXED CONSTANT 15-minute intervals in timestamps).  If
        /// tIL false, the data is assumed to already be interpolated to lengths specified in this field, and otherwise operates wholly the same way as if
        /// interval discovery was disabled as a result of the enableIntervalLengthDiscovery member (and this property) being both set to false.
        /// </summary>
        [Category("Reading Interval")]
        [Description("The interval to use if the actual interval cannot be determined based on the extracted data, or if the EnableIntervalLengthDiscovery is false.")]
        [DisplayName("Default Interval Length (Minutes)")]
        [Browsable(false)]
        public virtual Int32 DefaultIntervalLengthMinutes
        {
            get { return defaultIntervalLengthMinutes; }
            set { defaultIntervalLengthMinutes = value; }
        }


        /// <summary>
        /// This value of 15 minutes is used when discovery is off or cannot determine the interval.
        /// </summary>
        protected Int32 defaultIntervalLengthMinutes = 15;

        /// <summary>
        /// Assigns a shoulder manager to the file extract class.
        /// </summary>
        public ShoulderManager ShoulderManager
        {
            set { this.shoulderManager = value; }
        }

        #region Optional Pre-Extract Validation Routine

        /// <summary>
        /// Examines the supplied source and quantity pairs prior to the initialization of the extract task's worker threads, with the opportunity for
        /// derived types to provide some central validation to ensure that the current extract task, at least at a high level, supports the given source
        /// and quantity pairs.  At the very least, a derived class should test whether the given pairs are valid (by calling the GetSources() and
        /// the GetQuantities() methods and verifying that each pair element can be matched in both lists).  Another test however that could have
        /// value is that the extract task could examine the pair members' position counters and test the values inside to see if they have valid formats,
        /// which otherwise would manifest itself later on as exceptions in the file stream reading methods, but are easier to resolve when caught
        /// up front in a centralized area.
        /// </summary>
        /// <param name="data">The input task data message that contains the list of <see cref="SQData"/> elements to OPTIONALLY examine.</param>
        /// <param name="errorMessage">An output parameter containing an error message to report in the framework's log files if this method returns false.</param>
        /// <returns>True if all sources/quantity pairs given are "valid", false the pairs do not verify.</returns>
        protected virtual Boolean ExaminePairsPriorToExtract(FileSQTaskData data, out String errorMessage)
        {
            Boolean retVal = true;
            errorMessage = String.Empty;

            return retVal;
        }

        /// <summary>
        /// Performs a "smarter" and more extensive validation of the pairs to import - should the derived class override the
        /// IsExtendedExaminePairsSupported method to return true.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="positionCounterHelper"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        protected virtual Boolean ExaminePairsPriorToExtract(FileSQTaskData data, IPositionCounterTaskHelper positionCounterHelper, out String errorMessage)
        {
            // The extended overload falls back to the simple check unless it is overridden, so
            // enabling IsExtendedExaminePairsSupported alone changes nothing.
            return ExaminePairsPriorToExtract(data, out errorMessage);
        }

        /// <summary>
        /// Should derived classes want to perform an isolated validation routine, the extract task's extract method should be passed the
        /// FileSQTaskData message, which it will then contiune and perform the derived class extended ExaminePairsPriorToExtract
        /// with the additional position counter helper object, if the derived class's IsExtendedExaminePairsSupported also returns true.
        /// </summary>
        /// <returns></returns>
        protected virtual Boolean IsExtendedExaminePairsSupported()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Extract is used at the beginning of the task, after deQueue returns, and is implemented here.
        /// This method will create several threads that will concurrently open and read files.
        /// This code is implemented here because all FileSQThreadExtractTask s use this mechanism for extracting data.
        /// </summary>
        /// <param name="data">The collection of FileSQData type objects that define the list of <source, quantity, files> tuples to extract data from.</param>
        protected sealed override void Extract(TaskData data)
        {
            PrepareForExtract();

            //this class is assuming that we're reading FileSQData objects
            //populate each sq pair's positionCounter member

            for (Int32 i = 0; (i < data.Pairs.Count); i++)
            {
                // Every pair must be a FileSQData. One pair of another type aborts the extract
                // before any counters are checked.
                FileSQData pair = data.Pairs[i] as FileSQData;
                if (pair == null)
                {
                    throw new ApplicationException(loc_ExceptionMessage_NoFileInfoFound);
                }

                //Find the file info object that references the file corresponding to the pair given (in the data input parameter)
                FileInfo file = pair.File;

                //Find the position counter that will then be used to extract the position counter string to pass to the extract task
                String posCounterKey = GetPositionCounterKey(file, data.Pairs[i].Source, data.Pairs[i].Quantity);

                // The ?? operator reuses an existing counter or creates one with the initial
                // value. Pairs with the same key share a single counter object.
                data.Pairs[i].PositionCounter = positionManager[posCounterKey] ?? positionManager.AddPositionCounter(posCounterKey, GetInitialPositionCounter());

                //GetFiles could be releasing linked sq data objects, so be sure to propegate this down to those ones also
                ILinkedFileSQDataProvider provider = data.Pairs[i] as ILinkedFileSQDataProvider;
                if (provider != null)
                {
                    foreach (FileSQData linkedSQData in provider.LinkedFileSQDataObjects)
                    {
                        // Linked objects share the parent's counter instance, so a position update
                        // by one is seen by all of them.
                        linkedSQData.PositionCounter = data.Pairs[i].PositionCounter;
                    }        
                }
                
                
            }

            String examinePairsErrorMsg;
            // If data is not a FileSQTaskData, fileData is null here and goes to the examine
            // methods and the executer unchecked.
            FileSQTaskData fileData = data as FileSQTaskData;
            // Validation runs only after every counter has been assigned, so an override can
            // inspect the pairs' position values.
            Boolean isExamineValid = IsExtendedExaminePairsSupported() ? ExaminePairsPriorToExtract(fileData, positionManager, out examinePairsErrorMsg) : ExaminePairsPriorToExtract(fileData, out examinePairsErrorMsg);
            if (!isExamineValid)
            {
                StringBuilder errMsg = new StringBuilder();
                errMsg.Append(loc_ExceptionMessage_ExaminPairsValidationStepFailed);
                if (!String.IsNullOrEmpty(examinePairsErrorMsg))
                {
                    // The detail is added only when the override supplied a message. Otherwise the
                    // generic failure text stands alone.
                    errMsg.AppendFormat(loc_ExceptionMsgTag_ExaminePairsFailed, examinePairsErrorMsg);
                }

                // Throwing here stops extraction before any worker thread starts. Counters created
                // above stay registered.
                throw new ApplicationException(errMsg.ToString());
            }
                

            FileThreadExecuter fte = new FileThreadExecuter(fileData, new FileMethod(ExtractFile), this);
            fte.ProcessAll();           
        }

        /// <summary>
        /// Called before extraction begins; derived classes may override it to prepare for the extract.
        /// </summary>
        protected virtual void PrepareForExtract()
        {
        }

        /// <summary>
        /// This adapts the older list-based GetFiles. Duplicate files and pairs are collapsed into
        /// dictionary keys, unsupportedFiles is always empty, and secondaryFiles is always null.
        /// </summary>
        public virtual Dictionary<FileSQData, object> GetFiles(Dictionary<String, PositionCounter> positionCounters, out Dictionary<FileInfo, object> invalidFiles, out Dictionary<FileInfo, object> unsupportedFiles, out Dictionary<Int32, Dictionary<String, List<FileSQData>>> secondaryFiles)
        {
            List<FileInfo> invalFiles = new List<FileInfo>();
            // A null positionCounters throws here, because Values is read before GetFiles is
            // called.
            List<FileSQData> fileSQDataCollection = GetFiles(new List<PositionCounter>(positionCounters.Values), out invalFiles);

            unsupportedFiles = new Dictionary<FileInfo, object>();
            secondaryFiles = null;

            //convert the list of bad FileInfo objects into a dictionary for the calling method
            invalidFiles = new Dictionary<FileInfo, object>();
            // A derived GetFiles may null its out list, so null is treated as having no invalid
            // files.
            if (invalFiles != null)
            {
                foreach (FileInfo fi in invalFiles)
                {
                    if (!invalidFiles.ContainsKey(fi))
                    {
                        invalidFiles.Add(fi, null);
                    }
                }
            }

            //convert the list of good FileSQData objects to a dictionary for the calling method
            Dictionary<FileSQData, object> retVal = new Dictionary<FileSQData, object>();
            if (fileSQDataCollection != null)
            {
                foreach (FileSQData sqFile in fileSQDataCollection)
                {
                    // This guards against duplicates in the derived list, which would otherwise
                    // make Add throw.
                    if (!retVal.ContainsKey(sqFile))
                    {
                        retVal.Add(sqFile, null);
                    }
                }
            }

            return retVal;
        }

        public event UpdateStatusEventHandler GetSourcesStatusUpdate;

        protected virtual void UpdateGetSourcesStatus(String status)
        {
            // The null check and the invoke read the event field twice, so an unsubscribe from
            // another thread between them can cause a NullReferenceException.
            if (GetSourcesStatusUpdate != null)
                GetSourcesStatusUpdate(status);
        }

        public event UpdateStatusEventHandler GetQuantitiesStatusUpdate;

        protected virtual void UpdateGetQuantitiesStatus(String status)
        {
            if (GetQuantitiesStatusUpdate != null)
                GetQuantitiesStatusUpdate(status);
        }
    }
}
