/*
 * Runs from the base ComboBoxEditor constructor and lists every format string from
 * Utilities.GetAllDateTimeFormatInfo in order, preselecting the first one. An empty list leaves
 * nothing preselected.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.Core.Data.TypeEditors
{
    public class DateFormatEditor : ComboBoxEditor
    {
        protected override void Initialize()
        {
            List<string> dateFormats = Utilities.GetAllDateTimeFormatInfo();
            foreach (string dateFormat in dateFormats)
            {
                ComboBox.Items.Add(dateFormat);
            }

            if (dateFormats.Count > 0)
            {
                ComboBox.SelectedItem = dateFormats[0];
            }
        }
    }
}
