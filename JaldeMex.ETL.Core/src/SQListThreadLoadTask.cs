/*
 * Runs a load in one of two threading modes: whole groups of source/quantity pairs per worker, or
 * one pair per worker. The sealed Load first calls PrepareForLoad, then lets the subclass validate
 * the pairs through ExaminePairsPriorToLoad and throws if it refuses, and only then hands the data
 * to SQListThreadExecuter with LoadSourceQuantities or to SQThreadExecuter with
 * LoadSourceQuantity. Inbound data that is not already grouped can be converted to group data
 * unless IsConvertInboundTaskDataEnabled is turned off.
 */
using System;
using System.Text;
using JaldeMex.ETL.Core.Data;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Used to describe how load tasks process data, either one source/quantity pair or a group of pairs per thread.
    /// </summary>
    public abstract class SQListThreadLoadTask : SQThreadLoadTaskBase, ISQThreadingModeConfigurable
    {
        #region Constant Definitions

        private const string loc_ExceptionMessage_ExaminePairsValidationStepFailed =
            "Could not proceed with the load routine. A validation step failed prior to " +
            "the creation of the load task's worker threads. ";
        private const string loc_ExceptionMsgTag_ExaminePairsFailed =
            "Details: {0}";

        #endregion

        #region Private Member Fields

        private SQThreadingMode m_ThreadingMode;

        /// <summary>
        /// Defaults to true; when false, MultipleSQPairsPerThread mode needs data that already is
        /// PairGroupTaskData.
        /// </summary>
        private bool m_IsConvertInboundTaskDataEnabled = true;

        #endregion
       
        public virtual SQThreadingMode ThreadingMode
        {
            get
            {
                return m_ThreadingMode;
            }
            set
            {
                m_ThreadingMode = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual bool IsConvertInboundTaskDataEnabled
        {
            get
            {
                return m_IsConvertInboundTaskDataEnabled;
            }
            set
            {
                m_IsConvertInboundTaskDataEnabled = value;
            }
        }

		#region Virtual Methods

        protected sealed override void Load(TaskData data)
        {
            this.PrepareForLoad();

            string errorMessage;
            bool pairsValid = this.ExaminePairsPriorToLoad(data, out errorMessage);
            if (!pairsValid)
            {
                StringBuilder exceptionMessage = new StringBuilder();
                exceptionMessage.Append(loc_ExceptionMessage_ExaminePairsValidationStepFailed);

                // The detail tag is appended only for a non-empty message; for the message "no
                // pairs" the text ends "...worker threads. Details: no pairs", the space coming
                // from the first constant.
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    exceptionMessage.AppendFormat(loc_ExceptionMsgTag_ExaminePairsFailed,
                        errorMessage);
                }

                throw new ApplicationException(exceptionMessage.ToString());
            }

            // A ThreadingMode matching neither branch leaves Load returning without starting any
            // workers.
            if (this.ThreadingMode.Equals(SQThreadingMode.MultipleSQPairsPerThread))
            {
                PairGroupTaskData pairGroupTaskData = data as PairGroupTaskData;
                // Data already of the group type is used as is; anything else goes through
                // conversion, and a failed conversion ends the load with an exception.
                if (pairGroupTaskData == null)
                {
                    bool wasConversionSuccessful = 
                        this.ConvertToPairGroupTaskData(data, out pairGroupTaskData);
                    if (!wasConversionSuccessful)
                    {
                        string msg = "Error in SQListThreadLoadTask.Load method. Could not cast data object to type PairGroupTaskData.";
                        throw new ApplicationException(msg);
                    }
                }

                SQListThreadExecuter executer = new SQListThreadExecuter(pairGroupTaskData,
                    new SQListMethod(this.LoadSourceQuantities), this);
                executer.ProcessAll();
            }
            else if (this.ThreadingMode.Equals(SQThreadingMode.SingleSQPairPerThread))
            {
                SQThreadExecuter executer = new SQThreadExecuter(data,
                    new SQMethod(this.LoadSourceQuantity), this);
                executer.ProcessAll();
            }
        }
        #endregion

        #region Private Methods

        private bool ConvertToPairGroupTaskData(TaskData data, out PairGroupTaskData pairsGroupTaskData)
        {
            pairsGroupTaskData = null;
            // Short-circuits: with conversion disabled the converter is never called, and a true
            // result with a null output still counts as failure. Each conversion names its group
            // "Group_" plus a new hyphenated GUID.
            bool wasConversionSuccessful = this.IsConvertInboundTaskDataEnabled &&
                TaskDataConversion.ConvertTaskDataToPairGroupTaskData(data,
                "Group_" + System.Guid.NewGuid().ToString("D"), out pairsGroupTaskData) &&
                (pairsGroupTaskData != null);
            return wasConversionSuccessful;
        }

        #endregion

        #region Abstract Methods

        //Method used by the SQListThreadExecuter. This method is not called externally.
        protected abstract void LoadSourceQuantities(SQPairsGroup pairsGroup);

		#endregion
	}
}
