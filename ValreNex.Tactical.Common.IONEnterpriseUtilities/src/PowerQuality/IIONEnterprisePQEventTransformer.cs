/*
 * Declares a contract for turning a power-quality event into an IONEnterprisePQEventV2 under a new
 * device ID, plus a factory option enum with one member.
 */
using JaldeMex.Tactical.Common.PQEvents;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.PowerQuality
{
    public enum PQEventTransformerFactoryOptions
    {
        Transform_SMS_To_IONE
    }

    public interface IIONEnterprisePQEventTransformer
    {
        /// <summary>
        /// The return value reports success, and the converted event comes back through the out
        /// parameter.
        /// </summary>
        bool TransformPQEvent( string databaseConnectionString, IPQEvent eventToTransform, int newDeviceID, out IONEnterprisePQEventV2 ionePQEvent );
    }
}
