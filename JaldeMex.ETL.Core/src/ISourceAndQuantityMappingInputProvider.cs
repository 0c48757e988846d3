/*
 * Looks up mapping input for given lists of sources and quantities, returning
 * MappingInputLookupResults, behind a settable feature flag.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
	public interface ISourceAndQuantityMappingInputProvider
	{
		bool IsSourceAndQuantityNameMappingInputProviderFeatureEnabled { get; set; }

		MappingInputLookupResults GetSourceAndQuantityMappingInput(List<DataResource> sources, List<DataResource> quantities);
	}
}
