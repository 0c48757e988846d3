/*
 * Holds a name and a scaling factor for a quantity-mapping target; both are set through the
 * constructor and stay writable afterwards.
 */
namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Metadata entity class for a quantity-mapping "target-method" table.
    /// </summary>
    public class QuantityMappingTarget : IQuantityMappingTarget
    {
        private string m_Name;
        private double m_ScalingFactor;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="scalingFactor"></param>
        public QuantityMappingTarget(string name, double scalingFactor)
        {
            this.Name = name;
            this.ScalingFactor = scalingFactor;
        }

        /// <summary>
        /// Properties
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                string str;
                // Null is stored as an empty string, so Name never returns null; the constructor
                // goes through this setter, so that holds from creation.
                str = ((value == null) ? string.Empty : value);
                this.m_Name = str;
            }
        }

        public double ScalingFactor
        {
            get
            {
                return m_ScalingFactor;
            }
            set
            {
                m_ScalingFactor = value;
            }
        }
    }
}
