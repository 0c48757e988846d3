/*
 * Exposes start and end DateTime values whose method names mark them as UTC.
 */
using System;

namespace JaldeMex.ETL.Core
{
    public interface IExtractionMetadataProvider
    {
        DateTime GetStartDateUtc();
        DateTime GetEndDateUtc();
    }
}
