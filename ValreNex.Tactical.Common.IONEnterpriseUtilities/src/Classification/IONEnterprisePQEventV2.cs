/*
 * Holds the data for one power-quality event from ION Enterprise and exposes it through the
 * IPQEventV2 and IPQEventTypeProvider interfaces. Most members are plain get/set pairs over
 * private fields. Three setters (Duration, NominalValue and EnergyDeltaValue) also raise a
 * matching "has been set" flag. SetMagnitude assigns the magnitude and its type together.
 * AllDataReceived combines the duration flag, the nominal flag and the magnitude to say whether
 * the event is complete. The magnitude conversions pass this event to the static PQEventV2
 * helpers, and IONEnterpriseQuantity pairs a short quantity ID with a name and can copy itself.
 */
using System;
using System.Collections.Generic;

using JaldeMex.Tactical.Common.PQEvents;
using JaldeMex.Tactical.Common.Waveforms;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification
{
    public class IONEnterprisePQEventV2 : IPQEventV2, IPQEventTypeProvider
    {
        private byte m_Priority; //IPQEvent property
        private string m_Cause; //NOTE: 2/5/13: This is a string but it is the title of the cause-effect solution, only used for display to the user

        private string m_CauseValue; //NOTE: 2/5/13: This is the cause id/value as a string, used for comparing if equal or not
        private string m_Effect; //NOTE: 2/5/13: This is a string but it is the title of the cause-effect solution, only used for display to the user
        private string m_EffectValue; //NOTE: 2/5/13: This is the effect id/value as a string, used for comparing if equal or not
        /// <summary>
        /// The six quantity fields stay null until a caller assigns them; the constructor creates
        /// only the waveform and sibling lists.
        /// </summary>
        private IONEnterpriseQuantity m_Quantity_Minimum;
        private IONEnterpriseQuantity m_Quantity_Maximum;
        private IONEnterpriseQuantity m_Quantity_Average;
        private IONEnterpriseQuantity m_Quantity_Duration;
        private IONEnterpriseQuantity m_Quantity_Nominal;
        private IONEnterpriseQuantity m_Quantity_EnergyDelta;
        private bool m_AllDataReceived; //Not an IPQEvent property

        /////// From PQEvent v1 interface
        private bool m_EnergyDeltaValueHasBeenSet = false;
        private List<IWaveform> m_Waveforms;
        /// <summary>
        /// A new event starts out marked as using the nominal value set by the device, until
        /// NominalValueType is assigned.
        /// </summary>
        private NominalValueTypes m_NominalValueType = NominalValueTypes.nominalSetByDevice;
        private bool m_NominalValueHasBeenSet = false;
        private bool m_DurationHasBeenSet = false;
        private int m_WaveformCorrelationID;
        private string m_DeviceDescription;
        private double m_EnergyDeltaValue;
        private int m_DeviceID;
        private double m_NominalValue;
        /// <summary>
        /// Null until SetMagnitude is called. MagnitudeValue exposes it, and AllDataReceived checks
        /// HasValue on it.
        /// </summary>
        private Nullable<double> m_Magnitude;
        private TimeSpan m_Duration;
        /// <summary>
        /// Read and written only through the PQEventType property; the EventType property uses the
        /// separate m_EventType field, so setting one leaves the other unchanged.
        /// </summary>
        private PQEventType m_PQEventType = PQEventType.Undefined;
        private string m_EventStateDescription;
        private string m_ClassificationName;
        private string m_EventDescription;
        /// <summary>
        /// The UTC and local timestamps are stored independently: neither setter converts or
        /// updates the other.
        /// </summary>
        private DateTime m_EventTimestampUTC;
        private DateTime m_EventTimestampLocal;
        private PQEventType m_EventType;
        private List<IPQEvent> m_SiblingEvents;
        private PQEventMagnitudeType m_MagnitudeType;
        private string m_PQEventSubtypeDescription;  
        //////////////////////////

        public IONEnterprisePQEventV2()
        {
            // Both lists start empty so that Waveforms and SiblingEvents can be added to right
            // after construction; their setters can later replace them with any list, including
            // null.
            m_Waveforms = new List<IWaveform>();
            m_SiblingEvents = new List<IPQEvent>();
        }

        /// <summary>
        /// Passes this event to the static PQEventV2 helper, which fills the out value and returns
        /// its own success flag.
        /// </summary>
        public bool GetMagnitudeAsPercentOfNominal(out double magnitudeAsPercentOfNominal)
        {
            return PQEventV2.GetMagnitudeValueAsPercentOfNominal(this, out magnitudeAsPercentOfNominal);
        }

        public bool GetMagnitudeAsRawValue(out double magnitudeAsRawValue)
        {
            return PQEventV2.GetMagnitudeValueAsRawValue(this, out magnitudeAsRawValue);
        }

        public DateTime EventTimestampLocal
        {
            get
            {
                return m_EventTimestampLocal;
            }
            set
            {
                m_EventTimestampLocal = value; //Not UTC
            }
        }

        public DateTime EventTimestampUTC
        {
            get
            {
                return m_EventTimestampUTC;
            }
            set
            {
                m_EventTimestampUTC = value; //UTC
            }
        }

        /// <summary>
        /// Builds a new TimestampWrapper from EventTimestampUTC on every read. To change the time
        /// an event reports here, assign EventTimestampUTC, because the getter reads only that.
        /// </summary>
        public TimestampWrapper EventTimestamp
        {
            get
            {
                return new TimestampWrapper( EventTimestampUTC, null, false, true ); //Is UTC
            }
            set 
            {
            }
        }

        public string EventDescription
        {
            get
            {
                return m_EventDescription;
            }
            set
            {
                m_EventDescription = value;
            }
        }

        public string ClassificationName
        {
            get
            {
                return m_ClassificationName;
            }
            set
            {
                m_ClassificationName = value;
            }
        }

        public string EventStateDescription
        {
            get
            {
                return m_EventStateDescription;
            }
            set
            {
                m_EventStateDescription = value;
            }
        }

        /// <summary>
        /// Assigning any TimeSpan marks the duration as set, TimeSpan.Zero included. This flag is
        /// one of the three that AllDataReceived requires.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return m_Duration;
            }
            set
            {
                m_Duration = value;
                this.DurationHasBeenSet = true;
            }
        }

        public PQEventMagnitudeType MagnitudeType
        {
            get
            {
                return m_MagnitudeType;
            }
            set
            {
                m_MagnitudeType = value;
            }
        }

        /// <summary>
        /// True only when MagnitudeType equals PercentOfNominal. A RawValue type, or any other
        /// type, gives false here.
        /// </summary>
        public bool IsMagnitudeAPercentOfNominalValue
        {
            get
            {
                return m_MagnitudeType.Equals( PQEventMagnitudeType.PercentOfNominal );
            }
        }

        public bool IsMagnitudeARawValue
        {
            get
            {
                return m_MagnitudeType.Equals(PQEventMagnitudeType.RawValue);
            }
        }

        /// <summary>
        /// Usually raised by the Duration setter. Setting it to false makes AllDataReceived false
        /// again while the stored duration stays the same.
        /// </summary>
        public bool DurationHasBeenSet
        {
            get
            {
                return m_DurationHasBeenSet;
            }
            set
            {
                m_DurationHasBeenSet = value;
            }
        }

        /// <summary>
        /// Read-only. Within this class only SetMagnitude assigns the backing field, so the value
        /// and its type always change together.
        /// </summary>
        public Nullable<double> MagnitudeValue
        {
            get
            {
                return m_Magnitude;
            }
        }

        /// <summary>
        /// For example, SetMagnitude(85.0, PercentOfNominal) makes MagnitudeValue 85.0,
        /// IsMagnitudeAPercentOfNominalValue true and IsMagnitudeARawValue false.
        /// </summary>
        public void SetMagnitude(double magnitudeValue, PQEventMagnitudeType magnitudeType)
        {
            m_Magnitude = magnitudeValue;
            m_MagnitudeType = magnitudeType;
        }

        /// <summary>
        /// As with Duration, any assignment (0.0 included) marks the nominal value as set, which
        /// AllDataReceived needs.
        /// </summary>
        public double NominalValue
        {
            get
            {
                return m_NominalValue;
            }
            set
            {
                m_NominalValue = value;
                this.NominalValueHasBeenSet = true;
            }
        }

        public NominalValueTypes NominalValueType
        {
            get
            {
                return m_NominalValueType;
            }
            set
            {
                m_NominalValueType = value;
            }
        }

        public bool NominalValueHasBeenSet
        {
            get
            {
                return m_NominalValueHasBeenSet;
            }
            set
            {
                m_NominalValueHasBeenSet = value;
            }
        }

        /// <summary>
        /// Raises EnergyDeltaValueHasBeenSet. The energy delta is not one of the values
        /// AllDataReceived checks.
        /// </summary>
        public double EnergyDeltaValue
        {
            get
            {
                return m_EnergyDeltaValue;
            }
            set
            {
                m_EnergyDeltaValue = value;
                this.EnergyDeltaValueHasBeenSet = true;
            }
        }

        public bool EnergyDeltaValueHasBeenSet
        {
            get
            {
                return m_EnergyDeltaValueHasBeenSet;
            }
            set
            {
                m_EnergyDeltaValueHasBeenSet = value;
            }
        }

        public int DeviceID
        {
            get
            {
                return m_DeviceID;
            }
            set
            {
                m_DeviceID = value;
            }
        }

        public string DeviceDescription
        {
            get
            {
                return m_DeviceDescription;
            }
            set
            {
                m_DeviceDescription = value;
            }
        }

        public int WaveformCorrelationID
        {
            get
            {
                return m_WaveformCorrelationID;
            }
            set
            {
                m_WaveformCorrelationID = value;
            }
        }

        /// <summary>
        /// The getter returns the live list, so changes a caller makes to it show up on this event.
        /// The setter stores the caller's list reference as given.
        /// </summary>
        public List<JaldeMex.Tactical.Common.Waveforms.IWaveform> Waveforms
        {
            get
            {
                return m_Waveforms;
            }
            set
            {
                m_Waveforms = value;
            }
        }

        /// <summary>
        /// The getter is computed each time and needs three things: NominalValueHasBeenSet,
        /// DurationHasBeenSet and a non-null MagnitudeValue. For example, after the Duration and
        /// NominalValue setters but before SetMagnitude it reads false, and after SetMagnitude it
        /// reads true.
        /// </summary>
        public bool AllDataReceived
        {
            get
            {
                return this.NominalValueHasBeenSet && this.DurationHasBeenSet && this.MagnitudeValue.HasValue;
            }
            set
            {
                m_AllDataReceived = value;
            }
        }

        public byte Priority
        {
            get
            {
                return m_Priority;
            }
            set
            {
                m_Priority = value;
            }
        }

        public string Cause
        {
            get
            {
                return m_Cause;
            }
            set
            {
                m_Cause = value;
            }
        }

        public string CauseValue
        {
            get
            {
                return m_CauseValue;
            }
            set
            {
                m_CauseValue = value;
            }
        }

        public string Effect
        {
            get
            {
                return m_Effect;
            }
            set
            {
                m_Effect = value;
            }
        }

        public string EffectValue
        {
            get
            {
                return m_EffectValue;
            }
            set
            {
                m_EffectValue = value;
            }
        }

        /// <summary>
        /// The getter returns the stored list itself, so adding to it changes this event's
        /// siblings.
        /// </summary>
        public List<IPQEvent> SiblingEvents
        {
            get
            {
                return m_SiblingEvents;
            }
            set
            {
                m_SiblingEvents = value;
            }
        }

        public string PQEventSubtypeDescription
        {
            get
            {
                return m_PQEventSubtypeDescription;
            }
            set
            {
                m_PQEventSubtypeDescription = value;
            }
        }

        /// <summary>
        /// Backed by m_EventType, which has no initializer, unlike the PQEventType property below.
        /// </summary>
        public PQEventType EventType
        {
            get
            {
                return m_EventType;
            }
            set
            {
                m_EventType = value;
            }
        }
        
        /// <summary>
        /// Backed by m_PQEventType, which starts as PQEventType.Undefined.
        /// </summary>
        public PQEventType PQEventType
        {
            get
            {
                return m_PQEventType;
            }
            set
            {
                m_PQEventType = value;
            }
        }

        /// <summary>
        /// The quantity properties hold object references, so assigning one shares it with the
        /// caller. Use CopyOf when an independent instance is needed.
        /// </summary>
        public IONEnterpriseQuantity Quantity_Minimum
        {
            get { return m_Quantity_Minimum; }
            set { m_Quantity_Minimum = value; }
        }

        public IONEnterpriseQuantity Quantity_Maximum
        {
            get { return m_Quantity_Maximum; }
            set { m_Quantity_Maximum = value; }
        }

        public IONEnterpriseQuantity Quantity_Average
        {
            get { return m_Quantity_Average; }
            set { m_Quantity_Average = value; }
        }

        public IONEnterpriseQuantity Quantity_Nominal
        {
            get { return m_Quantity_Nominal; }
            set { m_Quantity_Nominal = value; }
        }

        public IONEnterpriseQuantity Quantity_Duration
        {
            get { return m_Quantity_Duration; }
            set { m_Quantity_Duration = value; }
        }

        public IONEnterpriseQuantity Quantity_EnergyDelta
        {
            get { return m_Quantity_EnergyDelta; }
            set { m_Quantity_EnergyDelta = value; }
        }
    }

    /// <summary>
    /// Represents a single ION Enterprise recorded/measured quantity. Needed to handle max/min/avg/dur/nominal
    /// since we may send raw data to a device and have it perform the PQ event classification.
    /// </summary>
    public class IONEnterpriseQuantity
    {
        private short m_QuantityID;
        private string m_QuantityName;

        public IONEnterpriseQuantity( short quantityID, string quantityName )
        {
            m_QuantityID = quantityID;
            m_QuantityName = quantityName;
        }

        public short QuantityID
        {
            get { return m_QuantityID; }
            set { m_QuantityID = value; }
        }

        public string QuantityName
        {
            get { return m_QuantityName; }
            set { m_QuantityName = value; }
        }

        /// <summary>
        /// Returns a new instance with the same ID and name, so changing the copy's properties
        /// later does not affect this one.
        /// </summary>
        public IONEnterpriseQuantity CopyOf()
        {
            return new IONEnterpriseQuantity( m_QuantityID, m_QuantityName );
        }
    }
}
