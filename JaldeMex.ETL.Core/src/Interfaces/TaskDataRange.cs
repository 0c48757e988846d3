namespace JaldeMex.ETL.Core.Interfaces
{
    /// <summary>
    /// The quantity mapping filter update task.
    /// </summary>
    public class IQuantityMappingFilterUpdateTask
    {
        /// <summary>
        /// Gets or sets a value indicating whether the quantity mapping filter should be automatically updated.
        /// </summary>
        public bool IsAutoQuantityFilterUpdateFeatureEnabled { get; set; }

        /// <summary>
        /// Gets or sets the quantity mapping filter.
        /// </summary>
        public string QuantityMappingFilter { get; set; }
    }

    /// <summary>
    /// The task data range constants.
    /// </summary>
    public static class TaskDataRangeConstants
    {
        /// <summary>
        /// The upper bound description.
        /// </summary>
        public static readonly string UpperBoundDescription = "Upper";

        /// <summary>
        /// The lower bound description.
        /// </summary>
        public static readonly string LowerBoundDescription = "Lower";
    }
}
