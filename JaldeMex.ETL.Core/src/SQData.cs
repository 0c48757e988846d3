using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Collections;

namespace JaldeMex.ETL.Core
{
    /// <>
    /// Encapsulates source/quantity start pair data.
    /// We can do generic dervivations off of SQData. We can't
    /// do generic derivartion off of a dictionary.
    /// </>
    public class SQData
    {
        /// <summary>
        /// Pairs the extraction source and quantity with their read position and time/value data.
        /// </summary>
        private DataResource source = null;
        private DataResource quantity = null;
        private PositionCounter positionCounter = null;
        private List<TVTuple> tuples = null;
        private int intervalMinutes;
        private IDictionary<string, object> metadata;

        [XmlElement("Source")]
        public DataResource Source
        {
            get { return source; }
            set { source = value; }
        }

        [XmlElement("Quantity")]
        public DataResource Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        [XmlElement("PositionCounter")]
        public PositionCounter PositionCounter
        {
            get {   return positionCounter;            }
            set {   positionCounter = value;         }
        }

        [XmlElement("IntervalMinutes")]
        public int IntervalMinutes
        {
            get { return intervalMinutes; }
            set { intervalMinutes = value; }
        }

        [XmlArray("Tuples")]
        public List<TVTuple> Tuples
        {
            get { return tuples; }
            set { tuples = value; }
        }

        public IDictionary<string, object> Metadata
        {
            // Created on first read, so the getter never returns null unless null is assigned.
            get { if (this.metadata == null) { this.metadata = new Dictionary<string, object>(); } return this.metadata; }
            set { this.metadata = value; }
        }

        public bool IsSetShoulderDataEnabled { get; set; }

        /// <>
        /// Constructs an empty IONPair
        /// </>
        public SQData()
        {
            source = null;
            quantity = null;
            tuples = null;
            // Only this constructor sets the 15-minute default; the others leave IntervalMinutes
            // at 0.
            intervalMinutes = 15;
        }

        /// <>
        /// Constructs an IONPair from an IONSource and an IONQuantity (with no data)
        /// </>
        /// <param name="source"></param>
        /// <param name="quantity"></param>
        public SQData(DataResource source, DataResource quantity)
        {
            this.source = source;
            this.quantity = quantity;
            // Unlike the parameterless constructor, this one starts with an empty tuple list
            // instead of null.
            tuples = new List<TVTuple>();
        }

        /// <>
        /// Constructs an IONPair given an IONSource, IONQuantity and list of TVTuple
        /// </>
        /// <param name="source"></param>
        /// <param name="quantity"></param>
        /// <param name="tuples"></param>
        public SQData(DataResource source, DataResource quantity, List<TVTuple> tuples)
        {
            this.source = source;
            this.quantity = quantity;
            // The caller's list is used directly, not copied.
            this.tuples = tuples;
        }
    }
}
