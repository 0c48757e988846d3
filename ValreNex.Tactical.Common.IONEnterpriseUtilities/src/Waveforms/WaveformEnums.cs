namespace JaldeMex.Tactical.Common.Waveforms
{
    /// <summary>
    /// The phase, line or input a waveform or a power-quality event belongs to. The names are used
    /// as text keys (see <c>IONEnterprisePQ.GetPhaseTypeKey</c>), so renaming one changes the keys.
    /// </summary>
    public enum PQPhaseType
    {
        /// <summary>
        /// Not tied to one phase.
        /// </summary>
        Any,
        A,
        B,
        C,
        Ia,
        Ib,
        Ic,
        V1,
        V2,
        V3,
        V4,
        I1,
        I2,
        I3,
        I4
    }

    /// <summary>
    /// The kind of a power-quality event. The names are used as text keys of the quantity-name
    /// lookups, so renaming one changes the keys.
    /// </summary>
    public enum PQEventType
    {
        /// <summary>
        /// No event type; quantity lookups are skipped for it.
        /// </summary>
        None,

        /// <summary>
        /// The type has not been determined yet.
        /// </summary>
        Undefined,
        Impulsive,
        Oscillatory,
        Sags,
        Swells,
        Interruption,
        Harmonics
    }

    /// <summary>
    /// How a waveform's scale and offset turn a stored sample into a value.
    /// </summary>
    public enum ScaleAndOffsetEquationType
    {
        /// <summary>
        /// value = sample * scale + offset.
        /// </summary>
        IONDefault
    }
}
