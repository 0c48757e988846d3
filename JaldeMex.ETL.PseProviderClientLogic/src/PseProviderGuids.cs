/*
 * Fixed provider ids. PseProviderEngineClientTools sends one in the Provider header of each
 * SubmitRequest message to choose which engine provider runs. Guid.Parse ignores case, so the
 * mixed casing here has no effect.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pse", Justification = "Using the 'Pse' casing for consistency with other parts of the codebase.")]
    public static class PseProviderGuids
    {
        public static readonly Guid ProviderGuidGetSampleAvailability = Guid.Parse("de01d49d-2441-49f9-94b4-126d7a59a41e");

        public static readonly Guid ProviderGuidGetDataByStreamRangeCompressed = Guid.Parse("1D41D954-3F79-475B-ACD9-990F2BC300EB");

        public static readonly Guid ProviderGuidGetDataByStreamRange = Guid.Parse("1d41d954-3f79-475b-acd9-990f2bc300e9");
    }
}
