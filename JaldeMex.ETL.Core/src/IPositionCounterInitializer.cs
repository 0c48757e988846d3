/*
 * Supplies the initial position counter value as a string.
 */
namespace JaldeMex.ETL.Core
{
    public interface IPositionCounterInitializer
    {
        string GetInitialPositionCounter();
    }
}
