// Stands in for DevExpress (DevExpress.XtraEditors.Popup); written from the admin GUI's calls, not from the vendor's library.
using System;

namespace DevExpress.XtraEditors.Popup
{
    /// <summary>
    /// Narrows a lookup editor's drop-down list to the items matching the typed text.
    /// </summary>
    internal static class PopupListFilter
    {
        /// <summary>
        /// True when <paramref name="itemText"/> matches <paramref name="typedText"/> under
        /// <paramref name="mode"/> (ignoring case); empty typed text matches every item.
        /// </summary>
        internal static bool Matches(string itemText, string typedText, PopupFilterMode mode)
        {
            if (string.IsNullOrEmpty(typedText))
            {
                return true;
            }
            itemText = itemText ?? string.Empty;
            return mode == PopupFilterMode.Contains
                ? itemText.IndexOf(typedText, StringComparison.CurrentCultureIgnoreCase) >= 0
                : itemText.StartsWith(typedText, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
