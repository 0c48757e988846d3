namespace JaldeMex.ETL.PseProviderExtractTask
{
    #region Using Directives
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using JaldeMex.ETL.Core;
    #endregion

    /// <summary>
    /// Defines the behavior for an object that stores the pairs discovered during
    /// a PSE discovery operation.  Exposed as a separate interface
    /// because PSE uses the internal container objects for its discovery processing
    /// but a different object when devices are explicitly specified.
    /// </summary>
    public interface IDataResourcePairsDiscoveryResultsProvider
    {
        /// <summary>
        /// If a collection of SQ objects with the required data exist, return the list.
        /// Otherwise return null.
        /// Mostly exists to allow InENGINE discovery to not take the overhead of 
        /// building SQ object for every discovered device or topic unless actually
        /// needed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This class is intended to encapsulate a collection that is later returned as the results of a GetRecommendedPairs operation. The signature of that operation's method comes from ETL core classes so we cannot change that part at this time/in this location.  Switching to Collection<SQData> would required making an additional conversion before the pairs discovery operation of PSE extract could complete. It is important for performance reasons to avoid any non-essential conversions during the discovery operation.")]
        List<SQData> DiscoveredPairs { get; }
    }
}
