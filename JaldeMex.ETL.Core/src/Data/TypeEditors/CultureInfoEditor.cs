/*
 * Runs from the base ComboBoxEditor constructor and fills the list with the name of each culture
 * from Utilities.GetAllCultureInfo, preselecting the first one. An empty array leaves nothing
 * preselected.
 */
using System.Windows.Forms;
using System.Globalization;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.Core.Data.TypeEditors
{
    public class CultureInfoEditor : ComboBoxEditor
    {
        protected override void Initialize()
        {
            CultureInfo[] cultureInfos = Utilities.GetAllCultureInfo();
            foreach (CultureInfo ci in cultureInfos)
            {
                ComboBox.Items.Add(ci.Name);
            }

            if (cultureInfos.Length > 0)
            {
                ComboBox.SelectedItem = cultureInfos[0].Name;
            }
        }
    }
}
