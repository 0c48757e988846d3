/*
 * Returns the job template ids as a list of strings.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core.JobManagement
{
    public interface IETLJobTemplateIdProvider
    {
        List<string> GetJobTemplateIds();
    }
}
