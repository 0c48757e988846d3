using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.PseProviderExtractTask
{
    /// <summary>
    /// Used to separate the site name from the Topic name when loading Topics into the PME database
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pme", Justification = "Using the 'Pme' casing for consistency with other parts of the codebase.")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pse", Justification = "Using the 'Pse' casing for consistency with other parts of the codebase.")]
    public class PseToPmeSourceNameMapper : ISourceNameMapper
    {
        /// <summary>
        /// When a Topic name can't be split on determining site name, use the default
        /// </summary>
        public string DefaultSiteName { get; set; }

        /// <summary>
        /// Get or set a value indicating whether the mapper should include the device/cluster name in generating both site and source names
        /// </summary>
        public bool IncludeClusterInMapping { get; set; }

        /// <summary>
        /// Get or set a value indicating whether the mapping is exclusive
        /// </summary>
        public bool IsExclusive { get; set; }

        /// <summary>
        /// Maps the source name into a site part and a source part, separated by a period,
        /// truncated to at most 99 characters
        /// </summary>
        /// <param name="startSourceName">The source name to split into 2 parts</param>
        /// <param name="startSourceInfo">The DataResource object that contains contextual information about the source name</param>
        /// <param name="endSourceName">Where the source name is loaded into storage as(will be used as the source name) </param>
        public void MapSourceName(string startSourceName, DataResource startSourceInfo, out string endSourceName)
        {
            // Null and empty names pass through unchanged; no site part or default site name is
            // applied to them.
            if (string.IsNullOrEmpty(startSourceName))
            {
                // retain the original value
                endSourceName = startSourceName;
            }
            else
            {
                string sitePart = string.Empty;
                string sourcePart = string.Empty;
                string devicePart = string.Empty;

                if (startSourceName.Contains('.'))
                {
                    // The device part keeps its trailing period, e.g. "dev.a.b" gives "dev.", so
                    // it can be prefixed back on later without adding a separator.
                    devicePart = startSourceName.Substring(0, startSourceName.IndexOf('.') + 1);
                    int initialDeviceLength = this.IncludeClusterInMapping ? devicePart.Length : 0;

                    // At least one leading segment is always dropped; further ones are dropped
                    // only while a period remains and the length (plus the device part when
                    // clusters are included) exceeds 99. Example: "dev.a.b" becomes "a.b".
                    do
                    {
                        startSourceName = startSourceName.Remove(0, startSourceName.IndexOf('.') + 1);
                    }
                    while (startSourceName.Contains('.') && ((startSourceName.Length + initialDeviceLength) > 99));                    
                }

                // default to returning two equally-divided elements
                int sourceParts = 2;

                // The device part is empty when the name had no period, so a period-free name gets
                // nothing prepended here.
                if (this.IncludeClusterInMapping)
                {
                    // return three equally-divided elements
                    startSourceName = devicePart + startSourceName;
                    sourceParts = 3;
                }

                // split the source name
                var topicNameParts = startSourceName.Split('.');

                // zero means the name has no period at all.
                int periodCount = topicNameParts.Length - 1;

                // take source parts, unless topic part count is less than that, then have one part of the source name
                int collectionCount = (periodCount > (sourceParts - 1)) ? sourceParts : periodCount;

                // The site takes the first collectionCount segments and the source takes the rest,
                // both joined with underscores. Example with two parts: "a.b.c" gives site "a_b"
                // and source "c"; with a single period, "a.b" gives site "a" and source "b".
                if (periodCount > 0)
                {
                    // mutiple values for site name

                    // catenate the site parts together
                    for (int i = 0; i < collectionCount; i++)
                    {
                        sitePart = sitePart + topicNameParts[i] + "_";
                    }

                    // remove the final underscore from the end of the site name
                    sitePart = sitePart.Remove(sitePart.Length - 1);            

                    // catenate the rest of the source name elements together
                    for (int i = collectionCount; i <= periodCount; i++)
                    {
                        sourcePart = sourcePart + topicNameParts[i] + "_";
                    }

                    // remove the final underscore from the end of the source part
                    sourcePart = sourcePart.Remove(sourcePart.Length - 1);            
                }
                else
                {
                    // use the default site name
                    sitePart = this.DefaultSiteName;
                    // With no period the whole name becomes the source part, so the result is
                    // DefaultSiteName followed by a period and the name.
                    sourcePart = startSourceName;
                }

                // reassemble the parts into the full source name
                string returnSourceString =
                    string.Format(CultureInfo.InvariantCulture, "{0}.{1}", sitePart, sourcePart);
                
                // truncate the returned source name to at most 99 characters
                endSourceName = (returnSourceString.Length > 99) ? returnSourceString.Substring(0, 99) : returnSourceString;
            }
        }
    }
}
