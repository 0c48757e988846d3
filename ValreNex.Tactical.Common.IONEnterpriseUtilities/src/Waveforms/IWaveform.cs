using System;
using System.Collections.Generic;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.Tactical.Common.Waveforms
{
    /// <summary>
    /// One recorded waveform: its samples with their times, and how they were taken.
    /// </summary>
    public interface IWaveform
    {
        /// <summary>
        /// The samples, converted to values, with their times.
        /// </summary>
        IWaveformDataTable WaveformData { get; }

        /// <summary>
        /// The .NET type each stored sample has (e.g. <see cref="short"/> for "int-16").
        /// </summary>
        Type SampleDataType { get; }

        double SamplingFrequency { get; }

        /// <summary>
        /// Multiplies a stored sample (see <see cref="ScaleAndOffsetEquationType.IONDefault"/>).
        /// </summary>
        double ValueScale { get; }

        /// <summary>
        /// Is added to a scaled stored sample.
        /// </summary>
        double ValueOffset { get; }

        /// <summary>
        /// The time that stands for the whole waveform.
        /// </summary>
        TimestampWrapper RepresentativeTimestamp { get; }

        TimestampWrapper TriggerDateTime { get; }

        TimestampWrapper FirstPointDateTime { get; }

        PQPhaseType PhaseInfo { get; }

        string ChannelIdentifier { get; }

        string DataSourceID { get; }

        string MeasurementID { get; }
    }

    /// <summary>
    /// Adapts a waveform read from a source (e.g. names its channel or sets its phase).
    /// </summary>
    public interface IWaveformAdapter
    {
        void ConvertWaveform(IWaveform waveform, int sourceID);
    }

    /// <summary>
    /// A set of waveforms, e.g. those of one event.
    /// </summary>
    public interface IWaveformCollection
    {
        /// <summary>
        /// The waveforms of the collection.
        /// </summary>
        /// <param name="includeAllPhases">True for every waveform; false for those whose phase is in <paramref name="phaseTypes"/>.</param>
        /// <param name="phaseTypes">The phases wanted when <paramref name="includeAllPhases"/> is false.</param>
        /// <param name="orderByTimestamp">True to order them by representative timestamp.</param>
        List<IWaveform> GetWaveforms(bool includeAllPhases, IList<PQPhaseType> phaseTypes, bool orderByTimestamp);
    }
}
