/*
 * Carries untyped parameters for file name lookup, keyed by parameter name.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core.FileNaming.Interfaces
{
	public interface IGetFileNameParameters
	{
		IDictionary<string, object> ParametersByName { get; set; }
	}
}
