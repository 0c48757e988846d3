/*
 * Supplies the key for a phase-type lookup as the event's classification name. A null event is
 * rejected with an ArgumentException rather than returning a key.
 */
using System;
using JaldeMex.Tactical.Common.PQEvents;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.SMSIntegration
{
	public class DefaultPhaseTypeLookupKeyProvider : IPhaseTypeLookupKeyProvider
	{
		public string GetPhaseTypeLookupKey(IPQEvent pqEvent)
		{
			if (pqEvent == null)
			{
				throw new ArgumentException("Error while retrieving the key to use in the phase-type lookup. The PQ event cannot be null.");
			}

			return pqEvent.ClassificationName;
		}
	}
}
