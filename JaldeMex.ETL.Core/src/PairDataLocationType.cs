/*
 * Says whether pair data sits in distinct pairs tuples lists or in the output data tuples list.
 */
namespace JaldeMex.ETL.Core
{
	public enum PairDataLocationType
	{
		InDistinctPairsTuplesLists,
		InOutputDataTuplesList
	}
}
