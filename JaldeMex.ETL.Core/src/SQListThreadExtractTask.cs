using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Another abstract base class to define the threading between distinct pairs or with the pairs in a grouping.
    /// </summary>
    public abstract class SQListThreadExtractTask : SQThreadExtractTaskBase, ISQThreadingModeConfigurable, IPairsGroupPositionCounterKeyProvider, IPairRecommender, IPairRecommenderBatchLookup
    {
        #region fields and constants

        /// <summary>
        /// Constant string containing the exception error message string for extract tasks that encounter a null pair/pairs group object.
        /// </summary>
        private const String loc_ExceptionMessage_NullPairsGroup = "Null pairs group object encountered in the Extract method.";

        /// <summary>
        /// Constant string containing the exception error message string for extract tasks that encounter a null PairsGroupTaskData object.
        /// </summary>
        private const String loc_ExceptionMessage_NullPairsGroupTaskData = "Null PairsGroupTaskData object encountered in the Extract method.";

        /// <summary>
        /// Field containing the threading way to do extraction, whether it's one pair per thread, or multiple pairs per thread.
        /// </summary>
        private SQThreadingMode m_ThreadingMode;
        #endregion

        /// <summary>
        /// Splits the pairs to import into named groups.
        /// </summary>
        public abstract Dictionary<String, SQPairsGroup> SplitPairsIntoGroups(List<SQData> pairsToImport);

        /// <summary>
        /// Derived classes implement this method to extract data from the source file/database/url endpoint.  Data is read in and stored in the tuple list.
        /// </summary>
        /// <param name="pair">The data record to populate.  On entry, the members Source, Quantity, and Identifier are defined.  They
        /// are useful for doing database lookups.  Data must be stored inside the tuple list.</param>
        protected abstract void ExtractSourceQuantity(SQData pair);

        /// <summary>
        /// The required implementation for SQListThreadExecuter methods.  This method is invoked with data at the group level, instead of 
        /// the pair level.  Abstract method because subclasses must implement it.
        /// </summary>
        /// <param name="pairs">The sq pair objects whose quantity will be extracted.</param>
        protected abstract void ExtractSourceQuantities(SQPairsGroup pairs);

        /// <summary>
        /// Gets the position counter key for the given pairs group.
        /// </summary>
        /// <param name="pairsGroup"></param>
        /// <returns></returns>
        public abstract String GetPositionCounterKey(SQPairsGroup pairsGroup);



        /// <summary>
        /// Gets or sets the threading mode that the extract will utilize in the extraction routine.  SingleSQPairPerThread indicates
        /// each extract thread will focus on a single SourceQuantity pair, while MultipleSQPairsPerThread indicates that each
        /// extract thread will focus on a group of SQ pairs.  
        /// </summary>
        public virtual SQThreadingMode ThreadingMode
        {
            get { return m_ThreadingMode; }
            set { m_ThreadingMode = value; }
        }

        /// <summary>
        /// Extracts the data for by the pair objects contained inside the PairsGroupTaskData object.
        /// </summary>
        /// <param name="data">The PaisGroupTaskData object that contains the collection of <see cref="SQPairsGroup"/> objects.  Each SQPairsGroup object
        /// represents a group of pairs to extract, organized in a way that makes sense of the extract task using it.</param>
        protected sealed override void Extract(TaskData data)
        {
            // PrepareForExtract runs before the data is type-checked, so it also runs for messages
            // that are then rejected.
            PrepareForExtract();
            PairGroupTaskData pairgroupTaskData = data as PairGroupTaskData;
            if (pairgroupTaskData == null)
            {
                // A message that is not a PairGroupTaskData aborts the whole extract instead of
                // being skipped.
                throw new ApplicationException(loc_ExceptionMessage_NullPairsGroupTaskData);
            }
            
            //iterate through the pair groups given to us
            foreach (KeyValuePair<String, SQPairsGroup> parGroup in pairgroupTaskData.PairGroups)
            {
                SQPairsGroup pairs = parGroup.Value;
                if (pairs == null)
                {
                    // One null group aborts the run. Counters for groups earlier in the dictionary
                    // may already have been created by then.
                    throw new ApplicationException(loc_ExceptionMessage_NullPairsGroup);
                }

                // Each group gets its own counter, keyed by GetPositionCounterKey(group). Each
                // member pair then gets a separate counter, keyed by source and quantity.
                String posCtrKey = GetPositionCounterKey(pairs);

                // A missing counter is created with the initial value and registered, so the first
                // run for a new key starts from the "zero" position.
                PositionCounter posCtr = positionManager[posCtrKey];
                if (posCtr == null)
                {
                    //need to initialize the position counter
                    posCtr = positionManager.AddPositionCounter(posCtrKey, GetInitialPositionCounter());
                }

                pairs.PositionCounter = posCtr;

                List<SQData> sqPairs = pairs.Pairs;
                for (Int32 i = 0; (i < sqPairs.Count); i++)
                {
                    // This is the source/quantity overload, which is different from the
                    // group-level key above. The group counter and the pair counters are tracked
                    // separately.
                    String posCounterKey = GetPositionCounterKey(sqPairs[i].Source, sqPairs[i].Quantity);
                    posCtr = positionManager[posCounterKey];
                    if (posCtr == null)
                    {
                        //need to initialize the position counter
                        posCtr = positionManager.AddPositionCounter(posCounterKey, GetInitialPositionCounter());
                    }
                    sqPairs[i].PositionCounter = posCtr;
                }
            }

            //multiple pairs per thread use the group-level method, a single pair per thread uses the pair-level method
            if (ThreadingMode.Equals(SQThreadingMode.MultipleSQPairsPerThread))
            {
                //ExtractSourceQuantities will be the method the delegate utilizes
                SQListThreadExecuter slte = new SQListThreadExecuter(pairgroupTaskData, new SQListMethod(ExtractSourceQuantities), this);
                slte.ProcessAll();
            }
            else if (ThreadingMode.Equals(SQThreadingMode.SingleSQPairPerThread))
            {
                //ExtractSourceQuantity will be the method the delegate utilizes
                SQThreadExecuter ste = new SQThreadExecuter(data, new SQMethod(ExtractSourceQuantity), this);
                ste.ProcessAll();
            }
        }


        #region IPairRecommender Members

        /// <summary>
        /// Gets a value indicating whether pairs batch mode feature is enabled. Since we didn't need to modify contract for IPairRecommender,
        /// and additional interface was defined..IPairRecommenderBatchLookup. By default, batch mode is set to false,
        /// and to enable it classes will need to support the interface and override it.
        /// </summary>
        [Browsable(false)]
        public virtual Boolean IsRecommendPairsBatchModeFeatureEnabled
        {
            get { return false; }
        }

        public virtual List<SQData> GetRecommendedPairsBatch(IGetRecommendedPairsBatchParameters parameters)
        {
            // Each call returns a fresh empty list, so callers may change the result.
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
        /// <returns>List of <see cref="IGetRecommendedPairsResult"/> object.</returns>
        public virtual IGetRecommendedPairsResult GetRecommendedPairsResult()
        {
            return new GetRecommendedPairsResult();
        }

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

        #endregion
    }
}
