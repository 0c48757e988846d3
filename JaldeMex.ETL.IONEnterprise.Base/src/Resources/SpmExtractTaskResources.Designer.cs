namespace JaldeMex.ETL.IONEnterprise.Base.Resources
{
    /// <summary>
    /// Strongly typed access to the texts in SpmExtractTaskResources.resx (extract error messages and the position counter key delimiter).
    /// </summary>
    internal static class SpmExtractTaskResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// The cached ResourceManager for the embedded JaldeMex.ETL.IONEnterprise.Base.Resources.SpmExtractTaskResources resources.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("JaldeMex.ETL.IONEnterprise.Base.Resources.SpmExtractTaskResources", typeof(SpmExtractTaskResources).Assembly);
                }

                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture for lookups through this class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Error when a pair has no saved position: {0} source, {1} quantity (fully qualified names).
        /// </summary>
        internal static string PositionCounterValueNotFoundFormat
        {
            get { return ResourceManager.GetString("PositionCounterValueNotFoundFormat", Culture); }
        }

        /// <summary>
        /// Error when a quantity ID is not a number that fits a short: {0} the ID.
        /// </summary>
        internal static string QuantityIdParseError
        {
            get { return ResourceManager.GetString("QuantityIdParseError", Culture); }
        }

        /// <summary>
        /// Error when a source ID is not a number that fits an int: {0} the ID.
        /// </summary>
        internal static string SourceIdParseError
        {
            get { return ResourceManager.GetString("SourceIdParseError", Culture); }
        }

        /// <summary>
        /// Text between the source and the quantity name in a position counter key.
        /// </summary>
        internal static string SPMExtractTaskPositionCounterKeyDelimiter
        {
            get { return ResourceManager.GetString("SPMExtractTaskPositionCounterKeyDelimiter", Culture); }
        }
    }
}
