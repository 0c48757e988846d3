using System.Collections.Generic;
using System.Windows.Forms;

namespace JaldeMex.ETL.Configuration.Common
{
    /// <summary>
    /// Supplies the dialog in which the user selects a measurement of the load target or creates
    /// a new one. Implementations are plug-ins found in the application folder.
    /// </summary>
    public interface IMeasurementSelectionAndCreationDialogProvider
    {
        /// <summary>
        /// Gets the dialog to show; built by <see cref="RunInitializeRoutine"/>.
        /// </summary>
        Form MeasurementSelectionAndCreationDialog { get; }

        /// <summary>
        /// Gets or sets what the selection part of the dialog offers.
        /// </summary>
        MeasurementSelectionDialogParameters MeasurementSelectionDialogParameters { get; set; }

        /// <summary>
        /// Sets the provider of the selection part of the dialog; may be null.
        /// </summary>
        IMeasurementSelectionDialogProvider MeasurementSelectionDialogProvider { set; }

        /// <summary>
        /// Sets the provider of the creation part of the dialog; may be null.
        /// </summary>
        IMeasurementCreationDialogProvider MeasurementCreationDialogProvider { set; }

        /// <summary>
        /// Gets the keys of the connections the dialog needs (given to it through
        /// IConfigurableConnectionInformation).
        /// </summary>
        IEnumerable<string> RequiredConnectionKeys { get; }

        /// <summary>
        /// Gets the measurement chosen when the dialog closed; empty when none was.
        /// </summary>
        string SelectedMeasurement { get; }

        /// <summary>
        /// Prepares the dialog with the current parameters and connections before it is shown.
        /// </summary>
        void RunInitializeRoutine();
    }

    /// <summary>
    /// Supplies the selection part of a measurement selection and creation dialog.
    /// </summary>
    public interface IMeasurementSelectionDialogProvider
    {
    }

    /// <summary>
    /// Supplies the creation part of a measurement selection and creation dialog.
    /// </summary>
    public interface IMeasurementCreationDialogProvider
    {
    }
}
