using System;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Per-thread state for extracting one source/quantity pair, with the outcome recorded back by
    /// the worker.
    /// </summary>
    public class SQThreadTaskData
    {
        /// <>
        /// Source/Quantity pair representing data that is to be extracted
        /// </>
        private SQData pair = null;

        /// <>
        /// Thread execution exception (if applicable)
        /// </>
        private Exception exception = null;
        
        /// <>
        /// Thread start was fatal error
        /// </>
        private bool fatalError = false;

        public SQData Pair
        {
            get { return pair; }
            set { pair = value; }
        }

        public Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }

        public bool FatalError
        {
            get { return fatalError; }
            set { fatalError = value; }
        }

        /// <summary>
        /// The pair is held by reference; the thread writes its results into the same object.
        /// </summary>
        public SQThreadTaskData(SQData pair)
        {
            this.pair = pair;
            exception = null;
            fatalError = false;
        }
    }
}
