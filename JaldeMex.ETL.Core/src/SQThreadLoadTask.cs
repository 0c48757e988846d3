/*
 * Runs a load as a per-pair delegate. Each batch is first prepared and validated as a whole, and
 * only then handed with LoadSourceQuantity to an SQThreadExecuter.
 */
using System;
using System.Text;

namespace JaldeMex.ETL.Core
{
    public abstract class SQThreadLoadTask : SQThreadLoadTaskBase
    {
        private const string loc_ExceptionMessage_ExaminPairsValidationStepFailed = "Could not proceed with the load routine. A validation step failed prior to the creation of the load task's worker threads. ";
        private const string loc_ExceptionMsgTag_ExaminePairsFailed = "Details: {0}";

        protected sealed override void Load(TaskData data)
        {
            PrepareForLoad();
            string exceptionMessage;
            // A false result throws below, so no executer is created for the batch. Task.Execute
            // then catches the ApplicationException and sets FatalError.
            bool successfulValidationPreLoad = ExaminePairsPriorToLoad(data, out exceptionMessage);
            if (!successfulValidationPreLoad)
            {
                StringBuilder message = new StringBuilder();
                message.Append(loc_ExceptionMessage_ExaminPairsValidationStepFailed);
                if (!String.IsNullOrEmpty(exceptionMessage))
                {
                    message.AppendFormat(loc_ExceptionMsgTag_ExaminePairsFailed, exceptionMessage);
                }

                throw new ApplicationException(message.ToString());
            }

            SQThreadExecuter sqThreadExecuter = new SQThreadExecuter(data, new SQMethod(LoadSourceQuantity), this);

            sqThreadExecuter.ProcessAll();
        }
    }
}
