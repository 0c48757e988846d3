using System;
using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Base for load tasks that process source/quantity pairs on worker threads.
    /// </summary>
    public abstract class SQThreadLoadTaskBase : LoadTask, ISourceQuantityTask
    {
        public event UpdateStatusEventHandler GetSourcesStatusUpdate;

        public event UpdateStatusEventHandler GetQuantitiesStatusUpdate;

		#region Virtual Methods

        protected virtual void PrepareForLoad()
        { }

        /// <summary>
        /// Allows the task to examine the SQ pairs in the list prior to the creation 
        /// of the task's worker threads. This method is at the <see cref="SQThreadLoadTaskBase"/> level for
        /// generic enough reasons that all task implementations should have the ability to overload it.
        /// </summary>
        /// <param name="data">Input and output parameter. The task data holding the SQ pairs that will be sent to the worker
        /// threads upon their creation.</param>
        /// <param name="errorMessage">Output parameter. If a fatal error occurs while examining the list then this
        /// implementation should return a user friendly message that can be relayed to the main ETL engine and (ultimately)
        /// to the user.</param>
        /// <returns>true if the pairs in the list have been examined successfully; otherwise false.</returns>
        protected virtual bool ExaminePairsPriorToLoad(TaskData data, out string errorMessage)
        {
            // The default accepts every pair; override it to stop a load before any thread is
            // created.
            bool wasSuccessfull = true;
            errorMessage = String.Empty;

            return wasSuccessfull;
        }


        #endregion

        #region Protected Methods
                /// <summary>
        /// Called by the GetSources method. Calls any listeners about status to be displayed on the gui
        /// </summary>
        /// <param name="status"></param>
        protected virtual void UpdateGetSourcesStatus(string status)
        {
            // The null check lets status updates run with no GUI subscribed.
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
            if (GetQuantitiesStatusUpdate != null)
            {
                GetQuantitiesStatusUpdate(status);
            }
        }

        #endregion

        #region Abstract Methods

        //Method used by the SQThreadExecuter. This method is not called externally.
        protected abstract void LoadSourceQuantity(SQData pair);

        #endregion

        #region ISourceQuantityTask Implementation

        /// <summary>
        /// Return a list of sources. Implement on it's own thread.
        /// </summary>
        /// <returns>The lookup result set.</returns>
        public abstract List<DataResource> GetSources();

        /// <summary>
        /// Return a list of quantities. Implement on it's own thread.
        /// </summary>
        /// <returns>The lookup result set</returns>
        public abstract List<DataResource> GetQuantities();

        #endregion
	}
}
