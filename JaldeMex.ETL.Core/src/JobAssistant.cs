using System;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Base for helpers working on behalf of a job; jobName is used in log messages.
    /// </summary>
    public abstract class JobAssistant : Plugin
    {
        /// <>
        /// The name of the Job for which this object is performing some task
        /// </>
        protected String jobName;

        /// <>
        /// Job name for error and status reporting
        /// </>
        public String JobName { set { jobName = value; } }

        /// <>
        /// The most basic form of job assistant
        /// </>
        protected JobAssistant()
        {
        }
    }
}
