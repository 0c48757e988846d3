using System;
using System.Collections.Generic;
using JaldeMex.Tactical.Common.Waveforms.SampleConverters.Interfaces;

namespace JaldeMex.Tactical.Common.Waveforms.SampleConverters.Factory
{
    /// <summary>
    /// Makes the sample converter for an ION waveform data point type ("int-16", "float-32", ...).
    /// </summary>
    public class IONWaveformSampleConverterFactory
    {
        private static readonly Dictionary<string, Type> s_TypesByDataPointType = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "int-8", typeof(sbyte) },
            { "int-16", typeof(short) },
            { "int-32", typeof(int) },
            { "float-32", typeof(float) },
            { "float-64", typeof(double) },
            { "uint-8", typeof(byte) },
            { "uint-16", typeof(ushort) },
            { "uint-32", typeof(uint) },
        };

        private readonly Type m_SampleDataType;

        public IONWaveformSampleConverterFactory(string dataPointType)
        {
            m_SampleDataType = GetDataTypeFromIONWaveformDataPointTypeString(dataPointType);
        }

        /// <summary>
        /// The .NET type of a data point type, e.g. <see cref="short"/> for "int-16"; null for an
        /// unknown or null one.
        /// </summary>
        public static Type GetDataTypeFromIONWaveformDataPointTypeString(string dataPointType)
        {
            Type type;
            if (dataPointType != null && s_TypesByDataPointType.TryGetValue(dataPointType.Trim(), out type))
            {
                return type;
            }

            return null;
        }

        /// <summary>
        /// A converter for the factory's data point type that converts with
        /// <paramref name="valueConverter"/>; null when the data point type is unknown.
        /// </summary>
        public IWaveformSampleConverter GetInstance(IOffsetAndScaleValueConverter valueConverter)
        {
            return m_SampleDataType == null ? null : new IONWaveformSampleConverter(m_SampleDataType, valueConverter);
        }
    }
}
