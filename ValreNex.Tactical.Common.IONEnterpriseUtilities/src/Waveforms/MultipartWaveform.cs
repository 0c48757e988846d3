using System;

namespace JaldeMex.Tactical.Common.Waveforms
{
    /// <summary>
    /// A waveform split into parts of at most a given number of samples, for stores that cannot
    /// take longer sample arrays. Each part is a range of the waveform's own data table.
    /// </summary>
    public class MultipartWaveform
    {
        private readonly IWaveformDataTable m_WaveformData;
        private readonly int m_MaximumSamplesPerPart;

        public MultipartWaveform(IWaveform waveform, uint maximumSamplesPerPart)
        {
            if (waveform == null)
            {
                throw new ArgumentNullException("waveform");
            }

            if (maximumSamplesPerPart == 0 || maximumSamplesPerPart > int.MaxValue)
            {
                throw new ArgumentOutOfRangeException("maximumSamplesPerPart");
            }

            m_WaveformData = waveform.WaveformData;
            m_MaximumSamplesPerPart = (int)maximumSamplesPerPart;
        }

        /// <summary>
        /// How many parts the waveform has: 10 samples in parts of 4 give 3 parts.
        /// </summary>
        public int NumberOfSubwaveforms
        {
            get
            {
                int samples = m_WaveformData == null ? 0 : m_WaveformData.NumberOfSamples;
                return (samples + m_MaximumSamplesPerPart - 1) / m_MaximumSamplesPerPart;
            }
        }

        /// <summary>
        /// The data table, the sample range and the time of the first sample of one part. False,
        /// with the arguments left alone, for an index that names no part.
        /// </summary>
        public bool GetSubwaveformDetails(int subwaveformIndex, ref IWaveformDataTable waveformData, ref StartIndexLengthPair range, ref DateTime timeOfFirstPoint)
        {
            if (subwaveformIndex < 0 || subwaveformIndex >= NumberOfSubwaveforms)
            {
                return false;
            }

            int startIndex = subwaveformIndex * m_MaximumSamplesPerPart;
            waveformData = m_WaveformData;
            range = new StartIndexLengthPair(startIndex, Math.Min(m_MaximumSamplesPerPart, m_WaveformData.NumberOfSamples - startIndex));
            timeOfFirstPoint = m_WaveformData.GetTimestamp(startIndex);
            return true;
        }
    }
}
