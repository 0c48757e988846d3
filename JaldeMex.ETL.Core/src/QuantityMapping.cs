using System.ComponentModel;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
	public class QuantityMapping : ResourceMapping
	{
		private double scalingFactor = 1;
		
		/// <summary>
		/// Gets the scaling factor that was applied to the start quantity to match the end quantity.
		/// </summary>
		/// <value>
		/// The scaling factor.
		/// </value>
		[XmlElement("ScalingFactor")]
		public double ScalingFactor
		{
			get
			{
				// Zero is also rewritten here, not only in the setter, because XmlSerializer or a
				// default-constructed instance can leave the field at zero; readers therefore
				// never see zero and can divide by the factor.
				if (this.scalingFactor == 0)
					this.scalingFactor = 1;
				return scalingFactor;
			}
			set
			{
				// Zero becomes one, so a missing or zero factor means no scaling; negatives and
				// other values pass through unchanged.
				if (value == 0)
					this.scalingFactor = 1;
				else
					scalingFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [is retained].
		/// </summary>
		/// <value><c>true</c> if [is retained]; otherwise, <c>false</c>.</value>
		[XmlIgnore]
		[Browsable(false)]
		public bool IsRetainedFromPreviousLookup { get; set; }


		/// <summary>
		/// Creates a mapping from the data resource.
		/// </summary>
		/// <param name="quantity">The quantity.</param>
		/// <returns></returns>
		public static QuantityMapping FromDataResource(DataResource quantity)
		{
			// A null resource yields a null mapping rather than an exception, so callers must
			// check the result.
			if (quantity == null)
				return null;
			QuantityMapping ret = new QuantityMapping
			{
				StartID = quantity.ResourceID,
				StartName = quantity.ResourceName,
				StartNameSpace = quantity.ResourceNamespace,
				ResourceType = quantity.ResourceType,
			};
			return ret;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public QuantityMapping Clone()
		{
			// Copies the flag marked XmlIgnore as well, so a clone keeps state that serialization
			// would drop.
			QuantityMapping mapping = new QuantityMapping
			{
				EndName = this.EndName,
				IsDownstream = this.IsDownstream,
				ResourceType = this.ResourceType,
				StartID = this.StartID,
				StartName = this.StartName,
				StartNameSpace = this.StartNameSpace,
				ScalingFactor = this.ScalingFactor,
				IsRetainedFromPreviousLookup = this.IsRetainedFromPreviousLookup
			};
			return mapping;
		}
	}
}
