/*
 * Writes the task's pair data as a delimited text file and then moves it into the output folder
 * under a name chosen by the configured naming strategy. Load clears the caches, decides from the
 * field list whether a dynamic-header field is present, and writes to a temporary file: an
 * optional header row, then data rows. Without a dynamic field, it writes one row per tuple,
 * either pair by pair or grouped by timestamp through the detailed cache. With a dynamic field, it
 * writes one row per timestamp through the simple cache. The dynamic-field flag and header counter
 * live in instance fields and are only valid after ExamineFieldsPriorToLoad and WriteHeader run
 * within the same Load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.FileLoadV2;
using JaldeMex.ETL.Core.FileNaming;
using JaldeMex.ETL.Core.FileNaming.Interfaces;
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using JaldeMex.ETL.DelimitedFileLoadV2.TypeEditors;

namespace JaldeMex.ETL.DelimitedFileLoadV2
{
    /// <summary>
    /// Delimited-file load task whose name and description come from the resource class; the field
    /// list, delimiter and prefix/suffix settings drive both the header and every data row.
    /// </summary>
    [TaskInfo("TaskName", "TaskDesciption", typeof(DelimitedFileLoadV2Resources))]
    public class DelimitedFileLoadTaskV2 : FileLoadTaskBaseV2
    {
        #region Constants

        /// <summary>
        /// Property-grid category shared by the prefix and suffix settings.
        /// </summary>
        private const string TaskSettingCategoryFileNamingConventionPrefixAndSuffix = "File Naming - Prefix and Suffix";

        /// <summary>
        /// Property-grid category shared by the sorting and timestamp-grouping settings.
        /// </summary>
        private const string TaskSettingCategorySortOptions = "Sorting and Grouping Options";

        #endregion Constants

        #region Data Members

        /// <summary>
        /// Output columns in ordinal order; every header and record writer walks this list from
        /// first to last.
        /// </summary>
        private List<FieldBase> _fields = new List<FieldBase>();
        /// <summary>
        /// Inserted between adjacent fields and also between the expanded headers of a dynamic
        /// field; defaults to a comma.
        /// </summary>
        private String m_Delimiter = ",";
        private String m_FilePrefix = String.Empty;
        /// <summary>
        /// Defaults to true; read directly on the ungrouped path and passed into each cache when
        /// that cache is created.
        /// </summary>
        private bool m_IsSortingEnabled = true;        
        /// <summary>
        /// Reset at the start of each header write and incremented once per dynamic field, so a
        /// second dynamic field can be rejected.
        /// </summary>
        private int _numberOfDynamicHeaders = default(int);
        /// <summary>
        /// Set by CheckForDynamicFields before writing; it selects the dynamic or plain record path
        /// in WritePairDataToFile.
        /// </summary>
        private bool _dynamicHeaderFieldExists;
        private GroupedDataCache _simpleDataCacheByTimestampUtc;
        private GroupedDataCache _pairAndValueDataCacheByTimestampUtc;

        #endregion

        #region Private static

        /// <summary>
        /// Resolved once, when the type is initialised, from the resource class; the Name property
        /// returns this cached string.
        /// </summary>
        private static readonly String loc_TaskName = DelimitedFileLoadV2Resources.TaskName;
        private static readonly String loc_TaskDescription = DelimitedFileLoadV2Resources.TaskDesciption;

        #endregion

        /// <summary>
        /// Instance-level lock object, so it serialises folder creation, name choice and the move
        /// only among Load calls on this same task object.
        /// </summary>
        private object s_Lock = new object();

        #region Public Properties

        /// <summary>
        /// The default integration task name.
        /// </summary>
        public override String Name
        {
            get { return loc_TaskName; }
        }

        /// <summary>
        /// The default integration task description.
        /// </summary>
        public override String Description
        {
            get { return loc_TaskDescription; }
        }

        //Fields
        //These are stored in ordinal order.

        /// <summary>
        /// The definition of data format, including the field reference and ordinal position
        /// </summary>
        [XmlArray("Fields")]
        [Category("File Format")]
        [DisplayName("Field Definition")]
        [Description("Select the fields and the order they are displayed")]
        [Editor(typeof(DelimitedFileFieldEditorV2), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public List<FieldBase> Data
        {
            get { return _fields; }
            // Replaces the whole field list reference rather than copying items into the existing
            // list.
            set { _fields = value; }
        }

        /// <summary>
        /// The character(s) to use as a delimiter in the file.
        /// </summary>
        [Category("File Format")]
        [Description("The character(s) to use as a delimiter in the file.")]
        [DisplayName("Field Delimiter")]
        public string Delimiter
        {
            get { return m_Delimiter; }
            set { m_Delimiter = value; }
        }

        /// <summary>
        /// The prefix to append to the file name.
        /// </summary>
        [Category(TaskSettingCategoryFileNamingConventionPrefixAndSuffix)]                
        [Description("The prefix to add to each generated file's name. Leave blank if none is required.")]
        [DisplayName("File Name Prefix")]
        public string FilePrefix
        {
            get { return m_FilePrefix; }
            set { m_FilePrefix = value; }
        }

        /// <summary>
        /// File containing suffix for the file name
        /// </summary>
        [Category(TaskSettingCategoryFileNamingConventionPrefixAndSuffix)]
        [Description("The suffix to add to each generated file's name. Leave blank if none is required.")]        
        [DisplayName("File Name Suffix")]
        public string FileSuffix { get; set; }

        /// <summary>
        /// Sorting applies per pair on the ungrouped path; for the caches it is fixed at the moment
        /// each cache is first created.
        /// </summary>
        [Category(TaskSettingCategorySortOptions)]
        [DisplayName("Enable Sort by Time Stamp Ascending")]
        [Description("Specifies whether the data for each source/quantity pair is sorted by ascending timestamps. This happens just prior to writing the pair's data to the output file.")]
        public bool IsSortingEnabled
        {
            get
            {
                return m_IsSortingEnabled;
            }
            set
            {
                m_IsSortingEnabled = value;
            }
        }

        /// <summary>
        /// Only consulted when no dynamic field is present; with a dynamic field, rows are always
        /// built per timestamp from the simple cache.
        /// </summary>
        [Category(TaskSettingCategorySortOptions)]
        [DisplayName("Group Data by Time Stamp")]
        [Description("Specifies whether the data in the output files is grouped by timestamp. Set this to true if you want all data for each individual timestamp to appear together.  Set this to False if you want the data to be grouped by source and quantity.")]
        public bool IsGroupAllDataByTimestampEnabled { get; set; }

        #endregion

        #region Load

        /// <summary>
        /// Builds the whole file in a temp location first and only moves it under the lock, so the
        /// destination name is chosen and claimed as late as possible.
        /// </summary>
        protected override void Load(TaskData data)
        {
            // Clears cache contents left from a previous load; reading these properties also
            // creates the caches if they do not exist yet.
            InvalidateDataCaches();

            // Starts empty so the failure log message can still be built when the error happens
            // before a name is chosen.
            var outputFilePath = String.Empty;
            try
            {
                // Must run before writing, because WritePairDataToFile branches on the flag this
                // sets.
                ExamineFieldsPriorToLoad(data);

                // GetTempFileName creates an empty file and returns its path; the writer then
                // overwrites it.
                var tempFilePath = Path.GetTempFileName();

                TextWriter tw = new StreamWriter(tempFilePath);
                try
                {
                    // When the header row is skipped, fields keep whatever
                    // LastKnownZeroBasedStartIndex they had from an earlier write.
                    if (IsWriteHeaderRowEnabled)
                    {
                        WriteHeader(tw, data);
                    }

                    // Null task data yields an empty list here, which produces a file with at most
                    // a header line.
                    var pairs = GetPairs(data);
                    WritePairDataToFile(pairs, tw);
                }
                finally
                {
                    // Closing before the move flushes the content and releases the handle that
                    // would otherwise block File.Move.
                    tw.Close();
                }

                lock (s_Lock)
                {
                    // CreateDirectory is only attempted when the folder is missing; with a custom
                    // strategy the name provider may choose a path elsewhere.
                    if (!Directory.Exists(OutputFolder))
                        Directory.CreateDirectory(OutputFolder);

                    // Any strategy not listed below throws, and the catch logs and rethrows,
                    // leaving no output file.
                    switch (FileNamingStrategy)
                    {
                        // Overwrite 

                        case FileNamingStrategyType.UseFileNameTaskSettingAndOverwrite:
                            {
                                outputFilePath = BuildFileName();
                                // File.Move throws when the destination already exists, so the old
                                // file is removed first to let the overwrite succeed.
                                if (File.Exists(outputFilePath))
                                {
                                    File.Delete(outputFilePath);
                                }

                                break;
                            }

                        // Timestamp with Date - allow time up to the second
                        case FileNamingStrategyType.DateCoded:
                            {
                                // Date-coded names are resolved by the base class helper rather
                                // than by BuildFileName directly.
                                outputFilePath = BuildUniqueDateCodedFileName();
                                break;
                            }

                        case FileNamingStrategyType.UniqueName:
                            {
                                outputFilePath = BuildFileName();
                                // Each BuildFileName call for this strategy produces a fresh GUID,
                                // so the loop simply retries until the path is free.
                                while (File.Exists(outputFilePath))
                                {
                                    outputFilePath = BuildFileName();
                                }

                                break;
                            }

                        case FileNamingStrategyType.Custom:
                            {                                
                                // The returned name is used as the destination path as is; no
                                // folder, prefix or suffix is added here.
                                outputFilePath = RunGenerateCustomFileNameRoutine(); 
                                break;
                            }

                        default:
                            throw new ApplicationException(string.Format("Output Type {0} is not supported.",
                                FileNamingStrategy));
                    }

                    // Moves the finished temp file into place; this is the only step that makes
                    // the output visible under its final name.
                    File.Move(tempFilePath, outputFilePath);
                }
            }
            catch (Exception exc)
            {
                // Failures are logged at debug level and rethrown, so the caller learns that no
                // file was produced.
                LogDebug("Cannot create the output file (" + outputFilePath + ")", exc);
                throw;
            }
        }

        /// <summary>
        /// Chooses which pair collection to write; the result is lazy for pair groups, so the
        /// flattening runs when the writer enumerates it.
        /// </summary>
        private IEnumerable<SQData> GetPairs(TaskData data)
        {
            // Default for null task data: an empty list, so callers can enumerate without a null
            // check.
            IEnumerable<SQData> pairs = new List<SQData>();

            if (data != null)
            {

                //If this data object being loaded is a PairGroupTaskData, then we should operate on the pairs in the pair groups rather
                //than the top level list.  A given pair would either be in the base pair collection or within a pair group's pair collection...but not both.
                //This is by design - because we don't want to load the same pair data more than once!!
                var pairGroupData = data as PairGroupTaskData;
                // A pair-group object with a null PairGroups map falls through to the top-level
                // Pairs collection.
                if (pairGroupData != null && pairGroupData.PairGroups != null)
                {
                    //In the case that we should operate on the pair groups rather than the pair collection directly, combine/flatten
                    //all of the pair groups into a single collection - for simple file output handling.
                    pairs = pairGroupData.PairGroups.Where(pg => pg.Value != null && pg.Value.Pairs != null).SelectMany(pg => pg.Value.Pairs);
                }
                else
                {
                    //Otherwise, we can proceed to load the data using the top-level data collection!
                    pairs = data.Pairs;
                }
            }
            // Groups whose value or Pairs list is null were filtered out, so the flattened
            // sequence never yields a null list.
            return pairs;
        }

        /// <summary>
        /// The getters create missing caches, so after this call both caches exist and are empty.
        /// </summary>
        private void InvalidateDataCaches()
        {
            if (SimpleDataCacheByTimestampUtc != null)
            {
                SimpleDataCacheByTimestampUtc.InvalidateCache();
            }

            if (AllDataByTimestampUtcCache != null)
            {
                AllDataByTimestampUtcCache.InvalidateCache();
            }
        }

        /// <summary>
        /// Builds the parameter set for the file name provider and turns any failure into an
        /// exception carrying the provider's message when one exists.
        /// </summary>
        protected virtual string RunGenerateCustomFileNameRoutine()
        {            
            // Stops before any provider call when the base class reports the naming feature as
            // off.
            if (!IsFileNameProviderFeatureEnabled)
            {
                throw new ApplicationException("File name generation feature is not available");
            }
            
            // The creation time is UTC, unlike the date-coded strategy in BuildFileName, which
            // formats local time.
            IDictionary<string, object> rawParameters = new Dictionary<string, object>
            {
                {GetFileNameParameterNames.FileCreationTimestamp, DateTime.UtcNow},
                {GetFileNameParameterNames.DirectoryPath, OutputFolder},
                {GetFileNameParameterNames.DateTimeFormatString, TimeStampFormat},
                {GetFileNameParameterNames.FileExtension, FileNameExtension}
            };
            
            GetFileNameParameters parameters = new GetFileNameParameters(rawParameters);

            var result = GetFileName(parameters);

            if(result == null || !result.WasOperationSuccessful)
            {
                // The detail text is added only for a non-null failed result with a non-empty
                // message; a null result gives the bare message.
                var detailMessage = (result != null && !result.WasOperationSuccessful &&
                                     !string.IsNullOrEmpty(result.ErrorMessage))
                    ? string.Format("Details: [{0}]", result.ErrorMessage)
                    : string.Empty;

                throw new ApplicationException(string.Format("Could not generate an output file name using the custom naming convention. {0}",
                    detailMessage));
            }

            return result.FileName;
        }

        /// <summary>
        /// Delegates to CustomFileNameProvider, so overriding that property changes the naming
        /// without touching this method.
        /// </summary>
        public override IGetFileNameResult GetFileName(IGetFileNameParameters parameters)
        {
            var provider = CustomFileNameProvider;

            if (provider == null)
            {
                throw new ApplicationException("Could not generate an output file name using the custom naming convention. This task returned a null file name provider object.");
            }

            return provider.GetFileName(parameters);
        }

        /// <summary>
        /// Used both as the last part of BuildFileName and as the extension parameter passed to the
        /// custom provider.
        /// </summary>
        public override string FileNameExtension { get; set; }

        /// <summary>
        /// Hidden from serialisation and the property grid; each read creates a new timestamp
        /// naming convention configured for the file creation time.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual IFileNameProvider CustomFileNameProvider
        {
            get
            {
                var naming = new SingleTimestampFileNamingConvention(SingleTimestampFileNamingConvention.FileNamingOptions.SingleTimestampRepresentingFileCreationTime);
                return naming;
            }
        }

        /// <summary>
        /// Lazily created cache in its simple layout, used only by the dynamic-field path; the
        /// setter can inject a different cache.
        /// </summary>
        protected GroupedDataCache SimpleDataCacheByTimestampUtc
        {
            get
            {
                if (_simpleDataCacheByTimestampUtc == null)
                {
                    _simpleDataCacheByTimestampUtc = new GroupedDataCache(useSimpleDataStructure: true, isSortEnabled: IsSortingEnabled);
                }

                return _simpleDataCacheByTimestampUtc;
            }
            set { _simpleDataCacheByTimestampUtc = value; }
        }

        /// <summary>
        /// Lazily created cache in its detailed layout that keeps source, quantity and record
        /// together; used when grouping by timestamp.
        /// </summary>
        protected GroupedDataCache AllDataByTimestampUtcCache
        {
            get
            {
                if(_pairAndValueDataCacheByTimestampUtc == null)
                {
                    _pairAndValueDataCacheByTimestampUtc = new GroupedDataCache(useSimpleDataStructure: false, isSortEnabled: IsSortingEnabled);
                }

                return _pairAndValueDataCacheByTimestampUtc;
            }
            set { _pairAndValueDataCacheByTimestampUtc = value; }
        }

        /// <summary>
        /// WritePairDataToFile will determine whether to provide dynamic fields for selecting and writing out tuple data.  For example,
        /// return the name of each source where they are found in a collection.
        /// </summary>
        /// <param name="pairs">collection of pairs to write out.</param>
        /// <param name="tw">writer for the output file.</param>
        protected virtual void WritePairDataToFile(IEnumerable<SQData> pairs, TextWriter tw)
        {
            // The flag reflects the field list as examined at the start of this Load.
            if (!_dynamicHeaderFieldExists)
            {
                WritePairData(pairs, tw);
            }
            else
            {
                WritePairDataWithDynamicFields(pairs, tw);
            }
        }

        private void WritePairData(IEnumerable<SQData> pairs, TextWriter tw)
        {
            if (IsGroupAllDataByTimestampEnabled)
            {
                // Fills the detailed cache from all pairs, so the whole data set is held in memory
                // before the first row is written.
                AllDataByTimestampUtcCache.PopulateCacheFromData(pairs);

                var enumerator = AllDataByTimestampUtcCache.GetEnumeratorForActiveDetailedCache();
                // A null enumerator is treated as no data rather than an error.
                while (enumerator != null && enumerator.MoveNext())
                {
                    var timestampUtc = enumerator.Current.Key;
                    var srcQtyAndTupleList = enumerator.Current.Value;

                    // Timestamps whose entry list is null, and null entries within a list, are
                    // skipped without writing a row.
                    if (srcQtyAndTupleList == null)
                        continue;

                    foreach (var srcQtyAndTuple in srcQtyAndTupleList)
                    {
                        if (srcQtyAndTuple == null)
                            continue;

                        // A temporary SQData is rebuilt from the cached source and quantity so the
                        // same record writer as the ungrouped path can be reused.
                        WriteDataRecord(tw,
                            new SQData(srcQtyAndTuple.Source, srcQtyAndTuple.Quantity),
                            srcQtyAndTuple.DataRecord);
                    }
                }
            }
            else
            {
                // Rows are written pair by pair, so all tuples for one source/quantity stay
                // contiguous in the file.
                foreach (SQData pair in pairs)
                {
                    //Sort the data by increasing timestamps (useful if the source returned records out of order, for example)
                    if (IsSortingEnabled)
                    {
                        // Sorts the pair's tuple list in place with the tuple type's default
                        // comparison, so the caller's data is left reordered after the load.
                        pair.Tuples.Sort();
                    }

                    foreach (var tuple in pair.Tuples)
                    {
                        WriteDataRecord(tw, pair, tuple);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row per timestamp; the values list for that timestamp is handed to the
        /// dynamic field to render.
        /// </summary>
        private void WritePairDataWithDynamicFields(IEnumerable<SQData> pairs, TextWriter tw)
        {
            // Like the detailed cache, this cache is created on first use when none has been
            // assigned.
            SimpleDataCacheByTimestampUtc.PopulateCacheFromData(pairs);

            // As with the detailed path, a null enumerator ends the loop without writing rows.
            var enumerator = SimpleDataCacheByTimestampUtc.GetEnumeratorForActiveSimpleCache();

            while (enumerator != null && enumerator.MoveNext())
            {
                var timestampUtc = enumerator.Current.Key;
                var values = enumerator.Current.Value;

                WriteDataRecordWithDynamicFields(tw, timestampUtc, values);
            }
        }

        /// <summary>
        /// Virtual hook run once per load before any writing; the base version only detects dynamic
        /// fields.
        /// </summary>
        protected virtual void ExamineFieldsPriorToLoad(TaskData data)
        {
            CheckForDynamicFields(data);
        }

        protected virtual void CheckForDynamicFields(TaskData data)
        {
            // Cleared on every call so a flag from an earlier load cannot carry over when fields
            // change.
            _dynamicHeaderFieldExists = false;

            // With null data or a null field list, the plain record path is used.
            if (data != null && _fields != null)
            {
                foreach (var field in _fields)
                {
                    if (IsFieldDynamic(field))
                    {
                        _dynamicHeaderFieldExists = true;
                        // One dynamic field is enough to switch paths; a second is only rejected
                        // later, while the header is written.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Null fields count as not dynamic.
        /// </summary>
        protected virtual bool IsFieldDynamic(FieldBase field)
        {
            var isHeaderDynamic = false;

            if (field != null)
            {
                isHeaderDynamic = field.IsHeaderNameDynamic;
            }

            return isHeaderDynamic;
        }

        /// <summary>
        /// Builds the whole header line in memory and writes it once; dynamic fields expand into
        /// one header per pair.
        /// </summary>
        protected virtual void WriteHeader(TextWriter tw, TaskData data)
        {
            var headerBuilder = new StringBuilder();
            var isFirstItem = true;

            // Reset here because WriteHeaderItemsForDynamicField counts dynamic fields per header
            // write.
            _numberOfDynamicHeaders = 0;

            var appendDelimiterForFirstDynamicHeader = false;

            // Counts fields, not output columns, so a dynamic field that expands into several
            // headers still advances this by one.
            var colIndex = 0;

            foreach (var field in _fields)
            {
                // True only for the first field in the list; every later field gets a delimiter
                // appended before its header.
                appendDelimiterForFirstDynamicHeader = false;

                if (isFirstItem)
                {
                    isFirstItem = false;
                    appendDelimiterForFirstDynamicHeader = true;
                }
                else
                {
                    headerBuilder.Append(m_Delimiter);
                }

                if (IsFieldDynamic(field))
                {
                    // The delimiter for this field is already in the builder; the helper adds
                    // delimiters only between the expanded headers.
                    WriteHeaderItemsForDynamicField(headerBuilder, field, data, appendDelimiterForFirstDynamicHeader);
                }
                else
                {
                    headerBuilder.Append(field.Header);
                }

                // Records the field's position in the field list, not its position in the expanded
                // header; for fields A, dynamic, B with three pairs, B gets 2 although it is the
                // fifth header.
                field.LastKnownZeroBasedStartIndex = colIndex;
                colIndex++;
            }
            tw.WriteLine(headerBuilder.ToString());
        }

        /// <summary>
        /// Appends one header per non-null pair of data.Pairs, read directly from the top-level
        /// collection rather than through GetPairs.
        /// </summary>
        protected virtual void WriteHeaderItemsForDynamicField(StringBuilder sb, FieldBase field, TaskData data, bool appendDelimiterForFirstDynamicHeader)
        {
            // Counted before the null checks, so even a dynamic field that produces no headers
            // counts toward the limit of one.
            _numberOfDynamicHeaders++;

            /*
             * Note:
             *   The implementation of building the dynamic fields relies on relative column position so we cannot allow > 1 dynamic 
             *   field to be selected for ouput
             *   because at the time of evaluation, we do not have context on which column index we are dealing with.
             */
            if (_numberOfDynamicHeaders > 1)
            {
                // Thrown from inside WriteHeader, so the load fails before any data row is
                // written.
                throw new ApplicationException("Found more than one dynamic header field. There can be at most one dynamic header field.");
            }

            // With no pairs, the dynamic field adds nothing after its leading delimiter.
            if (data != null && data.Pairs != null && field != null && field.IsHeaderNameDynamic)
            {
                var pairIdx = 0;

                foreach (var pair in data.Pairs)
                {
                    if (pair == null)
                        continue;

                    // Counts only non-null pairs, so for pairs p1, null, p2 the result is "h1,h2"
                    // with a comma delimiter.
                    pairIdx++;

                    var headerValue = field.GetDynamicFieldHeaderName(pair);

                    if (pairIdx > 1)
                    {
                        sb.Append(m_Delimiter);
                    }

                    sb.Append(headerValue);
                }
            }
        }

        /// <summary>
        /// Builds one row for one tuple: each field is converted with the pair and tuple,
        /// optionally wrapped in its surround text.
        /// </summary>
        protected virtual void WriteDataRecord(TextWriter tw, SQData pair, TVTuple tuple)
        {
            StringBuilder sb = new StringBuilder();
            var isFirstItem = true;
            foreach (var field in _fields)
            {
                if (isFirstItem)
                {
                    isFirstItem = false;
                }
                else
                {
                    sb.Append(m_Delimiter);
                }

                // Surround text is applied only when the field exists and has the option enabled.
                var surroundWithFieldDelimiters = (field != null && field.IsSurroundFieldValuesEnabled);

                if (surroundWithFieldDelimiters)
                {
                    sb.Append(field.SurroundFieldStartText);
                }

                // No escaping is done here; the converter's output is appended as returned,
                // delimiters included.
                sb.Append(FileElementToStringVisitor.ConvertFileElementToString(field, pair, tuple));

                if (surroundWithFieldDelimiters)
                {
                    sb.Append(field.SurroundFieldEndText);
                }
            }

            tw.WriteLine(sb.ToString());
        }

        /// <summary>
        /// Builds one row for one timestamp: the dynamic field receives the timestamp and the
        /// per-pair values, and the other fields receive no record context.
        /// </summary>
        protected virtual void WriteDataRecordWithDynamicFields(TextWriter tw, DateTime timestampUtc, List<double?> values)
        {
            StringBuilder sb = new StringBuilder();

            var isFirstItem = true;
            foreach (var field in _fields)
            {
                if (isFirstItem)
                {
                    isFirstItem = false;
                }
                else
                {
                    sb.Append(m_Delimiter);
                }

                // Dynamic output is never wrapped in surround text; only the fixed fields below
                // are.
                if (IsFieldDynamic(field))
                {
                    sb.Append(FileElementToStringVisitor.ConvertFileElementToString(field, timestampUtc, values));
                }
                else
                {
                    var surroundWithFieldDelimiters = (field != null && field.IsSurroundFieldValuesEnabled);
                    if (surroundWithFieldDelimiters)
                    {
                        sb.Append(field.SurroundFieldStartText);
                    }

                    // Fixed fields are converted from the field alone, so every row of the dynamic
                    // layout repeats the same value for them.
                    sb.Append(FileElementToStringVisitor.ConvertFileElementToString(field));

                    if (surroundWithFieldDelimiters)
                    {
                        sb.Append(field.SurroundFieldEndText);
                    }
                }
            }

            tw.WriteLine(sb.ToString());
        }

        #endregion

        #region BuildFileName

        /// <summary>
        /// Builds a full path by plain concatenation: folder, prefix, sanitised base name, suffix,
        /// a dot and the extension.
        /// </summary>
        protected override string BuildFileName()
        {
            string fileName;
            switch (FileNamingStrategy)
            {
                // GUID
                case FileNamingStrategyType.UniqueName:
                    {
                        // A new GUID on each call, which the unique-name loop in Load relies on to
                        // find a free name.
                        fileName = System.Guid.NewGuid().ToString();
                        break;
                    }

                // Timestamp
                case FileNamingStrategyType.DateCoded:
                    {
                        // Local time formatted with TimeStampFormat; two calls within the format's
                        // resolution yield the same name.
                        fileName = DateTime.Now.ToString(TimeStampFormat);
                        break;
                    }

                // Overwrite
                case FileNamingStrategyType.UseFileNameTaskSettingAndOverwrite:
                    {
                        // The configured file name from the base class, reused on every load.
                        fileName = base.FileName;
                        break;
                    }

                // Invalid enum specified
                default:
                    {
                        // The custom strategy also lands here, because Load resolves custom names
                        // through RunGenerateCustomFileNameRoutine instead.
                        throw new ApplicationException("Unknown FileOutputType: " + FileNamingStrategy);
                    }

            }

            // Set up the StringBuilder to accumulate the file name
            StringBuilder sb = new StringBuilder();

            // Nothing adds a separator, so OutputFolder needs its trailing separator: "C:\out\"
            // with prefix "rpt_", name "a", suffix "_x" and extension "csv" gives
            // "C:\out\rpt_a_x.csv".
            sb.Append(OutputFolder);
            sb.Append(FilePrefix);
            sb.Append(SanitizeFileName(fileName));
            sb.Append(FileSuffix);
            sb.Append(".");
            // Only the base name is sanitised; the prefix, suffix and extension are appended as
            // configured.
            sb.Append(FileNameExtension);

            return sb.ToString();
        }

        #endregion

    }
}
