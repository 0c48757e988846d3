/*
 * Turns a source name into its mapped form with IONEnterpriseUtilities.ValidateIonEnterpriseName
 * and, when group naming is enabled and the name has no group of its own, adds a group prefix. The
 * group used for the name is also written into the source's metadata, unless
 * UpdateSourceMetadataDictionary is false. Group settings come from the constructor or the
 * properties and are read on every call.
 */
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.IONEnterprise.Common.NameMappers
{
    public class GenericIonEnterpriseSourceNameMapper : ISourceNameMapper
    {
        private string m_GroupNameOverride = string.Empty;
        private bool m_IsGroupNameEnabled = false;
        /// <summary>
        /// Defaults to true, so metadata is updated unless a caller turns it off.
        /// </summary>
        private bool m_UpdateSourceMetadataDictionary = true;

        /// <summary>
        /// Leaves group prefixing off with an empty override.
        /// </summary>
        public GenericIonEnterpriseSourceNameMapper()
            :this(string.Empty, false)
        {
        }

        public GenericIonEnterpriseSourceNameMapper(string groupNameOverride, bool enableGroupNameOverride)
        {
            GroupNameOverride = groupNameOverride;
            IsGroupNameEnabled = enableGroupNameOverride;
        }

        public string GroupNameOverride
        {
            get { return m_GroupNameOverride; }
            set { m_GroupNameOverride = value; }
        }

        public bool IsGroupNameEnabled
        {
            get { return m_IsGroupNameEnabled; }
            set { m_IsGroupNameEnabled = value; }
        }

        public bool UpdateSourceMetadataDictionary
        {
            get { return m_UpdateSourceMetadataDictionary; }
            set { m_UpdateSourceMetadataDictionary = value; }
        }

        /// <summary>
        /// Validation supplies the first value of endSourceName and reports whether the name
        /// already contains a group. If it has none and the override is "GroupA", a validated
        /// "Meter1" becomes "GroupA.Meter1". If it has a group, the name keeps the validated form
        /// and only metadata is updated.
        /// </summary>
        public void MapSourceName(string startSourceName, DataResource source, out string endSourceName)
        {
            bool doesSourceContainGroupName;
            string detectedGroupName;

            IONEnterpriseUtilities.ValidateIonEnterpriseName(startSourceName, out endSourceName, out detectedGroupName, out doesSourceContainGroupName);

            // The override is copied because CheckSourceMetadataForGroupName may change it by ref;
            // the copy keeps the GroupNameOverride property unchanged across calls.
            var tempGroupNameOverride = GroupNameOverride;

            // A group name found in the name takes priority over group prefixing. In that case
            // the name is left unprefixed and only the metadata is updated.
            if (IsGroupNameEnabled && !doesSourceContainGroupName)
            {
                IONEnterpriseSourceQuantityHelper.CheckSourceMetadataForGroupName(source, ref tempGroupNameOverride);

                endSourceName = tempGroupNameOverride + "." + endSourceName;

                UpdateSourceMetadata(source, tempGroupNameOverride);
            }
            else if (doesSourceContainGroupName)
            {
                // This branch runs whether or not IsGroupNameEnabled is set; when the name has no
                // group and prefixing is off, neither name nor metadata changes beyond validation.
                UpdateSourceMetadata(source, detectedGroupName);
            }
        }

        public bool IsExclusive { get; set; }

        /// <summary>
        /// Gates only the metadata write; the name prefixing above happens regardless of this
        /// setting.
        /// </summary>
        private void UpdateSourceMetadata(DataResource source, string groupNameOverride)
        {
            if (UpdateSourceMetadataDictionary)
            {
                IONEnterpriseSourceQuantityHelper.UpdateSourceMetadata(source, groupNameOverride);
            }
        }
    }
}
