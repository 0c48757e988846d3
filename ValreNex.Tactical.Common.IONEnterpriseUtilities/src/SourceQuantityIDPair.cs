/*
 * Holds a source id and a quantity id together as one mutable pair. The constructor sets both, and
 * either can be changed later through its setter. The quantity id is a 16-bit short, while the
 * source id is an int.
 */
namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
	public class SourceQuantityIDPair
	{
		private int m_SourceID;
		private short m_QuantityID;

		public SourceQuantityIDPair(int sourceID, short quantityID)
		{
			m_SourceID = sourceID;
			m_QuantityID = quantityID;
		}

		public int SourceID
		{
			get
			{
				return m_SourceID;
			}

			set
			{
				m_SourceID = value;
			}
		}

		public short QuantityID
		{
			get
			{
				return m_QuantityID;
			}

			set
			{
				m_QuantityID = value;
			}
		}
	}
}
