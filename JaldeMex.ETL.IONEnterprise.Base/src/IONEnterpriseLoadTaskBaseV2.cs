using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using JaldeMex.ETL.Core.Common;
using JaldeMex.ETL.Core.Common.DataResourceMapping;

namespace JaldeMex.ETL.IONEnterprise.Base
{
    /// <summary>
    /// Base class that all IONEnterprise PME load tasks should inherit from
    /// </summary>
    public abstract class IONEnterpriseLoadTaskBaseV2 : PairCentricPmeLoadTaskBase
    {
        /// <summary>
        /// Protected so only derived load tasks can construct it; it adds no state or setup beyond
        /// the PairCentricPmeLoadTaskBase constructor.
        /// </summary>
        protected IONEnterpriseLoadTaskBaseV2()
        {

        }
    }
}
