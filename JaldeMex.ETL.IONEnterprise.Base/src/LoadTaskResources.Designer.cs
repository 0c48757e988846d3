namespace JaldeMex.ETL.IONEnterprise.Base
{
    /// <summary>
    /// Strongly typed access to the texts in LoadTaskResources.resx (log message formats and captions).
    /// </summary>
    internal static class LoadTaskResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// The cached ResourceManager for the embedded JaldeMex.ETL.IONEnterprise.Base.LoadTaskResources resources.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("JaldeMex.ETL.IONEnterprise.Base.LoadTaskResources", typeof(LoadTaskResources).Assembly);
                }

                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture for lookups through this class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Debug line for one multi-value insert: {0} source ID, {1} quantity ID, {2} number of records.
        /// </summary>
        internal static string InsertDataSummaryLogMessageFormat
        {
            get { return ResourceManager.GetString("InsertDataSummaryLogMessageFormat", Culture); }
        }

        /// <summary>
        /// Debug line written at the end of a run: {0} stored procedure calls, {1} records passed to them.
        /// </summary>
        internal static string LoadDataStatisticsFormatString
        {
            get { return ResourceManager.GetString("LoadDataStatisticsFormatString", Culture); }
        }

        /// <summary>
        /// Caption of the load quantity column on the mapping page.
        /// </summary>
        internal static string LoadQuantityFieldDefaultCaption
        {
            get { return ResourceManager.GetString("LoadQuantityFieldDefaultCaption", Culture); }
        }

        /// <summary>
        /// Caption of the load source column on the mapping page.
        /// </summary>
        internal static string LoadSourceFieldDefaultCaption
        {
            get { return ResourceManager.GetString("LoadSourceFieldDefaultCaption", Culture); }
        }

        /// <summary>
        /// Debug line for one timed operation: {0} operation name, {1} number of timings, {2} the timing results.
        /// </summary>
        internal static string TimerResultsFormatString
        {
            get { return ResourceManager.GetString("TimerResultsFormatString", Culture); }
        }
    }
}
