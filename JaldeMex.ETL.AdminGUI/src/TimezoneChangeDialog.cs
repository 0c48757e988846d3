using System;
using System.Linq;
using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI.Dialogs;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Lets the user pick the time zone of the selected sources from the system's time zones.
    /// </summary>
    public class TimezoneChangeDialog : EditDialogBase
    {
        private readonly ComboBox _timeZones;

        /// <summary>
        /// Creates the dialog with <paramref name="timezone"/> preselected (none when null).
        /// </summary>
        public TimezoneChangeDialog(TimeZone timezone)
            : base("Change Time Zone")
        {
            _timeZones = AddRow("Time zone:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "StandardName" });
            var zones = IONTimeZoneBase.GetSystemTimeZones().OrderBy(zone => zone.StandardName).ToArray();
            _timeZones.Items.AddRange(zones);
            if (timezone != null)
            {
                _timeZones.SelectedItem = zones.FirstOrDefault(zone => zone.StandardName == timezone.StandardName);
            }
        }

        /// <summary>
        /// Gets the time zone chosen.
        /// </summary>
        public TimeZone TimeZone => _timeZones.SelectedItem as TimeZone;

        /// <inheritdoc/>
        protected override bool ValidateInput()
        {
            return TimeZone != null || Refuse("Choose a time zone.");
        }
    }
}
