/*
 * Called from the base ComboBoxEditor constructor, this lists the standard name of each time zone
 * IONTimeZoneBase reports. When there is at least one, it preselects the current zone's standard
 * name. A null array leaves the list empty.
 */
using System;

using ValreNex.Tactical.Common.DateTimeUtilities;


namespace JaldeMex.ETL.Core.Data.TypeEditors
{
    public class TimezoneEditor : ComboBoxEditor
    {
        protected override void Initialize()
        {
            TimeZone[] timeZones = IONTimeZoneBase.GetSystemTimeZones();

            if (timeZones != null)
            {
                foreach (TimeZone timeZone in timeZones)
                {
                    ComboBox.Items.Add(timeZone.StandardName);
                }

                if (timeZones.Length > 0)
                {
                    ComboBox.SelectedItem = IONTimeZoneBase.CurrentTimeZone.StandardName; // Default to the local time zone
                }
            }
        }
    }
}
