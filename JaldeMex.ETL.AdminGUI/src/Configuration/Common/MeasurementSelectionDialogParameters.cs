using System;
using System.Collections.Generic;

namespace JaldeMex.ETL.Configuration.Common
{
    /// <summary>
    /// What a measurement selection dialog offers: a given list of names, or names it looks up
    /// itself through <see cref="LookupMeasurementNamesMethod"/>.
    /// </summary>
    public class MeasurementSelectionDialogParameters
    {
        /// <summary>
        /// Gets or sets whether the dialog looks the names up itself instead of showing
        /// <see cref="MeasurementNames"/>.
        /// </summary>
        public bool IsLookupMeasurementsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the names the dialog offers.
        /// </summary>
        public List<string> MeasurementNames { get; set; }

        /// <summary>
        /// Gets or sets the method that finds the measurement names, e.g. by asking the load task.
        /// </summary>
        public Func<DiscoveredResourceNames> LookupMeasurementNamesMethod { get; set; }
    }
}
