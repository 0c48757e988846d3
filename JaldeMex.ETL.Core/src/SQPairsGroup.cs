/*
 * Groups SQData pairs that share one output file, together with a shared tuple list, a flag for
 * where pair data lives, and a position counter serialized as PairGroupPositionCounter. A new
 * group starts with empty lists, an empty counter, and data located in the shared output tuples.
 * Clone copies the structure and copies the data only when asked.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace JaldeMex.ETL.Core
{
    /// <>
    /// Groups SQData that will be passed through the same output Json/XML data file
    /// </>
    public class SQPairsGroup
    {
        private PositionCounter m_positionCounter;
        private PairDataLocationType m_PairDataLocation;
        private List<SQData> m_Pairs = null;
        private List<TVTuple> m_OutputData = null;

        public PairDataLocationType PairDataLocation
        {
            get { return m_PairDataLocation; }
            set { m_PairDataLocation = value; }
        }

        public List<SQData> Pairs
        {
            get { return m_Pairs; }
            set { m_Pairs = value; }
        }

        public List<TVTuple> OutputData
        {
            get { return m_OutputData; }
            set { m_OutputData = value; }
        }

        [XmlElement("PairGroupPositionCounter")]
        public PositionCounter PositionCounter
        {
            get { return m_positionCounter; }
            set { m_positionCounter = value; }
        }

        public SQPairsGroup()
        {
            PairDataLocation = PairDataLocationType.InOutputDataTuplesList;
            Pairs = new List<SQData>();
            OutputData = new List<TVTuple>();
            m_positionCounter = new PositionCounter();
        }

        public SQPairsGroup(List<SQData> pairs)
            : this()
        {
            // The chained constructor runs first, so the given list replaces its empty one, and
            // null is kept as given.
            Pairs = pairs;
        }

        /// <>
        /// Clones the structure of the SQPairs group.
        /// Includes the actual data in the tuples only when includeData is set.
        /// </>
        /// <returns></returns>
        public SQPairsGroup Clone(bool includeData)
        {
            SQPairsGroup clone = new SQPairsGroup();
            // The position counter is not copied, so the clone keeps the empty counter from its
            // constructor.
            clone.OutputData = includeData ? TVTuple.CloneTVTuples(OutputData) : new List<TVTuple>();
            clone.PairDataLocation = PairDataLocation;
            // Null pairs are dropped, so three pairs with one null yield two clones. The
            // three-argument SQData constructor used here leaves IntervalMinutes at 0 and
            // PositionCounter null, and it does not copy metadata.
            clone.Pairs = Pairs == null ? null : Pairs.Where(p => p != null).Select(p => includeData ? 
                new SQData(p.Source.Clone(), p.Quantity.Clone(), TVTuple.CloneTVTuples(p.Tuples)) : 
                new SQData(p.Source.Clone(), p.Quantity.Clone(), new List<TVTuple>())).ToList();
            return clone;
        }
    }
}
