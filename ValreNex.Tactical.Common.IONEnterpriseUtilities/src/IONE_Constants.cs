/*
 * Holds one shared constant: the default source namespace name.
 */
namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    public class IONE_Constants
    {        
        public const string c_DefaultIONEnterpriseSourceNamespace = "IONEnterprise";
    }
}
