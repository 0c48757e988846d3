/*
 * Base holder for a mapping's inclusion flag, scaling factor and time zone; each property is
 * overridable.
 */
using System;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
	public class ResourceMappingBase
	{
		public virtual bool IsIncluded { get; set; }
		public virtual double ScalingFactor { get; set; }
		public virtual string TimeZone { get; set; }
	}
}
