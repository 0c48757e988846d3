/*
 * Builds a fixed lookup from event names to the phase types taking part in them and exposes it
 * through the PhaseTypeDictionary property. The constructor allocates the dictionary and then
 * fills it once through PopulateDictionary. The property hands out the same dictionary instance
 * the class holds, so changes made by a caller are seen by every other user of this object. Many
 * keys share one list instance, so changing the list behind one key changes it for every key added
 * with that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Tactical.Common.Waveforms;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.SMSIntegration
{
    /// <summary>
    /// Dictionary that maps the PQ Event (transient/disturbance) names 
    /// to the phase types that participate in that PQ Event.
    /// </summary>
    public class SMSToIONEPhaseTypeDictionary : IPhaseTypeDictionaryProvider
    {

        #region Interface Implementations
        /// <summary>
        /// See <see cref="ValreNex.Tactical.Common.IONEnterpriseUtilities.SMSIntegration.IPhaseTypeDictionaryProvider.PhaseTypeDictionary"/>
        /// </summary>
        public Dictionary<string, List<JaldeMex.Tactical.Common.Waveforms.PQPhaseType>> PhaseTypeDictionary { get { return m_phaseTypeDictionary; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs the dictionary and populates it with all mappings.
        /// </summary>
        public SMSToIONEPhaseTypeDictionary()
        {
            // The dictionary must exist before PopulateDictionary runs, because that method only
            // adds to the field; reversing these two lines would throw a NullReferenceException.
            m_phaseTypeDictionary = new Dictionary<string, List<PQPhaseType>>();
            // Dictionary.Add throws ArgumentException on a duplicate key, so a name repeated in
            // PopulateDictionary makes this constructor throw. Calling PopulateDictionary a second
            // time on the same instance would also throw, at the first key, "Impulsive Trans".
            PopulateDictionary();
        }
        #endregion

        #region Protected Member Variables
        /// <summary>
        /// Dictionary that holds value type mapping information.
        /// </summary>
        protected Dictionary<string, List<PQPhaseType>> m_phaseTypeDictionary;
        #endregion
        
        #region Protected Methods
        /// <summary>
        /// Populates the Phase Type dictionary with all required mappings.
        /// If the information below is altered for cause, each and every client 
        /// of this dictionary should be checked that they are still using 
        /// the mapping in a valid way.  
        /// </summary>
        protected void PopulateDictionary()
        {

            // Keys are matched with the default string comparer, which is case-sensitive and
            // exact, so a lookup must use the same spelling and spacing, for example "Sag Ia" and
            // not "sag ia".
            List<PQPhaseType> phaseTypeAny = new List<PQPhaseType>();
            phaseTypeAny.Add(PQPhaseType.Any);
            m_phaseTypeDictionary.Add("Impulsive Trans", phaseTypeAny);

            // This one list backs every phase A current key below, so each of those keys returns
            // the same single-entry list.
            List<PQPhaseType> phaseA = new List<PQPhaseType>();
            phaseA.Add(PQPhaseType.Ia);
            m_phaseTypeDictionary.Add("Sag Ia", phaseA);
            m_phaseTypeDictionary.Add("Swell Ia", phaseA);
            m_phaseTypeDictionary.Add("Over Ia", phaseA);
            m_phaseTypeDictionary.Add("Over Ia Dmd", phaseA);
            m_phaseTypeDictionary.Add("Over Ia HS", phaseA);
            m_phaseTypeDictionary.Add("Under Ia", phaseA);
            m_phaseTypeDictionary.Add("Current A cm4", phaseA);

            m_phaseTypeDictionary.Add("Over Current Phase A", phaseA);
            m_phaseTypeDictionary.Add("Under Current Phase A", phaseA);
            m_phaseTypeDictionary.Add("Current Unbalance Phase A", phaseA);

            m_phaseTypeDictionary.Add("Over Current Demand Phase A", phaseA);

            // The B and C current lists follow the same pattern as phase A, one shared
            // single-entry list per phase.
            List<PQPhaseType> phaseB = new List<PQPhaseType>();
            phaseB.Add(PQPhaseType.Ib);
            m_phaseTypeDictionary.Add("Sag Ib", phaseB);
            m_phaseTypeDictionary.Add("Swell Ib", phaseB);
            m_phaseTypeDictionary.Add("Over Ib", phaseB);
            m_phaseTypeDictionary.Add("Over Ib Dmd", phaseB);
            m_phaseTypeDictionary.Add("Over Ib HS", phaseB);
            m_phaseTypeDictionary.Add("Under Ib", phaseB);

            List<PQPhaseType> phaseC = new List<PQPhaseType>();
            phaseC.Add(PQPhaseType.Ic);
            m_phaseTypeDictionary.Add("Sag Ic", phaseC);
            m_phaseTypeDictionary.Add("Swell Ic", phaseC);
            m_phaseTypeDictionary.Add("Over Ic", phaseC);
            m_phaseTypeDictionary.Add("Over Ic Dmd", phaseC);
            m_phaseTypeDictionary.Add("Over Ic HS", phaseC);
            m_phaseTypeDictionary.Add("Under Ic", phaseC);

            // The Van keys map to the single phase type A, while the Vab keys below map to both A
            // and B, so lookups distinguish one-phase entries from two-phase entries by list
            // length.
            List<PQPhaseType> phaseAphaseCombinedWithN = new List<PQPhaseType>();
            phaseAphaseCombinedWithN.Add(PQPhaseType.A);
            m_phaseTypeDictionary.Add("Sag Van", phaseAphaseCombinedWithN);

            // Entries in a two-phase list keep their insertion order, so "Sag Vab" yields A first
            // and then B.
            List<PQPhaseType> phaseAB = new List<PQPhaseType>();
            phaseAB.Add(PQPhaseType.A);
            phaseAB.Add(PQPhaseType.B);
            m_phaseTypeDictionary.Add("Sag Vab", phaseAB);
            m_phaseTypeDictionary.Add("Swell Vab", phaseAB);
            m_phaseTypeDictionary.Add("Over Vab", phaseAB);
            m_phaseTypeDictionary.Add("Over Vab HS", phaseAB);

            // This list is filled here but first used by the Vbn keys further down; its entries
            // are the same wherever it appears because only the reference is stored.
            List<PQPhaseType> phaseBphaseCombinedWithN = new List<PQPhaseType>();
            phaseBphaseCombinedWithN.Add(PQPhaseType.B);

            m_phaseTypeDictionary.Add("Swell Van", phaseAphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Over Van", phaseAphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Over Van HS", phaseAphaseCombinedWithN);

            m_phaseTypeDictionary.Add("Under Vab", phaseAB);
            m_phaseTypeDictionary.Add("Under Vab HS", phaseAB);

            m_phaseTypeDictionary.Add("Under Van", phaseAphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Under Van HS", phaseAphaseCombinedWithN);


            // Vbc keys get the two-entry list B, C while the Vbn keys on the next lines get the
            // single-entry B list, alternating per event kind.
            List<PQPhaseType> phaseBC = new List<PQPhaseType>();
            phaseBC.Add(PQPhaseType.B);
            phaseBC.Add(PQPhaseType.C);
            m_phaseTypeDictionary.Add("Sag Vbc", phaseBC);
            m_phaseTypeDictionary.Add("Sag Vbn", phaseBphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Swell Vbc", phaseBC);
            m_phaseTypeDictionary.Add("Swell Vbn", phaseBphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Over Vbc", phaseBC);
            m_phaseTypeDictionary.Add("Over Vbc HS", phaseBC);
            m_phaseTypeDictionary.Add("Over Vbn", phaseBphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Over Vbn HS", phaseBphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Under Vbc", phaseBC);
            m_phaseTypeDictionary.Add("Under Vbc HS", phaseBC);
            m_phaseTypeDictionary.Add("Under Vbn", phaseBphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Under Vbn HS", phaseBphaseCombinedWithN);


            // Created ahead of the CA list so both are ready before the C keys below, which
            // alternate between them.
            List<PQPhaseType> phaseCphaseCombinedWithN = new List<PQPhaseType>();
            phaseCphaseCombinedWithN.Add(PQPhaseType.C);

            // The order here is A then C, so "Sag Vca" yields A before C rather than following the
            // name's letter order.
            List<PQPhaseType> phaseCA = new List<PQPhaseType>();
            phaseCA.Add(PQPhaseType.A);
            phaseCA.Add(PQPhaseType.C);
            m_phaseTypeDictionary.Add("Sag Vca", phaseCA);
            m_phaseTypeDictionary.Add("Sag Vcn", phaseCphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Swell Vca", phaseCA);
            m_phaseTypeDictionary.Add("Swell Vcn", phaseCphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Over Vca", phaseCA);
            m_phaseTypeDictionary.Add("Over Vca HS", phaseCA);
            m_phaseTypeDictionary.Add("Over Vcn", phaseCphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Over Vcn HS", phaseCphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Under Vca", phaseCA);
            m_phaseTypeDictionary.Add("Under Vca HS", phaseCA);
            m_phaseTypeDictionary.Add("Under Vcn", phaseCphaseCombinedWithN);
            m_phaseTypeDictionary.Add("Under Vcn HS", phaseCphaseCombinedWithN);
        }
        #endregion
    }
}
