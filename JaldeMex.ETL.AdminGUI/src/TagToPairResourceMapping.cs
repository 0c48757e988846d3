/*
 * Presents one SourceQuantityMapping (one source and a list of quantities) as a single mapper grid
 * row. Most read-only properties show the source and the first quantity, returning empty strings
 * when parts are missing. Editable properties write through to the wrapped objects and then call
 * RefreshImportFlag, so a row that lacks a source tag, target device or target measurement cannot
 * stay marked for import. FlattenedPairsView expands the row into one pair per quantity, and Clone
 * copies the source and first quantity into a new row.
 */
namespace JaldeMex.ETL.AdminGUI
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using ValreNex.Tactical.Common.DataUtilities;

    using JaldeMex.ETL.Core;

    /// <summary>
    /// Item in the mapper grid
    /// </summary>
    public sealed class TagToPairResourceMapping : ResourceMappingBase
    {
        /// <summary>
        /// RefreshImportFlag runs at once, so a loaded mapping whose Import is true but whose
        /// device name is blank enters the grid with Import set to false.
        /// </summary>
        public TagToPairResourceMapping(JaldeMex.ETL.Core.SourceQuantityMapping sqMapping)
        {
            this.SourceQuantityMapping = sqMapping;
            this.RefreshImportFlag();
        }

        /// <summary>
        /// Used by Clone. It wraps the single quantity in a new list and does not refresh the flag
        /// itself, because Clone's initializer sets IsIncluded, which refreshes.
        /// </summary>
        private TagToPairResourceMapping(JaldeMex.ETL.Core.SourceMapping mapping, JaldeMex.ETL.Core.QuantityMapping quantityMapping)
        {
            this.SourceQuantityMapping = new SourceQuantityMapping(mapping, new List<QuantityMapping>() { quantityMapping });
        }

        public SourceQuantityMapping SourceQuantityMapping { get; private set; }

        public override String TimeZone { get { return this.SourceQuantityMapping.SourceTimezone; } set { this.SourceQuantityMapping.SourceTimezone = value; } }

        /// <summary>
        /// SourceTag is the source's StartName, and it is one of the three fields IsMappingComplete
        /// checks.
        /// </summary>
        public string SourceTag { get { return SourceQuantityMapping.Source.StartName; } set { this.SourceQuantityMapping.Source.StartName = value; } }

        public string SourceStartId { get { return this.SourceQuantityMapping == null || this.SourceQuantityMapping.Source == null ? string.Empty : this.SourceQuantityMapping.Source.StartID; } }

        public string SourceType { get { return this.SourceQuantityMapping == null || this.SourceQuantityMapping.Source == null ? string.Empty : this.SourceQuantityMapping.Source.ResourceType; } }

        public string SourceStartNameSpace { get { return this.SourceQuantityMapping == null || this.SourceQuantityMapping.Source == null ? string.Empty : this.SourceQuantityMapping.Source.StartNameSpace; } }

        public string FirstQuantityStartId { get { return this.SourceQuantityMapping == null || this.SourceQuantityMapping.Quantities == null || this.SourceQuantityMapping.Quantities.FirstOrDefault() == null ? string.Empty : this.SourceQuantityMapping.Quantities.FirstOrDefault().StartID; } }

        public string FirstQuantityNamespace { get { return this.SourceQuantityMapping == null || this.SourceQuantityMapping.Quantities == null || this.SourceQuantityMapping.Quantities.FirstOrDefault() == null ? string.Empty : this.SourceQuantityMapping.Quantities.FirstOrDefault().StartNameSpace; } }

        public string FirstQuantityType
        {
            get
            {
                var firstQuantity = this.SourceQuantityMapping == null || this.SourceQuantityMapping.Quantities == null ? null : this.SourceQuantityMapping.Quantities.FirstOrDefault();
                return firstQuantity == null ? string.Empty : firstQuantity.ResourceType;
            }
        }

        public string SortKey
        {
            get
            {
                var key = new StringBuilder();
                // For source "T1" and first quantity "kWh" the key is "T1:::kWh". A missing part
                // becomes empty, for example ":::kWh". The invariant culture keeps the text the
                // same whatever the UI culture is.
                key.AppendFormat(
                    CultureInfo.InvariantCulture,
                    "{0}:::{1}",
                    this.SourceQuantityMapping != null && this.SourceQuantityMapping.Source != null ? this.SourceQuantityMapping.Source.StartName : string.Empty,
                    this.SourceQuantityMapping == null || this.SourceQuantityMapping.Quantities == null || this.SourceQuantityMapping.Quantities.Count == 0 || this.SourceQuantityMapping.Quantities[0] == null ? string.Empty : this.SourceQuantityMapping.Quantities[0].StartName);
                return key.ToString();
            }
        }

        /// <summary>
        /// It uses the same guards as the properties above and returns an empty string unless both
        /// a source and a non-null first quantity exist.
        /// </summary>
        public string PairKey
            => this.SourceQuantityMapping != null && this.SourceQuantityMapping.Source != null && this.SourceQuantityMapping.Quantities != null && this.SourceQuantityMapping.Quantities.Count != 0 && this.SourceQuantityMapping.Quantities[0] != null
                   ? MappingItemKeyHelper.GetPairKey(this.SourceQuantityMapping.Source, this.SourceQuantityMapping.Quantities.First())
                   : string.Empty;

        public IEnumerable<ISingleSourceQuantityMapping> FlattenedPairsView
        {
            get
            {
                // A new list is built on every read, so changing the list does not touch the
                // mapping. Each pair still holds the same Source and quantity objects, so edits
                // made through a pair reach this row. Import is copied as a bool at the time of
                // the read.
                var pairs = new List<ISingleSourceQuantityMapping>();
                if (this.SourceQuantityMapping != null && this.SourceQuantityMapping.Source != null && this.SourceQuantityMapping.Quantities != null)
                {
                    foreach (var qm in this.SourceQuantityMapping.Quantities)
                    {
                        if (qm == null)
                        {
                            // Null quantities are skipped, so three quantities with one of them
                            // null give two pairs.
                            continue;
                        }

                        pairs.Add(new SingleSourceQuantityMapping(this.SourceQuantityMapping.Source, qm, this.SourceQuantityMapping.Import));
                    }
                }

                return pairs;
            }
        }

        public string ExtractQuantity
        {
            get
            {
                // This is the first quantity's StartName, which SortKey also uses.
                var qmap = this.SourceQuantityMapping != null && this.SourceQuantityMapping.Quantities != null && this.SourceQuantityMapping.Quantities.Count > 0 && this.SourceQuantityMapping.Quantities[0] != null
                               ? this.SourceQuantityMapping.Quantities[0]
                               : null;
                return qmap == null ? string.Empty : qmap.StartName;
            }
        }

        public string TargetDevice
        {
            get
            {
                return this.SourceQuantityMapping.SourceEndName;
            }
            set
            {
                //Sets target device of the SourceMapping, which has the side effect
                //of also setting target device for any of the QuantityMappings.
                //Reset prefix to avoid inadvertently adding it to the newly-named device.
                this.SourceQuantityMapping.Source.GroupingPrefixForEndName = string.Empty;
                this.SourceQuantityMapping.Source.EndName = value;
                // Refresh after the rename. Clearing the device name turns Import off, and typing
                // a name back later does not turn it on again; only setting IsIncluded to true can
                // do that.
                this.RefreshImportFlag();
            }
        }

        public string TargetMeasurement
        {
            get
            {
                // TargetMeasurement and PmeMeasurement both read and write the first quantity's
                // EndName, so they are two names for one value.
                return this.SourceQuantityMapping.Quantities[0].EndName;
            }
            set
            {
                this.SourceQuantityMapping.Quantities[0].EndName = value;
                this.RefreshImportFlag();
            }
        }

        public string PmeMeasurement
        {
            get
            {
                return this.SourceQuantityMapping.Quantities[0].EndName;
            }
            set
            {
                this.SourceQuantityMapping.Quantities[0].EndName = value;
                this.RefreshImportFlag();
            }
        }

        public override double ScalingFactor
        {
            get
            {
                // Only the first quantity's factor is shown or changed. Unlike the name setters,
                // this one does not refresh the import flag.
                return this.SourceQuantityMapping.Quantities[0].ScalingFactor;
            }
            set
            {
                this.SourceQuantityMapping.Quantities[0].ScalingFactor = value;
            }
        }

        public override bool IsIncluded
        {
            get
            {
                // The getter also checks completeness, so the grid shows false for an incomplete
                // row whatever Import holds.
                return this.SourceQuantityMapping.Import && this.IsMappingComplete;
            }
            set
            {
                // Setting true on an incomplete row stores true, and the refresh on the next line
                // then puts it back to false, so the checkbox does not stay ticked.
                this.SourceQuantityMapping.Import = value;
                this.RefreshImportFlag();
            }
        }

        /// <summary>
        /// All three fields must be non-blank: SourceTag (source StartName), TargetDevice
        /// (SourceEndName) and TargetMeasurement (first quantity EndName). A value of only spaces
        /// counts as missing.
        /// </summary>
        public bool IsMappingComplete => !string.IsNullOrWhiteSpace(this.SourceTag) && !string.IsNullOrWhiteSpace(this.TargetDevice) && !string.IsNullOrWhiteSpace(this.TargetMeasurement);

        /// <summary>
        /// Ensures the internal import flag in the quantity mapping is updated when the flag of this object is changed
        /// or when the quantity mapping is updated from new extract task data, which may not be included in the selected import out (i.e. no values in reporting period)
        /// </summary>
        private void RefreshImportFlag()
        {
            // This can only clear the flag, never set it. Once Import is false it stays false
            // until IsIncluded is set to true again.
            this.SourceQuantityMapping.Import = this.SourceQuantityMapping.Import && this.IsMappingComplete;
        }

        /// <summary>
        /// Creates a deep clone of the instance
        /// </summary>
        public TagToPairResourceMapping Clone()
        {
            var clonedSourceMapping = this.SourceQuantityMapping.Source.Clone();
            // Only the first quantity is cloned, so a row whose mapping holds three quantities
            // clones into a mapping with one. How deep the copy goes depends on the Clone methods
            // of the source and quantity mappings.
            var clonedQuantityMapping = this.SourceQuantityMapping.Quantities[0].Clone();
            // The initializer runs after the private constructor. IsIncluded is read from this
            // row, which already includes the completeness check, and the setter then stores it
            // and refreshes the flag on the copy.
            return new TagToPairResourceMapping(clonedSourceMapping, clonedQuantityMapping)
                       {
                           IsIncluded = this.IsIncluded
                       };
        }
    }
}
