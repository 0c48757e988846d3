using System;
using System.IO;
using JaldeMex.Tactical.Common.Waveforms;
using JaldeMex.Tactical.Common.Waveforms.SampleConverters;
using JaldeMex.Tactical.Common.Waveforms.SampleConverters.Factory;
using JaldeMex.Tactical.Common.Waveforms.SampleConverters.Interfaces;
using JaldeMex.Tactical.Common.Waveforms.SampleConverters.OffsetAndScaleConverters;
using IONTimeZoneBase = ValreNex.Tactical.Common.DateTimeUtilities.IONTimeZoneBase;
using TimestampWrapper = ValreNex.Tactical.Common.DateTimeUtilities.TimestampWrapper;
using Utilities = ValreNex.Tactical.Common.DateTimeUtilities.Utilities;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
	/// <summary>
	/// 
	/// Class: IONEnterpriseWaveform
	/// 
	/// Purpose: This concrete class can represent a data chunk in an ION/Enterprise waveform.
	/// Note that it does not have knowledge about where the waveform
	/// is stored, nor should it write itself to any storage facility.
	/// 
	/// </summary>
	public class IONEnterpriseWaveform : IWaveform
	{
		#region private and public class constants
		private const string loc_ExceptionMsg_InvalidWaveformSampleConverter = "Could not retrieve a valid waveform sample converter object.";
		#endregion private and public class constants

		//==============================================================
		#region [public member variables]
		//==============================================================

		//Represents the waveform id
		protected int m_ID;

		//Represents the id of the source from which the waveform was taken 
		protected int m_SourceID;

		//Represents the representative timestamp of the waveform in UTC
		protected DateTime m_TimestampUTC_NoMilliseconds;

		//Represents the representative timestamp of the waveform in the current source's time zone/local time
		protected DateTime m_TimestampSourceLocal_NoMilliseconds;

		//Represents the fraction of a second amount in the time to represent the waveform
		protected float m_FractionOfASecond;

		// We don't do anything with the Quantity for this waveform abstraction from an ISource.
		// However, IONWaveformFactory can use it, and it is the most convenient place to store it.
		protected short m_QuantityID;

		//Represents the date and time in UTC that the source reported as being the time that the waveform trigger tripped/occurred
		//which won't match the representative timestamp
		protected DateTime m_TriggerDateTimeUTC_NoMilliseconds;

		//Represents the fraction of a second amount in the trigger time
		protected float m_TriggerFracOfASec;

		//Represents the date and time in UTC that the source reported at being the first time system capture
		//which won't match the representative timestamp
		protected DateTime m_FirstPointDateTimeUTC_NoMilliseconds;

		//Represents the fraction of a second amount in the first point time
		protected float m_FirstPointFracOfASec;

		//Represents the double version of the fraction of a second, used for making the waveform sample times have sub-second precision
		protected double m_FirstFracOfASec;

		//Represents the sampling frequency of the waveform in hertz
		protected double m_SamplingFrequency;

		//Represents the units/physical value that corresponds to 1 unit of the un-scaled/un-offset waveform sample values
		protected double m_ValueScale;

		//Represents the amount that needs to be added to the un-scaled/un-offset waveform sample values
		//in order to properly show the amplitude of the waveform at each sample time
		protected double m_ValueOffset;

		//Represents the .NET type, using the known ION Enterprise data types in the IONDataType class, that the individual waveform samples are stored as/cast to
		protected string m_DataPointType;

		//Byte array containing the waveform samples as they appear/are stored in the ION Enterprise database - still needs to be transformed
		protected byte[] m_Samples;

		//Contains the transformed samples with the paired sample times as well as the metadata about the waveform
		protected IWaveformDataTable m_WaveformData;

		//Represents the ION Enterprise waveform channel identifier as it appears/is stored in the ION Enterprise database - but can be changed to an alias, if desired
		protected string m_ChannelIdentifier;

		// source local version of: m_TriggerDateTimeUTC_NoMilliseconds
		protected DateTime m_TriggerDateTimeSourceLocal;
		protected bool m_IsSourceLocalTriggerTimeSet;

		// source local version of: m_FirstPointDateTimeUTC_NoMilliseconds
		protected DateTime m_FirstPointDateTimeSourceLocal; 
		protected bool m_IsSourceLocalTimeOfFirstPointSet;

		/// <summary>
		/// Represents whether or not the source-local time was supplied in the 
		/// constructor for this object for the representative timestamp
		/// </summary>
		protected bool m_IsSourceLocalRepresentativeTimestampSet;

		/// <summary>
		/// The units label, passed in when this object is created.
		/// </summary>
		protected string m_UnitsLabel = string.Empty;

		/// <summary>
		/// The phase information.
		/// </summary>
		protected PQPhaseType m_PhaseInfo;

		/// <summary>
		/// This is fixed to IONDefault. The ScaleAndOffsetType setter ignores any value written to
		/// it.
		/// </summary>
		protected const ScaleAndOffsetEquationType c_ScaleAndOffsetEquationType = ScaleAndOffsetEquationType.IONDefault;

		private bool m_IsDatabaseSpm7OrLater;

		private bool m_AllowConvertUtcToLocal;

		private IONTimeZoneBase m_TimeZoneUsedForUtcLocalConversion;
		#endregion [public member variables]

		//==============================================================
		#region private and public methods
		//==============================================================
		/// <summary>
		/// Creates an instance of the ION/Enterprise waveform.
		/// </summary>
		public IONEnterpriseWaveform(bool isDatabaseSpm7OrLater, int ID, int sourceID, bool allowConvertUtcToLocal, IONTimeZoneBase timeZoneUsedForUtcLocalConversion, DateTime timestampUTC, DateTime timestampSourceLocal,
                                        float fractionOfASecond, short quantityID, DateTime timeOfTriggerUTC, float triggerFracOfASec, DateTime timeOfFirstPointUTC,
                                        float firstFracOfASec, double samplingFrequency, double scale, double offset, string dataPointType,
                                        byte[] samples, string channelIdentifier, string unitsLabel)
		{
			m_IsDatabaseSpm7OrLater = isDatabaseSpm7OrLater;
			
            m_ID = ID;
			m_SourceID = sourceID;
			m_TimestampUTC_NoMilliseconds = timestampUTC;
			// Assigning through the property also sets IsSourceLocalRepresentativeTimestampSet to
			// true, so every constructed instance reports the local timestamp as set.
			TimestampSourceLocal_NoMilliseconds = timestampSourceLocal;
			m_FractionOfASecond = fractionOfASecond;
			m_QuantityID = quantityID;
			m_TriggerDateTimeUTC_NoMilliseconds = timeOfTriggerUTC;
			m_TriggerFracOfASec = triggerFracOfASec;
			m_FirstPointDateTimeUTC_NoMilliseconds = timeOfFirstPointUTC;
			m_FirstPointFracOfASec = firstFracOfASec;
			m_SamplingFrequency = samplingFrequency;
			m_ValueScale = scale;
			m_ValueOffset = offset;
			m_DataPointType = dataPointType;
			m_Samples = samples;
			m_ChannelIdentifier = channelIdentifier;
			m_UnitsLabel = unitsLabel;

			m_AllowConvertUtcToLocal = allowConvertUtcToLocal;
			m_TimeZoneUsedForUtcLocalConversion = timeZoneUsedForUtcLocalConversion;
		}
		#endregion

		#region [IIonEnterpriseWaveform methods and properties]
		/// <summary>
		/// Sampling Frequency of the waveform measured in Hertz
		/// </summary>
		public double SamplingFrequency
		{
			get
			{
				return m_SamplingFrequency;
			}
			set
			{
				m_SamplingFrequency = value;
			}
		}

		public double ValueScale
		{
			get
			{
				return m_ValueScale;
			}
			set
			{
				m_ValueScale = value;
			}
		}

		public double ValueOffset
		{
			get
			{
				return m_ValueOffset;
			}
			set
			{
				m_ValueOffset = value;
			}
		}

		public ScaleAndOffsetEquationType ScaleAndOffsetType
		{
			get
			{
				return c_ScaleAndOffsetEquationType;
			}
			set
			{
				// Don't need to do anything for now
			}
		}

		public DateTime FirstPointDateTimeUTC_NoMilliseconds
		{
			get
			{
				return m_FirstPointDateTimeUTC_NoMilliseconds;
			}

			set
			{
				m_FirstPointDateTimeUTC_NoMilliseconds = value;
			}
		}

		public float FirstPointFracOfASec
		{
			get
			{
				return m_FirstPointFracOfASec;
			}

			set
			{
				m_FirstPointFracOfASec = value;
			}
		}

		public DateTime FirstPointDateTimeUTC
		{
			get
			{
				// Whole seconds and the fraction of a second are stored separately. BuildDateTime
				// joins them, for example 12:00:05 plus 0.25 becomes 12:00:05.250.
				DateTime returnTimestamp = Utilities.BuildDateTime(m_FirstPointDateTimeUTC_NoMilliseconds, m_FirstPointFracOfASec);

				return returnTimestamp;
			}

			// This setter, like the other derived-time setters, discards the value. To change the
			// time, set the NoMilliseconds and FracOfASec members instead.
			set
			{
			}
		}

		public TimestampWrapper FirstPointDateTime
		{
			get
			{
				return new TimestampWrapper(FirstPointDateTimeUTC, m_TimeZoneUsedForUtcLocalConversion,
											false, IsDateTimePrecisionLossCorrectionEnabled);
			}
			set
			{
			}
		}

		public DateTime TriggerDateTimeUTC_NoMilliseconds
		{
			get
			{
				return m_TriggerDateTimeUTC_NoMilliseconds;
			}

			set
			{
				m_TriggerDateTimeUTC_NoMilliseconds = value;
			}
		}

		public TimestampWrapper TriggerDateTime
		{
			get
			{
				return new TimestampWrapper(TriggerDateTimeUTC, m_TimeZoneUsedForUtcLocalConversion,
											false, IsDateTimePrecisionLossCorrectionEnabled);
			}
			set
			{
			}
		}

		public float TriggerFracOfASec
		{
			get
			{
				return m_TriggerFracOfASec;
			}
			set
			{
				m_TriggerFracOfASec = value;
			}
		}

		public DateTime TriggerDateTimeUTC
		{
			get
			{
				DateTime returnTimestamp = Utilities.BuildDateTime(m_TriggerDateTimeUTC_NoMilliseconds, m_TriggerFracOfASec);

				return returnTimestamp;
			}

			set
			{
			}
		}

		public DateTime RepresentativeTimestampUTC
		{
			get
			{
				return WaveformTimestampUTC;
			}

			set
			{
			}
		}

		public TimestampWrapper RepresentativeTimestamp
		{
			get
			{
				return new TimestampWrapper(RepresentativeTimestampUTC, m_TimeZoneUsedForUtcLocalConversion,
											false, IsDateTimePrecisionLossCorrectionEnabled);
			}
			set
			{
			}
		}

		public bool IsSourceLocalRepresentativeTimestampSet
		{
			get
			{
				return m_IsSourceLocalRepresentativeTimestampSet;
			}

			set
			{
				m_IsSourceLocalRepresentativeTimestampSet = value;
			}
		}

		public DateTime WaveformTimestampUTC
		{
			get
			{
				DateTime returnTimestamp = Utilities.BuildDateTime(m_TimestampUTC_NoMilliseconds, m_FractionOfASecond);

				return returnTimestamp;
			}
		}

		public DateTime WaveformTimestampSourceLocal
		{
			get
			{
				DateTime returnTimestamp = Utilities.BuildDateTime(TimestampSourceLocal_NoMilliseconds, m_FractionOfASecond);
				return returnTimestamp;
			}
			set
			{
			    // Milliseconds are dropped here, and the getter adds m_FractionOfASecond back.
			    // Writing 12:00:05.700 with a fraction of 0.25 therefore reads back as
			    // 12:00:05.250. Kind is also reset to Unspecified.
			    TimestampSourceLocal_NoMilliseconds = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
			}
		}

		protected DateTime TimestampSourceLocal_NoMilliseconds
		{
			get
			{
				return m_TimestampSourceLocal_NoMilliseconds;
			}

			set
			{
				m_TimestampSourceLocal_NoMilliseconds = value;
                IsSourceLocalRepresentativeTimestampSet = true;
			}
		}

		public DateTime FirstPointDateTimeSourceLocal
		{
			get
			{
				return m_FirstPointDateTimeSourceLocal;
			}

			set
			{
				m_FirstPointDateTimeSourceLocal = value;
				IsSourceLocalTimeOfFirstPointSet = true;
			}
		}

		public bool IsSourceLocalTimeOfFirstPointSet
		{
			get
			{
                return m_IsSourceLocalTimeOfFirstPointSet;
			}
			set
			{
				m_IsSourceLocalTimeOfFirstPointSet = value;
			}
		}

		public DateTime TriggerDateTimeSourceLocal
		{
			get
			{
				return m_TriggerDateTimeSourceLocal;
			}

			set
			{
				m_TriggerDateTimeSourceLocal = value;
				IsSourceLocalTriggerTimeSet = true;
			}
		}

		public bool IsSourceLocalTriggerTimeSet
		{
			get
			{
                return m_IsSourceLocalTriggerTimeSet;
			}
			set
			{
				m_IsSourceLocalTriggerTimeSet = value;
			}
		}

		public IWaveformDataTable WaveformData
		{
			get
			{
				// The table is rebuilt whenever it is null or empty, so an assigned table with
				// zero samples is replaced on the next read.
				if (m_WaveformData == null || m_WaveformData.NumberOfSamples == 0)
				{
					m_WaveformData = GetTransformedWaveformData();
				}

				return m_WaveformData;
			}

			set
			{
                m_WaveformData = value;
			}
		}
		#endregion

		#region [IWaveform methods and properties]

		public Type SampleDataType
		{
			get
			{
				Type waveformSampleDataType = IONWaveformSampleConverterFactory.GetDataTypeFromIONWaveformDataPointTypeString(m_DataPointType);

				return waveformSampleDataType;
			}
			set
			{
				// no action
			}
		}

		public string ChannelIdentifier
		{
			get
			{
				return m_ChannelIdentifier;
			}
			set
			{
                m_ChannelIdentifier = value;
			}
		}

		/// <summary>
		/// The alias always returns the channel identifier, and any alias that is set is discarded.
		/// </summary>
		public string ChannelIdentifierAlias
		{
			get
			{
				return ChannelIdentifier;
			}
			set
			{
                // no action
			}
		}

		public string UnitsLabel
		{
			get
			{
				return m_UnitsLabel;
			}

			set
			{
				m_UnitsLabel = value;
			}
		}

		public PQPhaseType PhaseInfo
		{
			get
			{
				return m_PhaseInfo;
			}

			set
			{
				m_PhaseInfo = value;
			}
		}

		public virtual string UniqueStringID
		{
			get
			{
				return WaveformUtilities.GetNonUserFacingStringID(this);
			}
		}

		public virtual string DataSourceID
		{
            get { return m_DataSourceID; }
            set { m_DataSourceID = value; }
		}

		public virtual string MeasurementID
		{
			get
			{
                return m_MeasurementID;
			}

			set
			{
                m_MeasurementID = value;
			}
		}
		#endregion [IWaveform methods and properties]

		//==============================================================
		#region [public IONEnterpriseWaveform properties]
		//==============================================================
		/// <summary>
		/// Returns the ION Enterprise ID of this waveform.
		/// </summary>
		public int IONEnterpriseWaveformID
		{
			get
			{
				return m_ID;
			}
		}

		public int SourceID
		{
			get
			{
				return m_SourceID;
			}
		}

		public bool IsDateTimePrecisionLossCorrectionEnabled
		{
			get
			{
				return m_IsDateTimePrecisionLossCorrectionEnabled;
			}
			set
			{
				m_IsDateTimePrecisionLossCorrectionEnabled = value;
			}
		}
		#endregion

		//==============================================================
		#region [private and protected member variables - ION specific]
		//==============================================================
		private bool m_IsDateTimePrecisionLossCorrectionEnabled = true;
		#endregion [private and protected member variables - ION specific]

		#region [IPhasedWaveform methods and properties]

		private string m_DataSourceID;
		private string m_MeasurementID;

		protected virtual WaveformDataTable GetTransformedWaveformData()
		{
			// Use TimeOfFirstPoint as TimeOfFirstSample so that all sample times aren't set one sample period (1/samplingFrequency) early.
			WaveformDataTable waveformData = new WaveformDataTable(FirstPointDateTimeUTC, SamplingFrequency);
			double offset = ValueOffset;
			double scale = ValueScale;
			byte[] waveformSamples = m_Samples;

			double sampleTime;

			if (waveformSamples != null)
			{
				IWaveformSampleConverter waveformSampleConverter = GetWaveformSampleConverter();

				using (MemoryStream memoryStream = new MemoryStream(waveformSamples))
				{
					using (BinaryReader binaryReader = new BinaryReader(memoryStream))
					{
						// Each call must consume exactly one sample from the reader. If the byte
						// array length is not a multiple of the sample size, the last read can go
						// past the end and throw.
						for (int i = 0; memoryStream.Position < memoryStream.Length; i++)
						{
							double transformedSample = waveformSampleConverter.GetConvertedWaveformSampleValue(binaryReader, offset, scale, out sampleTime);

							waveformData.AddTimestampValuePair(i, transformedSample, sampleTime);
						}
					}
				}
			}

			return waveformData;
		}

		private IWaveformSampleConverter GetWaveformSampleConverter()
		{
			IONWaveformSampleConverterFactory sampleConverterFactory = new IONWaveformSampleConverterFactory(m_DataPointType);

			IOffsetAndScaleValueConverter offsetAndScaleValueConverter = new IONWaveformOffsetAndScaleValueConverter(ValueOffset, ValueScale);

			IWaveformSampleConverter waveformSampleConverter = sampleConverterFactory.GetInstance(offsetAndScaleValueConverter);
			if (waveformSampleConverter == null)
			{
				// An unrecognised m_DataPointType surfaces here as an ApplicationException when
				// the waveform data is first read.
				throw new ApplicationException(loc_ExceptionMsg_InvalidWaveformSampleConverter);
			}

			return waveformSampleConverter;
		}
		#endregion [private and protected methods]
	}
}
