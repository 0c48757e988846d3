using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Tactical.Common.PQEvents;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.SMSIntegration;
using JaldeMex.Tactical.Common.Waveforms;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.PowerQuality
{
    /// <summary>
    /// Class that transforms IPQEvents to an IIONEEvent which is intended 
    /// for inserting into IONE.  This implementation is not thread safe.
    /// </summary>
    public class DefaultIONEnterprisePQEventTransformer : IIONEnterprisePQEventTransformer, IPhaseTypeDictionaryProvider
    {
        #region Member Variables
        /// <summary>
        /// Dictionary that maps an event type with another dictionary that maps a phase to a set of quantity names.
        /// </summary>
        private Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>> m_QuantityDictionaryByEventTypeAndPhaseType;
        /// <summary>
        /// Provider of the dictionary that maps PQ Event names to the phase types participating in them.
        /// </summary>
        protected IPhaseTypeDictionaryProvider m_PhaseTypeDictionaryProvider = new SMSToIONEPhaseTypeDictionary();
        /// <summary>
        /// Transformer that is used to transform a phase type into something meaningful for Disturbance and transient lookup.
        /// </summary>
        protected IPhaseTypeLookupKeyProvider m_PhaseTypeLookupKeyProvider = new DefaultPhaseTypeLookupKeyProvider();
        #endregion

        #region Public Properties

        /// <summary>
        /// See <see cref="PhaseTypeDictionaryProvider"/>.  Null
        /// causes <see cref="PhaseTypeDictionary"/> to return null.
        /// </summary>
        public IPhaseTypeDictionaryProvider PhaseTypeDictionaryProvider { get { return m_PhaseTypeDictionaryProvider; } set { m_PhaseTypeDictionaryProvider = value; } }
        /// <summary>
        /// See <see cref="PhaseTypeLookupKeyProvider"/>.  Ideally, this property
        /// should never be null and should automagically be populated in the 
        /// constructor.
        /// </summary>
        public IPhaseTypeLookupKeyProvider PhaseTypeLookupKeyProvider { get {return m_PhaseTypeLookupKeyProvider; } set { m_PhaseTypeLookupKeyProvider = value; } }
        /// <summary>
        /// Contains a dictionary that maps the type of the PQ Event to a
        /// dictionary that maps the Enumerated PQ Phase type to all the 
        /// root quantities names that pertain to that phase for that 
        /// event/phase type combo.
        /// </summary>
        public Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>> QuantityDictionaryByEventTypeAndPhaseType { get { return m_QuantityDictionaryByEventTypeAndPhaseType; } set { m_QuantityDictionaryByEventTypeAndPhaseType = value; } }
        /// <summary>
        /// Reference to the dictionary containing all phase types
        /// </summary>
        public Dictionary<string, List<PQPhaseType>> PhaseTypeDictionary { get { return m_PhaseTypeDictionaryProvider == null ? null : m_PhaseTypeDictionaryProvider.PhaseTypeDictionary; } }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new instance of the DefaultIONEnterprisePQEventTransformer
        /// </summary>
        public DefaultIONEnterprisePQEventTransformer()
        {
            m_QuantityDictionaryByEventTypeAndPhaseType = new Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>>();
        }
        #endregion

        #region - - - - - - - IIONEPQEventTransformer Implementation - - - - - - -

        /// <summary>
        /// This method transforms a SMS Platform PQ Event to an IONEnterprisePQEventV2 
        /// that is intended to be stored in an ION Enterprise Database.
        /// </summary>
        /// <param name="eventToTransform">Reference to the event to transform to an IONEnterprise packet</param>
        /// <param name="newDeviceID">ID of the device from IONE.dbo that is associated with the new PQ Event.</param>
        /// <param name="ionePQEvent">Reference to the resulting IONEnterprisePQEventV2</param>
        /// <returns>Returns true when the transformation is successfully completed.</returns>
        public virtual bool TransformPQEvent(String databaseConnectionString, JaldeMex.Tactical.Common.PQEvents.IPQEvent eventToTransform, int newDeviceID, out IONEnterprisePQEventV2 ionePQEvent)
        {
            bool successfulTransform = false;
            // ionePQEvent is always assigned, even when false is returned, so callers must check
            // the return value rather than test the out value for null.
            ionePQEvent = new IONEnterprisePQEventV2();
            if (eventToTransform != null)
            {
                ionePQEvent.AllDataReceived = eventToTransform.AllDataReceived;
                ionePQEvent.ClassificationName = eventToTransform.ClassificationName;
                ionePQEvent.DeviceDescription = eventToTransform.DeviceDescription;
                // The device ID comes from the caller, not from the source event.
                ionePQEvent.DeviceID = newDeviceID; // This to be determined by the end-user.
                ionePQEvent.Duration = eventToTransform.Duration;
                ionePQEvent.EventDescription = eventToTransform.EventDescription;
                ionePQEvent.EventStateDescription = eventToTransform.EventStateDescription;
                ionePQEvent.EventTimestampLocal = eventToTransform.EventTimestamp.GetTimestampSourceLocal();
                ionePQEvent.EventTimestampUTC = eventToTransform.EventTimestamp.GetTimestampUTC();
                double rawMagnitude;
                // A missing magnitude aborts the whole transform with an exception rather than
                // returning false.
                if (!eventToTransform.GetMagnitudeAsRawValue(out rawMagnitude))
                {
                    throw new ApplicationException("Could not determine the magnitude of an ION:E PQ Event.");
                }
                // The raw magnitude is always stored as an RMS magnitude, whatever kind of event
                // supplied it.
                ionePQEvent.SetMagnitude(rawMagnitude, PQEventMagnitudeType.RMS);
                ionePQEvent.NominalValue = eventToTransform.NominalValue;
                ionePQEvent.WaveformCorrelationID = eventToTransform.WaveformCorrelationID;
                ionePQEvent.Waveforms = eventToTransform.Waveforms;

                // The Get* hooks are virtual, so a subclass can change how cause, effect and their
                // values are derived.
                ionePQEvent.Cause = GetCause(eventToTransform);
                ionePQEvent.CauseValue = GetCauseValue(eventToTransform);
                ionePQEvent.Effect = GetEffect(eventToTransform);
                ionePQEvent.EffectValue = GetEffectValue(eventToTransform);
                byte priority;
                // A source event that does not implement IEventPriorityProvider becomes null here,
                // and GetPriority then returns success with priority 0.
                if (!GetPriority(eventToTransform as IEventPriorityProvider, out priority))
                {
                    throw new ApplicationException("Could not determine priority of an ION:E PQ event");
                }
                ionePQEvent.Priority = priority;

                // EventType is only set when the source event provides one; otherwise it keeps the
                // default value of IONEnterprisePQEventV2.
                if (eventToTransform is IPQEventTypeProvider && ionePQEvent != null)
                {
                    ionePQEvent.EventType = ((IPQEventTypeProvider)eventToTransform).PQEventType;
                }
                successfulTransform = true;
            }  // If the source PQ event contained all required information to perform the transformation perform it.


            return successfulTransform;

        }

        /// <summary>
        /// See <see cref="ValreNex.Tactical.Common.IONEnterpriseUtilities.IIONEnterprisePQEventTransformer.GetCause"/>
        /// Current implementation uses PQEvent.ClassificationName.
        /// </summary>
        /// <param name="pqEvent"></param>
        /// <returns></returns>
        public virtual string GetCause(JaldeMex.Tactical.Common.PQEvents.IPQEvent pqEvent)
        {
            string cause = pqEvent.ClassificationName;
            return cause;
        }

        /// <summary>
        /// See <see cref="ValreNex.Tactical.Common.IONEnterpriseUtilities.IIONEnterprisePQEventTransformer.GetCauseValue"/>
        /// </summary>
        /// <param name="pqEvent"></param>
        /// <returns></returns>
        public virtual string GetCauseValue(IPQEvent pqEvent)
        {
            // Returns an empty string, not null, when no magnitude is available.
            string value = string.Empty;
            double causeValue;
            if (pqEvent.GetMagnitudeAsRawValue(out causeValue))
            {
                // ToString uses the current culture, so the decimal separator in this text depends
                // on the thread culture.
                value = causeValue.ToString();
            }
            return value;
        }



        /// <summary>
        /// See <see cref="ValreNex.Tactical.Common.IONEnterpriseUtilities.IIONEnterprisePQEventTransformer.GetEffect"/>
        /// Current implementation uses PQEvent.ClassificationName.
        /// </summary>
        /// <param name="pqEvent"></param>
        /// <returns></returns>
        public virtual string GetEffect(JaldeMex.Tactical.Common.PQEvents.IPQEvent pqEvent)
        {
            return pqEvent.ClassificationName;
        }

        /// <summary>
        /// See <see cref="ValreNex.Tactical.Common.IONEnterpriseUtilities.IIONEnterprisePQEventTransformer.GetEffectValue"/>
        /// </summary>
        /// <param name="pqEvent"></param>
        /// <returns></returns>
        public virtual string GetEffectValue(IPQEvent pqEvent)
        {
            string effectValue = pqEvent.ClassificationName;
            IPQEventTypeProvider eventTypeProvider;
            IPQEventStateProvider eventStateProvider;
            eventTypeProvider = pqEvent as IPQEventTypeProvider;
            eventStateProvider = pqEvent as IPQEventStateProvider;
            // Without a type provider, the effect value falls back to ClassificationName; with
            // one, the classification name is replaced entirely.
            if(eventTypeProvider != null)
            {
                PQEventType type = eventTypeProvider.PQEventType;
                string stateString = string.Empty;
                // Impulsive and oscillatory events are reported as transients regardless of their
                // state.
                if(type.Equals(PQEventType.Impulsive) || type.Equals(PQEventType.Oscillatory))
                {
                    stateString = "Transient";
                }
                else if(type.Equals(PQEventType.Sags) || type.Equals(PQEventType.Swells) || type.Equals(PQEventType.Interruption) || type.Equals(PQEventType.Harmonics))
                {
                    if(eventStateProvider != null)
                    {
                        // Any state other than Started, Ended or EndedRapidVoltageChange leaves
                        // the state text empty.
                        switch(eventStateProvider.EventState)
                        {
                            case PQEventStateType.Started:
                                stateString = "Disturbance Start";
                                break;

                            case PQEventStateType.Ended:
                            case PQEventStateType.EndedRapidVoltageChange:
                                stateString = "Disturbance End";
                                break;
                        }
                    }
                }
                // A negative correlation ID omits the CSN part. For example, a Sags event that has
                // Started, with correlation ID 17 and two waveforms, gives "Disturbance Start
                // CSN:17 WFC".
                string csnString = pqEvent.WaveformCorrelationID >= 0? string.Format(" CSN:{0}", pqEvent.WaveformCorrelationID):string.Empty;
                string wfcString = (pqEvent.Waveforms != null && pqEvent.Waveforms.Count > 0)? " WFC" : string.Empty;
                // For an event type outside both groups, the state text stays empty, so the result
                // can begin with a space or be empty.
                effectValue = string.Format("{0}{1}{2}",stateString, csnString, wfcString);
            }
            return effectValue;
        }

        /// <summary>
        /// See <see cref="ValreNex.Tactical.Common.IONEnterpriseUtilities.IIONEnterprisePQEventTransformer.GetPriority"/>
        /// </summary>
        /// <param name="pqEvent"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public virtual bool GetPriority(IEventPriorityProvider pqEvent, out byte priority)
        {
            // A null provider counts as success and yields priority 0.
            bool success = true;
            priority = 0x00;
            if (pqEvent != null)
            {
                // The source priorities 1, 2 and 3 map to 0xC0, 0x80 and 0x40 (192, 128 and 64),
                // so a lower source number gives a higher byte value. Source priority 0 maps to 0.
                switch (pqEvent.Priority)
                {
                    case 1:
                        priority = 0xC0;
                        break;

                    case 2:
                        priority = 0x80;
                        break;

                    case 3:
                        priority = 0x40;
                        break;

                    case 0:
                        priority = 0x00;
                        break;

                    default:
                        // Any other source priority returns false and leaves priority at 0, which
                        // makes TransformPQEvent throw.
                        success = false;
                        break;
                }
            }
            return success;

        }

        #endregion

    }
}
