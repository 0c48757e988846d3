using System;
using System.Collections.Generic;

namespace JaldeMex.Tactical.Common.Waveforms
{
    /// <summary>
    /// A part of a waveform's samples: the index of its first sample and how many samples it holds.
    /// </summary>
    public struct StartIndexLengthPair
    {
        public StartIndexLengthPair(int startIndex, int length)
            : this()
        {
            StartIndex = startIndex;
            Length = length;
        }

        public int StartIndex { get; private set; }

        public int Length { get; private set; }
    }

    /// <summary>
    /// The samples of a waveform in order: each one's value, its stored (raw) form and its time.
    /// </summary>
    public interface IWaveformDataTable
    {
        int NumberOfSamples { get; }

        /// <summary>
        /// The value of a sample, with scale and offset applied.
        /// </summary>
        double GetValue(int sampleIndex);

        /// <summary>
        /// The sample as it was stored, before scale and offset.
        /// </summary>
        double GetRawValue(int sampleIndex);

        /// <summary>
        /// The time of a sample.
        /// </summary>
        DateTime GetTimestamp(int sampleIndex);
    }

    /// <summary>
    /// Samples taken at a fixed frequency from a first sample time: sample i is taken at
    /// timeOfFirstSample + i / samplingFrequency seconds.
    /// </summary>
    public class WaveformDataTable : IWaveformDataTable
    {
        private readonly DateTime m_TimeOfFirstSample;
        private readonly double m_SamplingFrequency;
        private readonly List<double> m_Values = new List<double>();
        private readonly List<double> m_RawValues = new List<double>();

        public WaveformDataTable(DateTime timeOfFirstSample, double samplingFrequency)
        {
            m_TimeOfFirstSample = timeOfFirstSample;
            m_SamplingFrequency = samplingFrequency;
        }

        public int NumberOfSamples
        {
            get
            {
                return m_Values.Count;
            }
        }

        /// <summary>
        /// Adds the next sample; its time follows from its index. Samples must come in index order
        /// without gaps.
        /// </summary>
        public void AddTimestampValuePair(int sampleIndex, double value, double rawValue)
        {
            if (sampleIndex != m_Values.Count)
            {
                throw new ArgumentOutOfRangeException("sampleIndex", sampleIndex, "Samples must be added in index order without gaps.");
            }

            m_Values.Add(value);
            m_RawValues.Add(rawValue);
        }

        public double GetValue(int sampleIndex)
        {
            return m_Values[sampleIndex];
        }

        public double GetRawValue(int sampleIndex)
        {
            return m_RawValues[sampleIndex];
        }

        public DateTime GetTimestamp(int sampleIndex)
        {
            if (sampleIndex < 0 || sampleIndex >= m_Values.Count)
            {
                throw new ArgumentOutOfRangeException("sampleIndex");
            }

            if (m_SamplingFrequency <= 0)
            {
                return m_TimeOfFirstSample;
            }

            return m_TimeOfFirstSample.AddTicks((long)Math.Round(sampleIndex * TimeSpan.TicksPerSecond / m_SamplingFrequency));
        }
    }
}
