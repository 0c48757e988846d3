/*
 * Turns a stored waveform sample into its value with a fixed offset and scale, and is used for
 * every sample when passed to the sample converter.
 */
using JaldeMex.Tactical.Common.Waveforms.SampleConverters.Interfaces;

namespace JaldeMex.Tactical.Common.Waveforms.SampleConverters.OffsetAndScaleConverters
{
    /// <summary>
    /// The ION equation (<see cref="ScaleAndOffsetEquationType.IONDefault"/>):
    /// value = sample * scale + offset.
    /// </summary>
    public class IONWaveformOffsetAndScaleValueConverter : IOffsetAndScaleValueConverter
    {
        private readonly double m_Offset;
        private readonly double m_Scale;

        /// <summary>
        /// Takes the offset first and the scale second, the reverse of their order in the equation.
        /// </summary>
        public IONWaveformOffsetAndScaleValueConverter(double offset, double scale)
        {
            m_Offset = offset;
            m_Scale = scale;
        }

        public double GetConvertedValue(double rawValue)
        {
            // Scale comes before offset: a raw 100 with scale 0.5 and offset 2 gives 100 * 0.5 + 2
            // = 52.
            return rawValue * m_Scale + m_Offset;
        }
    }
}
