using System;
using System.Collections.Generic;
using JaldeMex.Tactical.Common.Waveforms;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.Tactical.Common.PQEvents
{
    /// <summary>
    /// A power-quality event (sag, swell, transient, ...) as recorded by a device.
    /// </summary>
    public interface IPQEvent
    {
        TimestampWrapper EventTimestamp { get; }

        string ClassificationName { get; }

        string EventDescription { get; }

        string EventStateDescription { get; }

        string DeviceDescription { get; }

        TimeSpan Duration { get; }

        /// <summary>
        /// The magnitude as given, raw or as a percentage of the nominal value; null until known.
        /// </summary>
        double? MagnitudeValue { get; }

        /// <summary>
        /// True when <see cref="MagnitudeValue"/> is a percentage of <see cref="NominalValue"/>.
        /// </summary>
        bool IsMagnitudeAPercentOfNominalValue { get; }

        double NominalValue { get; }

        bool NominalValueHasBeenSet { get; }

        /// <summary>
        /// Ties the event to its waveforms; negative when there is none.
        /// </summary>
        int WaveformCorrelationID { get; }

        List<IWaveform> Waveforms { get; }

        /// <summary>
        /// True when everything the event needs has been received.
        /// </summary>
        bool AllDataReceived { get; }

        /// <summary>
        /// The magnitude as a raw value; false when it cannot be determined.
        /// </summary>
        bool GetMagnitudeAsRawValue(out double magnitudeAsRawValue);
    }

    /// <summary>
    /// A power-quality event tied to a device of the target database.
    /// </summary>
    public interface IPQEventV2 : IPQEvent
    {
        int DeviceID { get; }
    }

    /// <summary>
    /// An event that knows its kind.
    /// </summary>
    public interface IPQEventTypeProvider
    {
        PQEventType PQEventType { get; }
    }

    /// <summary>
    /// An event that knows whether it started or ended.
    /// </summary>
    public interface IPQEventStateProvider
    {
        PQEventStateType EventState { get; }
    }

    /// <summary>
    /// An event that carries the priority its source gave it (1 highest, 3 lowest, 0 none).
    /// </summary>
    public interface IEventPriorityProvider
    {
        int Priority { get; }
    }
}
