using System;
using System.Globalization;
using System.IO;

namespace JaldeMex.Tactical.Common.Waveforms
{
    /// <summary>
    /// Helpers for storing waveforms.
    /// </summary>
    public static class WaveformUtilities
    {
        /// <summary>
        /// An id for a waveform that tells it from others in logs and keys, made of its data source,
        /// measurement, channel and representative UTC time.
        /// </summary>
        public static string GetNonUserFacingStringID(IWaveform waveform)
        {
            bool isTimestampKnown = false;
            DateTime timestampUtc = waveform.RepresentativeTimestamp == null
                ? DateTime.MinValue
                : waveform.RepresentativeTimestamp.GetTimestampUTC(ref isTimestampKnown);

            return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3:yyyy-MM-ddTHH:mm:ss.fffffff}",
                waveform.DataSourceID, waveform.MeasurementID, waveform.ChannelIdentifier, timestampUtc);
        }

        /// <summary>
        /// All samples of the waveform in their stored form, as bytes of its sample type.
        /// </summary>
        public static byte[] GetNonTransformedDataAsByteArray(IWaveform waveform)
        {
            return GetNonTransformedDataAsByteArray(waveform.WaveformData, waveform.SampleDataType, false, default(StartIndexLengthPair));
        }

        /// <summary>
        /// The samples in their stored form, written as little-endian bytes of
        /// <paramref name="sampleDataType"/>: all of them, or only <paramref name="range"/> when
        /// <paramref name="isRangeOverrideEnabled"/> is set.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The range lies outside the samples.</exception>
        /// <exception cref="NotSupportedException">The sample type is not one stored waveforms use.</exception>
        public static byte[] GetNonTransformedDataAsByteArray(IWaveformDataTable waveformData, Type sampleDataType, bool isRangeOverrideEnabled, StartIndexLengthPair range)
        {
            if (waveformData == null)
            {
                throw new ArgumentNullException("waveformData");
            }

            int startIndex = isRangeOverrideEnabled ? range.StartIndex : 0;
            int length = isRangeOverrideEnabled ? range.Length : waveformData.NumberOfSamples;
            if (startIndex < 0 || length < 0 || startIndex + length > waveformData.NumberOfSamples)
            {
                throw new ArgumentOutOfRangeException("range");
            }

            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    for (int i = startIndex; i < startIndex + length; i++)
                    {
                        WriteSample(writer, sampleDataType, waveformData.GetRawValue(i));
                    }
                }

                return stream.ToArray();
            }
        }

        private static void WriteSample(BinaryWriter writer, Type sampleDataType, double rawValue)
        {
            switch (Type.GetTypeCode(sampleDataType))
            {
                case TypeCode.SByte:
                    writer.Write(Convert.ToSByte(rawValue));
                    break;
                case TypeCode.Byte:
                    writer.Write(Convert.ToByte(rawValue));
                    break;
                case TypeCode.Int16:
                    writer.Write(Convert.ToInt16(rawValue));
                    break;
                case TypeCode.UInt16:
                    writer.Write(Convert.ToUInt16(rawValue));
                    break;
                case TypeCode.Int32:
                    writer.Write(Convert.ToInt32(rawValue));
                    break;
                case TypeCode.UInt32:
                    writer.Write(Convert.ToUInt32(rawValue));
                    break;
                case TypeCode.Single:
                    writer.Write((float)rawValue);
                    break;
                case TypeCode.Double:
                    writer.Write(rawValue);
                    break;
                default:
                    throw new NotSupportedException("Waveform samples of type " + sampleDataType + " cannot be stored.");
            }
        }
    }
}
