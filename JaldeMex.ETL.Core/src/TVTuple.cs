using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// conversion class used for handling different data types
    /// </summary>
    public class TVTuple : IComparable<TVTuple>
    {
        protected Timestamp timestamp = null;
        protected object val = null;

        /// <summary>
        /// A null timestamp makes CompareTo throw, and CloneTVTuples drops the tuple.
        /// </summary>
        [XmlElement("Timestamp")]
        public Timestamp Timestamp
        {
            set { this.timestamp = value; }
            get { return this.timestamp; }
        }

        [XmlElement("Val")]
        public Object Val
        {
            get { return val; }
            set { val = value; }
        }

        [XmlElement("IsValueNumeric")]
        public bool IsValueNumeric
        {
            get { return (isValueNumeric); }
            set { isValueNumeric = value; }
        }
        //for some of our olve data, we dont know if the data will be all numeric or not
        protected bool isValueNumeric = true;

        /// <summary>
        /// default constructor
        /// </summary>
        public TVTuple()
        {
            this.timestamp = null;
            this.val = null;
            // Numeric is the default. The two-argument constructor also leaves it true through the
            // field initializer.
            this.isValueNumeric = true;
        }

        /// <summary>
        /// basic constructor
        /// </summary>
        /// <param name="timestamp">timestamp</param>
        /// <param name="val">value</param>
        public TVTuple(Timestamp timestamp, object val)
        {
            this.timestamp = timestamp;
            this.val = val;
        }

        /// <summary>
        /// basic constructor
        /// </summary>
        /// <param name="timestamp">timestamp</param>
        /// <param name="val">value</param>
        public TVTuple(Timestamp timestamp, object val, bool isValueNumeric)
        {
            this.timestamp = timestamp;
            this.val = val;
            this.isValueNumeric = isValueNumeric;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        public TVTuple(TVTuple copy)
        {
            // The timestamp is copied so the clone's times can change independently. The value
            // object itself is shared.
            this.timestamp = new Timestamp(copy.Timestamp);
            this.val = copy.val;
            this.isValueNumeric = copy.IsValueNumeric;
        }

    #region IComparable<TVTuple> Members

        public int CompareTo(TVTuple other)
        {
            // Ordering uses only the UTC time. Two tuples with the same UTC time compare equal
            // even if their values differ.
            return this.timestamp.TimestampUTC.CompareTo(other.timestamp.TimestampUTC);
        }

    #endregion

        /// <summary>
        /// clone a list of TVTuple
        /// </summary>
        public static List<TVTuple> CloneTVTuples(List<TVTuple> tuplesToClone)
        {
            // Null input gives null, and an empty list gives a new empty list, so callers can tell
            // the two cases apart.
            if (tuplesToClone == null)
                return null;

            if (tuplesToClone.Count == 0)
                return new List<TVTuple>();            

            List<TVTuple> clonedTuples = new List<TVTuple>(tuplesToClone.Count);

            // Null tuples, and tuples with no timestamp, are left out, so the result can be
            // shorter than the input.
            clonedTuples.AddRange
                (
                    tuplesToClone
                        .Where(t => (t != null && t.Timestamp != null))
                        .Select(t => new TVTuple(t))
                );

            return clonedTuples;
        }
    }
}
