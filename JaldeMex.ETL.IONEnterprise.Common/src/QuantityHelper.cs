/*
 * Trims a data resource's name, writes the trimmed name back onto the resource, and returns it as
 * the key. Null input or a null name yields an empty string.
 */
namespace JaldeMex.ETL.IONEnterprise.Common
{
    using System;

    using JaldeMex.ETL.Core;

    public static class QuantityHelper
    {
        public static string GetQuantityKeyAndUpdateDataResourceName(DataResource quantity)
        {
            var quantityKey = string.Empty;
            if (quantity != null && quantity.ResourceName != null)
            {
                quantityKey = quantity.ResourceName.Trim();
                quantity.ResourceName = quantityKey;
            }

            return quantityKey;
        }
    }
}
