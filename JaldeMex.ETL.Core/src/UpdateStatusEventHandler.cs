/*
 * Delegates for status text updates and for methods run on one pair or on a pairs group.
 */
namespace JaldeMex.ETL.Core
{
    public delegate void UpdateStatusEventHandler(string status);

    public delegate void SQMethod(SQData pair);
    public delegate void SQListMethod(SQPairsGroup pairsGroup);
}
