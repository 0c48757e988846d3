/*
 * Declares a three-member enum whose members take implicit values 0, 1 and 2.
 */
namespace JaldeMex.ETL.IONEnterprise.Common
{
    public enum DuplicateSourceStrategyType
    {
        KeepOriginalNamespaceAndName,
        OverrideNamespaceAndMakeNameUnique,
        OverrideNamespaceUseUniqueIDAndMakeNameUnique
    }
}
