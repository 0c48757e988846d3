using System.Drawing;
using System.IO;
using System.Resources;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// The mapping grids' state icons (AdminGUIResource.resx), kept as PNG bytes and handed out
    /// as a new bitmap on each read.
    /// </summary>
    internal class AdminGUIResource
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// Gets the resource manager of AdminGUIResource.resx.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("JaldeMex.ETL.AdminGUI.AdminGUIResource", typeof(AdminGUIResource).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>Gets the icon of a new mapping.</summary>
        internal static Bitmap add => GetBitmap("add");

        /// <summary>Gets the icon of a selected new mapping.</summary>
        internal static Bitmap add_sel => GetBitmap("add_sel");

        /// <summary>Gets the icon of a changed mapping.</summary>
        internal static Bitmap edit => GetBitmap("edit");

        /// <summary>Gets the icon of a selected changed mapping.</summary>
        internal static Bitmap edit_sel => GetBitmap("edit_sel");

        /// <summary>Gets the icon of an unchanged mapping.</summary>
        internal static Bitmap unchanged => GetBitmap("unchanged");

        /// <summary>Gets the icon of a downstream mapping.</summary>
        internal static Bitmap downstream => GetBitmap("downstream");

        /// <summary>Gets the icon of a selected downstream mapping.</summary>
        internal static Bitmap downstream_sel => GetBitmap("downstream_sel");

        private static Bitmap GetBitmap(string name)
        {
            return new Bitmap(new MemoryStream((byte[])ResourceManager.GetObject(name)));
        }
    }
}
