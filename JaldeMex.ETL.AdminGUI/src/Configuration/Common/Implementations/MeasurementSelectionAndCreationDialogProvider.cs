using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI.Dialogs;

namespace JaldeMex.ETL.Configuration.Common.Implementations
{
    /// <summary>
    /// The measurement selection and creation dialog found in the application folder: the user picks
    /// one of the measurement names offered or types a new one.
    /// </summary>
    public class MeasurementSelectionAndCreationDialogProvider : MeasurementSelectionAndCreationDialogProviderBase
    {
        private readonly MeasurementDialog _dialog = new MeasurementDialog();

        /// <inheritdoc/>
        public override Form MeasurementSelectionAndCreationDialog => _dialog;

        /// <inheritdoc/>
        public override IEnumerable<string> RequiredConnectionKeys => Enumerable.Empty<string>();

        /// <inheritdoc/>
        public override string SelectedMeasurement => _dialog.DialogResult == DialogResult.OK ? _dialog.Measurement : string.Empty;

        /// <summary>
        /// Offers the names of the parameters, or the names their lookup method finds when lookup is
        /// enabled.
        /// </summary>
        public override void RunInitializeRoutine()
        {
            var parameters = MeasurementSelectionDialogParameters;
            var names = parameters.IsLookupMeasurementsEnabled ? parameters.LookupMeasurementNamesMethod().ResourceNames : parameters.MeasurementNames;
            _dialog.Offer(names ?? Enumerable.Empty<string>());
        }

        private class MeasurementDialog : EditDialogBase
        {
            private readonly ComboBox _measurement;

            public MeasurementDialog()
                : base("Select or Create Measurement")
            {
                _measurement = AddRow("Measurement:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDown });
            }

            public string Measurement => _measurement.Text.Trim();

            public void Offer(IEnumerable<string> names)
            {
                _measurement.Items.Clear();
                _measurement.Items.AddRange(names.ToArray<object>());
                _measurement.Text = string.Empty;
            }
        }
    }
}
