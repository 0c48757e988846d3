using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

namespace JaldeMex.ETL.AdminGUI.Properties
{
    /// <summary>
    /// The admin GUI's texts and button pictures (Properties/Resources.resx). Pictures are kept in
    /// the resources as PNG bytes and handed out as bitmaps.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// Gets the resource manager of Properties/Resources.resx.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("JaldeMex.ETL.AdminGUI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Gets or sets the culture the texts are looked up in; null for the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Gets the "move down" button picture.
        /// </summary>
        internal static Bitmap dn => GetBitmap("dn");

        /// <summary>
        /// Gets the "move up" button picture.
        /// </summary>
        internal static Bitmap up => GetBitmap("up");

        /// <summary>
        /// Gets the "remove" button picture.
        /// </summary>
        internal static Bitmap delete => GetBitmap("delete");

        /// <summary>
        /// Gets the message shown when position counters can't be renamed for lack of an object.
        /// </summary>
        internal static string UpdatePositionCountersFailedDueToRequiredObjectNull => ResourceManager.GetString("UpdatePositionCountersFailedDueToRequiredObjectNull", Culture);

        /// <summary>
        /// Gets the message shown when a renamed position counter's key is already taken.
        /// </summary>
        internal static string UpdatePositionCountersFailedDueToDuplicate => ResourceManager.GetString("UpdatePositionCountersFailedDueToDuplicate", Culture);

        private static Bitmap GetBitmap(string name)
        {
            return new Bitmap(new MemoryStream((byte[])ResourceManager.GetObject(name, Culture)));
        }
    }
}
