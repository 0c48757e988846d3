namespace JaldeMex.Tactical.Common.PQEvents
{
    /// <summary>
    /// Where an event stands.
    /// </summary>
    public enum PQEventStateType
    {
        Started,
        Ended,

        /// <summary>
        /// Ended by a rapid voltage change.
        /// </summary>
        EndedRapidVoltageChange
    }

    /// <summary>
    /// What an event's magnitude value is.
    /// </summary>
    public enum PQEventMagnitudeType
    {
        /// <summary>
        /// In the unit of the measured quantity.
        /// </summary>
        RawValue,

        /// <summary>
        /// A percentage of the nominal value.
        /// </summary>
        PercentOfNominal,

        /// <summary>
        /// An RMS value in the unit of the measured quantity.
        /// </summary>
        RMS
    }

    /// <summary>
    /// Where an event's nominal value comes from.
    /// </summary>
    public enum NominalValueTypes
    {
        nominalSetByDevice
    }
}
