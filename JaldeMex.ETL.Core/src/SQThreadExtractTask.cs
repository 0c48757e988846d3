using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Used to define what extractions look like.
    /// </summary>
    public abstract class SQThreadExtractTask : SQThreadExtractTaskBase, IPairRecommender, IPairRecommenderBatchLookup
    {
        #region Constant Definitions

        private const string loc_ExceptionMessageFormat_ExaminePairsPriorToExtractFailed =
            "Could not proceed with the extract routine. A validation step failed prior to " +
            "the creation of the extract task worker threads. The extract task examined " +
            "the list of source/quantity pairs to process and determined that execution should not continue. " +
            "Further details: [{0}]";

        #endregion

        #region Extract Methods
        /// <summary>
        /// Top-level method that is overridden by the SQExtractBusinessLayer. Data will be provided to it already. This method creates
        /// a thread executer, set us up to process the each source/quantity pair in its own thread. This method is final.
        /// </summary>
        /// <param name="data"></param>
        protected sealed override void Extract(TaskData data)
        {
            this.PrepareForExtract();

            CheckForMetadataPopulator(data);

            // Validation throws before position counters are created or threads started, so a
            // rejected run changes no counter.
            this.RunExaminePairsPriorToExtract(data);

            //Get the position counter
            foreach (SQData pair in data.Pairs)
            {
                string positionCounterKey = GetPositionCounterKey(pair.Source, pair.Quantity);
                var positionCounter = this.positionManager[positionCounterKey];
                // Pairs with no stored counter get one added with the task's initial value before
                // threads start, so workers always see a counter. Pairs that share a key share the
                // stored counter.
                pair.PositionCounter = (positionCounter != null) ? positionCounter : this.positionManager.AddPositionCounter(positionCounterKey, this.GetInitialPositionCounter());
            }

            // Threads Galore
            SQThreadExecuter executer = new SQThreadExecuter(data, new SQMethod(this.ExtractSourceQuantity), this);
            executer.ProcessAll();
        }

        /// <summary>
        /// Runs the <see cref="ExaminePairsPriorToExtract"/> method
        /// and driven by the boolean given by the IsExaminePairsPriorToExtractEnabled property.
        /// </summary>
        /// <param name="data"></param>
        protected virtual void RunExaminePairsPriorToExtract(TaskData data)
        {
            string errorMessage = String.Empty;
            // When examination is disabled the check short-circuits and counts as passed;
            // errorMessage stays empty.
            bool wasExamineSuccessful = !this.IsExaminePairsPriorToExtractEnabled ||
                this.ExaminePairsPriorToExtract(data, out errorMessage);
            if (!wasExamineSuccessful)
            {
                StringBuilder exceptionMessage = new StringBuilder();
                // An empty message from the task is replaced by fixed text, so the thrown message
                // always has details.
                string details = String.IsNullOrEmpty(errorMessage) ?
                    "No additonal details provided by the extract task" : errorMessage;
                exceptionMessage.AppendFormat(loc_ExceptionMessageFormat_ExaminePairsPriorToExtractFailed,
                    details);

                throw new ApplicationException(exceptionMessage.ToString());
            }
        }

        /// <summary>
        /// Designation to tell if the <see cref="ExaminePairsPriorToExtract"/> method is being used.
        /// Defaults to false when not overloaded by a given task.
        /// </summary>
        protected virtual bool IsExaminePairsPriorToExtractEnabled { get; set; }

        /// <summary>
        /// Allows the task to examine the SQ pairs in the list prior to the creation 
        /// of the task's worker threads. This method is at the <see cref="SQThreadExtractTask"/> level for
        /// generic enough reasons that all task implementations should have the ability to overload it.
        /// </summary>
        /// <param name="data">Input and output parameter. The task data object to process prior to the creation 
        /// of the task's worker threads.</param>
        /// <param name="errorMessage">Output parameter. If a fatal error occurs while examining the list then this
        /// implementation should return a user friendly message that can be relayed to the main ETL engine and (ultimately)
        /// to the user.</param>
        /// <returns>true if the pairs in the list have been examined successfully; otherwise false.</returns>
        protected virtual bool ExaminePairsPriorToExtract(TaskData data, out string errorMessage)
        {
            bool wasSuccessfull = true;
            errorMessage = String.Empty;

            return wasSuccessfull;
        }

        #endregion
        #region IPairRecommender

        /// <summary>
		/// Indicates whether or not a task supports the IPairRecommender interface.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public virtual bool IsRecommendPairsFeatureAvailable
		{
			get
			{
				// The base task offers no pair recommendation; derived tasks override to enable
				// it.
				return false;
			}
		}

        [System.ComponentModel.Browsable(false)]
        public virtual bool IsRuntimeRecommendPairsSupported
        {
            get
            {
                return false;
            }
        }

		#endregion

        #region IPairRecommenderBatchLookup

        [System.ComponentModel.Browsable(false)]
        public virtual bool IsRecommendPairsBatchModeFeatureEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieves a subset of recommended pairs defined by the batch parameters.
        /// </summary>
        /// <param name="parameters">The step size and current position of the batch lookup.</param>
        /// <returns>The subset of source data and quantity pairs to add to this task.</returns>
        public virtual List<SQData> GetRecommendedPairsBatch(IGetRecommendedPairsBatchParameters parameters)
        {
            // The base returns an empty list whatever the parameters, matching
            // GetTotalNumberOfItems returning 0.
            List<SQData> recommendedPairs = new List<SQData>();
            return recommendedPairs;
        }

        /// <summary>
        /// Returns the total number of items that can be retrieved via the GetRecommendedPairsBatch() method.
        /// </summary>
        /// <returns></returns>
        public virtual int GetTotalNumberOfItems()
        {
            return 0;
        }
        #endregion
        #region IQuantityRecommender Implementation

        /// <summary>
        /// Gets the recommended pairs of data resources. Implement on it's own thread. Also, you must consider the design time use case
        /// (is the data extracted at design time? Can it be?) and the runtime use case (use a pairs generator?) that this method can
        /// be called.
        /// </summary>
        /// <returns></returns>
        public virtual List<SQData> GetRecommendedPairs()
        {
            List<SQData> recommendedPairs = new List<SQData>();
            return recommendedPairs;
        }

        public virtual IGetRecommendedPairsResult GetRecommendedPairsResult()
        {
            return new GetRecommendedPairsResult();
        }

        public virtual string GetStatusMessage()
        {
            return String.Empty;
        }

        #endregion

        #region Abstract Methods

        //Method used by the SQThreadExecuter. This method is not called externally.
        protected abstract void ExtractSourceQuantity(SQData pair);

        #endregion
    }
}
