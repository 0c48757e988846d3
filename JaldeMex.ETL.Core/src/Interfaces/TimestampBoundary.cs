using System;

namespace JaldeMex.ETL.Core.Interfaces
{
    /// <summary>
    /// The timestamp boundary.
    /// </summary>
    public class TimestampBoundary : ITimestampBoundary, ITaskDataBoundary<DateTime>
    {
        #region ITaskDataBoundary Members

        /// <summary>
        /// Gets or sets the boundary.
        /// </summary>
        public DateTime Boundary { get; set; }

        /// <summary>
        /// Gets or sets the boundary type.
        /// </summary>
        public ITaskDataBoundaryType BoundaryType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is boundary exclusive.
        /// </summary>
        public bool IsBoundaryExclusive { get; set; }

        /// <summary>
        /// The is value in bounds.
        /// </summary>
        /// <param name="valueToCheck">
        /// The value to check.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsValueInBounds(DateTime valueToCheck)
        {
            // Exactly the opposite of IsValueOutOfBounds, so with no valid boundary type every
            // value is in bounds.
            return !IsValueOutOfBounds(valueToCheck);
        }

        /// <summary>
        /// The is value out of bounds.
        /// </summary>
        /// <param name="valueToCheck">
        /// The value to check.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsValueOutOfBounds(DateTime valueToCheck)
        {
            // Defaults to in bounds: with a null type, or a type marked both lower and upper or
            // neither, nothing is rejected.
            bool outOfBounds = false;

            // Only check if one or the other boundary, not both
            if (this.BoundaryType != null && (this.BoundaryType.IsLowerBoundary ^ this.BoundaryType.IsUpperBoundary))
            {
                if (this.BoundaryType.IsLowerBoundary)
                {
                    if (this.IsBoundaryExclusive)
                    {
                        // An exclusive lower bound rejects the boundary itself; with a boundary of
                        // 01:00, 01:00 is out and 01:00:01 is in.
                        outOfBounds = valueToCheck <= this.Boundary;
                    }
                    else
                    {
                        // An inclusive lower bound accepts the boundary itself and rejects only
                        // earlier values.
                        outOfBounds = valueToCheck < this.Boundary;
                    }
                }
                else if (this.BoundaryType.IsUpperBoundary)
                {
                    if (this.IsBoundaryExclusive)
                    {
                        // An exclusive upper bound rejects the boundary itself; with a boundary of
                        // 01:00, 01:00 is out and 00:59 is in.
                        outOfBounds = valueToCheck >= this.Boundary;
                    }
                    else
                    {
                        outOfBounds = valueToCheck > this.Boundary;
                    }
                }
            }

            return outOfBounds;
        }

        #endregion
    }
}
