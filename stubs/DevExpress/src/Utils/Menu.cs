// Stands in for DevExpress (DevExpress.Utils.Menu); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Menu
{
    /// <summary>
    /// One command of a grid menu. Hidden items are left out when the menu opens.
    /// </summary>
    public class DXMenuItem
    {
        internal DXMenuItem(string caption, Action click)
        {
            Caption = caption;
            Click = click;
            Visible = true;
        }

        public string Caption { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// What choosing the item does.
        /// </summary>
        internal Action Click { get; }
    }

    /// <summary>
    /// A menu item holding further items.
    /// </summary>
    public class DXSubMenuItem : DXMenuItem
    {
        internal DXSubMenuItem(string caption)
            : base(caption, null)
        {
        }

        public List<DXMenuItem> Items { get; } = new List<DXMenuItem>();
    }
}
