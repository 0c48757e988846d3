/*
 * Reports whether a job should run again, with paired enable flags and values for a maximum number
 * of iterations and a number of iterations during a job run.
 */
namespace JaldeMex.ETL.Core.Interfaces
{
    public interface IRunAgainFlagProvider
    {
        bool IsRunAgainFeatureEnabled { get; set; }

        bool GetRunAgainFlag();

		bool IsMaximumIterationsOverrideEnabled { get; set; }

		int MaximumNumberOfIterations { get; set; }

		bool IsNumberOfIterationsDuringJobRunEnabled { get; set; }

		int NumberOfIterationsDuringJobRun { get; set; }
    }
}
