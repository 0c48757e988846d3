/*
 * Finds position counters by exact key or by keyword phrase, and deletes one, returning a bool.
 */
namespace JaldeMex.ETL.Core
{
    public interface IPositionCounterTaskHelper
    {
        PositionCounter FindExact(string key);
        PositionCounter FindByKeyword(string phrase);
        bool DeletePositionCounter(PositionCounter pc);
    }
}
