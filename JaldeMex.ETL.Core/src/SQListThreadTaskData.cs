/*
 * Carries one SQPairsGroup into a thread task and holds its outcome. The constructor starts with
 * no exception and no fatal flag, and the Exception and FatalError properties are set and read
 * after the task runs.
 */
using System;

namespace JaldeMex.ETL.Core
{
    public class SQListThreadTaskData
    {
        private SQPairsGroup m_PairsGroup = null;

        /// <>
        /// Thread execution exception (if applicable)
        /// </>
        private Exception exception = null;

        /// <>
        /// Thread start was fatal error
        /// </>
        private bool fatalError = false;

        public SQPairsGroup PairsGroup
        {
            get { return m_PairsGroup; }
            set { m_PairsGroup = value; }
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

        public SQListThreadTaskData(SQPairsGroup pairsGroup)
        {
            // The group is stored as given, and it may be null.
            PairsGroup = pairsGroup;
            exception = null;
            fatalError = false;
        }
    
    }
}
