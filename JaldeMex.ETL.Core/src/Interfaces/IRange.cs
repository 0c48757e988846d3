/*
 * Describes a range of values with an optional lower and an optional upper boundary, each switched
 * on by its own flag.
 */
namespace JaldeMex.ETL.Core.Interfaces
{
    public interface IRange<T>
    {
        bool IsLowerBoundEnabled { get; set; }
        ITaskDataBoundary<T> LowerBound { get; set; }

        bool IsUpperBoundEnabled { get; set; }
        ITaskDataBoundary<T> UpperBound { get; set; }
    }
}
