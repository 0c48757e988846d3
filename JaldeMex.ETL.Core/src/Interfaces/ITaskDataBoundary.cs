/*
 * Describes one boundary of a range: its value, whether it is exclusive, and a type saying whether
 * it is an upper or lower boundary; IsValueOutOfBounds tests a value against it.
 */
namespace JaldeMex.ETL.Core.Interfaces
{
    public interface ITaskDataBoundaryType
    {
        string Description { get; set; }
        bool IsUpperBoundary { get; set; }
        bool IsLowerBoundary { get; set; }
    }

    public interface ITaskDataBoundary<T>
    {
        T Boundary { get; set; }
        ITaskDataBoundaryType BoundaryType { get; set; }
        bool IsBoundaryExclusive { get; set; }

        bool IsValueOutOfBounds(T valueToCheck);
    }
}
