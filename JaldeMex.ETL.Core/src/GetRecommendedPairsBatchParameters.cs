/*
 * Holds the state of one step of a batched pair lookup: how many items a step covers, where the
 * lookup currently is, and whether it has finished. Every property is a plain read-write value, so
 * the caller advances CurrentPositionIndex and sets IsLookupOperationComplete itself.
 */
using System;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Class containing properties that allow a given batch step of the look up operation to happen.
    /// </summary>
    public class GetRecommendedPairsBatchParameters : IGetRecommendedPairsBatchParameters
    {
        protected int m_StepSize;
        protected int m_CurrentPositionIndex;
        protected bool m_IsLastItemInCurrentBatch;
        protected bool m_IsLookupOperationComplete;

        /// <summary>
        /// Constructor
        /// </summary>
        public GetRecommendedPairsBatchParameters(int stepSize)
        {
            // Zero or negative step sizes are rejected here, but the StepSize setter stores any
            // value it is given, so this check holds only at construction.
            if (stepSize <= 0)
            {
                throw new ArgumentException("Step size must be greater than zero.");
            }

            this.StepSize = stepSize;
            // A new lookup starts at index 0 and is not complete.
            this.CurrentPositionIndex = 0;
            this.IsLookupOperationComplete = false;
        }

        /// <summary>
        /// Properties
        /// </summary>
        public int StepSize
        {
            get
            {
                return m_StepSize;
            }
            set
            {
                m_StepSize = value;
            }
        }

        public int CurrentPositionIndex
        {
            get
            {
                return m_CurrentPositionIndex;
            }

            set
            {
                m_CurrentPositionIndex = value;
            }
        }

        public bool IsLookupOperationComplete
        {
            get
            {
                return m_IsLookupOperationComplete;
            }
            set
            {
                m_IsLookupOperationComplete = value;
            }
        }
    }
}
