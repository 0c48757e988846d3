/*
 * Produces a phase-type lookup key string for a given power-quality event.
 */
using JaldeMex.Tactical.Common.PQEvents;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.SMSIntegration
{
    public interface IPhaseTypeLookupKeyProvider
    {
        string GetPhaseTypeLookupKey( IPQEvent pqEvent );
    }
}
