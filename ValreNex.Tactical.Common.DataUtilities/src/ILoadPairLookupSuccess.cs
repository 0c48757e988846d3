namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// This interface is simply needed to expose out the properties that tell the client
    /// of the lookup object whether the lookup succeeded and if not what parameters were
    /// invalid / not specified, etc.
    /// </summary>
    public interface ILoadPairLookupSuccess
    {
        /// <summary>
        /// Set false when a required lookup parameter was missing or invalid.
        /// </summary>
        bool AreAllLookupParametersValid { get; set; }
        bool IsLoadPairLookupSuccessful { get; set; }
        /// <summary>
        /// Explains the outcome for logging, for example which parameter was invalid.
        /// </summary>
        string LogMessage { get; set; }
    }
}
