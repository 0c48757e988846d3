/*
 * Reads one stored sample at a time from a binary reader, with the read chosen by the sample type
 * fixed at construction, and turns it into a value. A converter given at construction converts
 * every sample; without one, each call builds the ION equation from the offset and scale it is
 * passed. The raw sample is handed back as well, so callers can keep both the stored form and the
 * value.
 */
using System;
using System.IO;
using JaldeMex.Tactical.Common.Waveforms.SampleConverters.Interfaces;
using JaldeMex.Tactical.Common.Waveforms.SampleConverters.OffsetAndScaleConverters;

namespace JaldeMex.Tactical.Common.Waveforms.SampleConverters
{
    /// <summary>
    /// Reads little-endian samples of one numeric type, as the ION databases store them.
    /// </summary>
    public class IONWaveformSampleConverter : IWaveformSampleConverter
    {
        private readonly TypeCode m_SampleTypeCode;
        private readonly IOffsetAndScaleValueConverter m_ValueConverter;

        /// <param name="sampleDataType">The type of each stored sample.</param>
        /// <param name="valueConverter">Converts the samples; null to use the offset and scale of each call.</param>
        public IONWaveformSampleConverter(Type sampleDataType, IOffsetAndScaleValueConverter valueConverter)
        {
            if (sampleDataType == null)
            {
                throw new ArgumentNullException("sampleDataType");
            }

            m_SampleTypeCode = Type.GetTypeCode(sampleDataType);
            m_ValueConverter = valueConverter;
        }

        public double GetConvertedWaveformSampleValue(BinaryReader reader, double offset, double scale, out double rawSampleValue)
        {
            rawSampleValue = ReadSample(reader);
            // Without a fixed converter a new one is made for each sample; with one, this call's
            // offset and scale are ignored.
            IOffsetAndScaleValueConverter valueConverter = m_ValueConverter ?? new IONWaveformOffsetAndScaleValueConverter(offset, scale);
            return valueConverter.GetConvertedValue(rawSampleValue);
        }

        private double ReadSample(BinaryReader reader)
        {
            // Each read consumes the type's size in little-endian bytes (2 for Int16, 8 for
            // Double), so the reader must sit at a sample boundary.
            switch (m_SampleTypeCode)
            {
                case TypeCode.SByte:
                    return reader.ReadSByte();
                case TypeCode.Byte:
                    return reader.ReadByte();
                case TypeCode.Int16:
                    return reader.ReadInt16();
                case TypeCode.UInt16:
                    return reader.ReadUInt16();
                case TypeCode.Int32:
                    return reader.ReadInt32();
                case TypeCode.UInt32:
                    return reader.ReadUInt32();
                case TypeCode.Single:
                    return reader.ReadSingle();
                case TypeCode.Double:
                    return reader.ReadDouble();
                // Other types, such as Int64, are accepted by the constructor but throw here on
                // the first read.
                default:
                    throw new NotSupportedException("Waveform samples of type " + m_SampleTypeCode + " cannot be read.");
            }
        }
    }
}
