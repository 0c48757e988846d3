using System.IO;

namespace JaldeMex.Tactical.Common.Waveforms.SampleConverters.Interfaces
{
    /// <summary>
    /// Reads the stored samples of a waveform one at a time and turns each into a value.
    /// </summary>
    public interface IWaveformSampleConverter
    {
        /// <summary>
        /// Reads the next sample from <paramref name="reader"/> and returns its value. A converter
        /// built with an <see cref="IOffsetAndScaleValueConverter"/> converts with it; one built
        /// without converts with <paramref name="offset"/> and <paramref name="scale"/>.
        /// </summary>
        /// <param name="rawSampleValue">The sample as it was stored.</param>
        double GetConvertedWaveformSampleValue(BinaryReader reader, double offset, double scale, out double rawSampleValue);
    }

    /// <summary>
    /// Applies a waveform's offset and scale to a stored sample.
    /// </summary>
    public interface IOffsetAndScaleValueConverter
    {
        double GetConvertedValue(double rawValue);
    }
}
