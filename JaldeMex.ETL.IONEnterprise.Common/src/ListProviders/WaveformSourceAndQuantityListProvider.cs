/*
 * Turns two dictionaries read through IONEnterpriseDAO into lists of DataResource objects, with
 * one static method per dictionary. Source keys are split into namespace and name, and each key's
 * integer value becomes the resource ID as text. Quantity keys become resource names, with their
 * short value as the ID. Entries that NullChecking.IsAnyNull flags are dropped rather than
 * failing.
 */
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using System;
using System.Collections.Generic;
using ValreNex.Tactical.Common.DataUtilities;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.IONEnterprise.Common.ListProviders
{
    public class WaveformSourceAndQuantityListProvider
    {
        public static List<DataResource> GetDistinctSources(IDataStoreConnectionInfo databaseConnectionInfo)
        {
            List<DataResource> returnList = new List<DataResource>();
            IDictionary<string, int> retrievedSources = IONEnterpriseDAO.GetSources(databaseConnectionInfo);
            foreach (string sourceAsKVPString in retrievedSources.Keys)
            {
                string sourceNamespace = null;
                string sourceName = null;
                // A key that cannot be split aborts the whole list with ApplicationException,
                // unlike null parts, which only skip the entry.
                if (!IONEnterpriseUtilities.GetNamespaceAndSourceFromKVPString(sourceAsKVPString, out sourceNamespace, out sourceName))
                    throw new ApplicationException($"Could not retrieve either the name or namespace from source {sourceAsKVPString}");
                if (!NullChecking.IsAnyNull(true, sourceName, retrievedSources[sourceAsKVPString], sourceNamespace))
                    returnList.Add(new DataResource(sourceName, sourceNamespace, retrievedSources[sourceAsKVPString].ToString(), string.Empty));
            }
            return returnList;
        }

        public static List<DataResource> GetDistinctQuantities(IDataStoreConnectionInfo connectionInfo)
        {
            List<DataResource> returnList = new List<DataResource>();
            IDictionary<string, short> retrievedQuantities = IONEnterpriseDAO.GetQuantities(connectionInfo);
            foreach (string quantityKey in retrievedQuantities.Keys)
            {
                if(!NullChecking.IsAnyNull(true, quantityKey, retrievedQuantities[quantityKey].ToString()))
                {
                    // Only the key goes to the constructor; the ID is set afterwards as the short
                    // value's decimal text, so 5 becomes "5".
                    DataResource resource = new DataResource(quantityKey);
                    resource.ResourceID = retrievedQuantities[quantityKey].ToString();
                    returnList.Add(resource);
                }
            }
            return returnList;
        }
    }
}
