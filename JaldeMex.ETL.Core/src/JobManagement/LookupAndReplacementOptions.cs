/*
 * Value type pairing a lookup value with an optional replacement. Because it is a struct, each
 * assignment copies it, and default(LookupAndReplacementOptions) has both flags false and both
 * strings null.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public struct LookupAndReplacementOptions
    {
        public LookupAndReplacementOptions(
            bool isMatchRequiredDuringLookup,
            string valueToMatch,
            bool updateValueAfterSuccesfulMatch,
            string newValue)
        {
            this.IsMatchRequiredDuringLookup = isMatchRequiredDuringLookup;
            this.ValueToMatch = valueToMatch;
            this.UpdateValueAfterSuccesfulMatch = updateValueAfterSuccesfulMatch;
            this.NewValue = newValue;
        }

        public bool IsMatchRequiredDuringLookup;
        public string ValueToMatch;
        public bool UpdateValueAfterSuccesfulMatch;
        public string NewValue;
    }
}
