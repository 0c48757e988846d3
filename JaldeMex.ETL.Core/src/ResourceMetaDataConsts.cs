/*
 * Gathers string keys for resource metadata entries and an ActionCommandValue enum for actions on
 * a resource. As const fields, the key values are copied into callers at compile time, so changing
 * one needs those callers rebuilt.
 */
namespace JaldeMex.ETL.Core
{
	public static class ResourceMetaDataConsts
	{
		public enum ActionCommandValue
		{
			None,
			Insert,
			Update,
			Delete
		}

		public const string ActionCommandKey = "ActionCommand";
		public const string UniqueIDKey = "UniqueID";
		public const string ResourceDescription = "Description";
		public const string IPAddress = "IPAddress";
		public const string MACAddress = "MACAddress";
		public const string GroupingPrefixForSourceName = "GroupingPrefixForSourceName";
		public const string IsDownstream = "IsDownstream";
		public const string IsLinked = "IsLinked";
		public const string QuantityUnitName = "QuantityUnitName";
		public const string DisplayName = "DisplayName";
	}
}
