/*
 * Exposes a dictionary that maps string keys to lists of phase types.
 */
using System.Collections.Generic;
using JaldeMex.Tactical.Common.Waveforms;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.SMSIntegration
{
    public interface IPhaseTypeDictionaryProvider
    {
        Dictionary<string, List<PQPhaseType>> PhaseTypeDictionary { get; }
    }
}
