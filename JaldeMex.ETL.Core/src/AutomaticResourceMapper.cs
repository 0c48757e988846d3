/*
 * Provides a concrete ResourceMapper that overrides both overloads of the import-pair query and
 * both mapping overloads, including the obsolete list-based one that the abstract base still
 * requires. Each override throws NotImplementedException when called, so a caller that holds this
 * mapper through the ResourceMapper type gets that exception from any of these members.
 */
using System;
using ValreNex.Tactical.Common.DateTimeUtilities;
using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    /// <>
    /// Automatically maps discovered sources to the configured end system searching by the 
    /// source and mapping resource's 'StartName' attributes 
    /// </>
    public class AutomaticResourceMapper : ResourceMapper
    {

        public override List<SQData> GetSourceQuantityPairsForImport()
        {
            throw new NotImplementedException();
        }

        public override void DoMapping(TaskData data, bool setTimezone, bool observeDST, bool doScaling)
        {
            throw new NotImplementedException();
        }

        [Obsolete("Use the new overload instead of this one, as it handles source quantity mappings for PairGroup data containers.")]
        public override void DoMapping(List<SQData> data, bool setTimezone, bool observeDST, bool doScaling)
        {
            throw new NotImplementedException();
        }

        public override List<SQData> GetSourceQuantityPairsForImport(List<DataResource> sourcesToImport)
        {
            throw new NotImplementedException();
        }
    }
}
