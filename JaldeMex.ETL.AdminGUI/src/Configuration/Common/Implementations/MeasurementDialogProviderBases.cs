using System.Collections.Generic;
using System.Windows.Forms;

namespace JaldeMex.ETL.Configuration.Common.Implementations
{
    /// <summary>
    /// Base of the measurement selection and creation dialog plug-ins; the admin GUI finds
    /// classes derived from it in the application folder and uses the first.
    /// </summary>
    public abstract class MeasurementSelectionAndCreationDialogProviderBase : IMeasurementSelectionAndCreationDialogProvider
    {
        /// <inheritdoc/>
        public abstract Form MeasurementSelectionAndCreationDialog { get; }

        /// <inheritdoc/>
        public MeasurementSelectionDialogParameters MeasurementSelectionDialogParameters { get; set; }

        /// <summary>
        /// Gets or sets the provider of the selection part of the dialog.
        /// </summary>
        public IMeasurementSelectionDialogProvider MeasurementSelectionDialogProvider { get; set; }

        /// <summary>
        /// Gets or sets the provider of the creation part of the dialog.
        /// </summary>
        public IMeasurementCreationDialogProvider MeasurementCreationDialogProvider { get; set; }

        /// <inheritdoc/>
        public abstract IEnumerable<string> RequiredConnectionKeys { get; }

        /// <inheritdoc/>
        public abstract string SelectedMeasurement { get; }

        /// <inheritdoc/>
        public abstract void RunInitializeRoutine();
    }

    /// <summary>
    /// Base of the plug-ins that supply the selection part of the dialog.
    /// </summary>
    public abstract class MeasurementSelectionDialogProviderBase : IMeasurementSelectionDialogProvider
    {
    }

    /// <summary>
    /// Base of the plug-ins that supply the creation part of the dialog.
    /// </summary>
    public abstract class MeasurementCreationDialogProviderBase : IMeasurementCreationDialogProvider
    {
    }
}
