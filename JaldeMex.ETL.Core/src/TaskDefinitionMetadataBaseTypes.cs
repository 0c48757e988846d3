using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Callback run for each file pair.
    /// </summary>
    public delegate void FileMethod(JaldeMex.ETL.Core.Data.FileSQData fileSQpair);

    public enum CategoryOrdering
    {
        First,
        Middle,
        Last
    }

    public enum DataResourceMetadataLabels
    {
        ID,
        Name,
        Namespace,
        Type
    }

    /// <summary>
    /// Interface that all tasks that deal with time series data files (.dat) must implement.
    /// This allows SKTool to get a list of these files for both PostProcessing and Extraction tasks
    /// so that the appropriate task parameters may be configured to work with these files.
    /// </summary>
    public interface IFileTask
    {
        /// <summary>
        /// This method returns the list of files as JaldeMex.ETL.Core.Data.FileSQData objects.
        /// </summary>
        [System.Obsolete("This method is deprecated for performance reasons. Use the GetFiles overload that returns a dictionary instead.")]
        List<Data.FileSQData> GetFiles(IList<PositionCounter> positionCounters, out List<System.IO.FileInfo> invalidFiles);

        /// <summary>
        /// Keyed by position-counter key. Dictionaries are used so lookups stay fast. Invalid,
        /// unsupported and secondary files are returned separately; secondary files are grouped by
        /// an integer key and then a string key.
        /// </summary>
        System.Collections.Generic.Dictionary<Data.FileSQData, object> GetFiles(System.Collections.Generic.Dictionary<string, PositionCounter> positionCounters, out System.Collections.Generic.Dictionary<System.IO.FileInfo, object> invalidFiles, out System.Collections.Generic.Dictionary<System.IO.FileInfo, object> unsupportedFiles, out System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Data.FileSQData>>> secondaryFiles);

        /// <summary>
        /// Only takes effect when IsNumberOfFilesToExtractEnabled is true.
        /// </summary>
        uint NumberOfFilesToExtract { get; set; }

        bool IsNumberOfFilesToExtractEnabled { get; set; }

        bool IsCallerAllowedToFilterGetFilesResult { get; set; }
    }

    /// <summary>
    /// Tasks must implement one of these interfaces to provide default timezone information for the job
    /// to use those tasks.
    /// </summary>
    public interface IDefaultTimezoneTask
    {
        string DefaultTimeZoneName { get; set; }
    }

    /// <summary>
    /// Flags that may be combined; 3 means both kinds of duplicates are handled.
    /// </summary>
    [System.Flags]
    public enum DuplicateDataHandlingOptions
    {
        None = 0,
        HandlesDuplicatesInSingleEtlRun = 1,
        HandlesDuplicateEtlRuns = 2
    }

    /// <summary>
    /// Used to mark tasks which handles duplicate data.
    /// </summary>
    public interface IDuplicateDataHandling
    {
        DuplicateDataHandlingOptions DuplicateDataHandling { get; }
    }

    /// <summary>
    /// Implemented by tasks to provide information on how an export
    /// Task Definition should be configured to use the supplied Extract Task's data extracted from a job
    /// using information provided by Source-Quantity pairs. Implementers of this interface promise that they
    /// utilize at least one element of the incoming source-quantity pair in their implementation.
    /// </summary>
    public interface IDataResourcePropertyDependendantTask
    {
        bool IsQuantityPropertyMappingEnabled { get; }

        bool IsQuantityIdMappingEnabled { get; }

        bool IsQuantityTypeMappingEnabled { get; }

        bool IsQuantityNamespaceMappingEnabled { get; }

        bool IsSourcePropertyMappingEnabled { get; }

        bool IsSourceIdMappingEnabled { get; }

        bool IsSourceTypeMappingEnabled { get; }

        bool IsSourceNamespaceMappingEnabled { get; }
    }

    public interface IExclusiveDataResourceProvider
    {
        bool IsExclusiveSourceProvider { get; }

        bool IsExclusiveQuantityProvider { get; }
    }

    public interface IGetRecommendedPairsResult
    {
        string GetStatusMessage();
    }

    /// <summary>
    /// Progress state for batched lookup. CurrentPositionIndex moves by StepSize until
    /// IsLookupOperationComplete is set.
    /// </summary>
    public interface IGetRecommendedPairsBatchParameters
    {
        int StepSize { get; set; }
        int CurrentPositionIndex { get; set; }
        bool IsLookupOperationComplete { get; set; }
    }
}
