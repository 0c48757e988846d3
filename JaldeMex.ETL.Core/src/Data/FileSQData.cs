/*
 * Describes one source-quantity pair tied to a data file, built on SQData. It carries flags that
 * steer extraction, removal before extraction and post-processing, plus an extraction status.
 * Every constructor leaves post-processing off and the status Unknown, while the extraction and
 * removal flags start true and linked collection starts off. Linked FileSQData objects hang off a
 * lazily created list. Clone copies the pair's resources, flags and position counter, optionally
 * with one level of linked objects.
 */
namespace JaldeMex.ETL.Core.Data
{
    using System.Collections.Generic;
    using System.IO;

    using ValreNex.Tactical.Common.DataUtilities;

    public class FileSQData : SQData, IPostProcessingTarget, JaldeMex.ETL.Core.Interfaces.ILinkedFileSQDataProvider
    {
        /// <summary>
        /// Used when only the file is known. Source and Quantity stay at whatever SQData's
        /// constructor leaves, and Tuples starts as a new empty list.
        /// </summary>
        public FileSQData(FileInfo file)
            : base()
        {
            File = file;
            this.Tuples = new List<TVTuple>();
            this.IsCandidateForPostProcessing = false;
            this.DataExtractionStatus = Core.Data.DataExtractionStatus.Unknown;
        }

        /// <summary>
        /// Chains to the source-quantity constructor, so Tuples is a fresh empty list before the
        /// file is attached.
        /// </summary>
        public FileSQData(FileInfo file, DataResource source, DataResource quantity) : this(source, quantity)
        {
            File = file;
            this.IsCandidateForPostProcessing = false;
            this.DataExtractionStatus = Core.Data.DataExtractionStatus.Unknown;
        }

        /// <summary>
        /// Chains to the tuple-taking constructor, so the caller's tuple list itself becomes
        /// Tuples.
        /// </summary>
        public FileSQData(FileInfo file, DataResource source, DataResource quantity, List<TVTuple> tuples) : this(source, quantity, tuples)
        {
            File = file;
            this.IsCandidateForPostProcessing = false;
            this.DataExtractionStatus = Core.Data.DataExtractionStatus.Unknown;
        }

        public FileSQData(DataResource source, DataResource quantity) : base()
        {
            this.Source = source;
            this.Quantity = quantity;
            this.Tuples = new List<TVTuple>();
            this.IsCandidateForPostProcessing = false;
            this.DataExtractionStatus = Core.Data.DataExtractionStatus.Unknown;
        }

        public FileSQData(DataResource source, DataResource quantity, List<TVTuple> tuples) : base()
        {
            this.Source = source;
            this.Quantity = quantity;
            // The list reference is stored, so later changes the caller makes to that list show up
            // here.
            this.Tuples = tuples;
            this.IsCandidateForPostProcessing = false;
            this.DataExtractionStatus = Core.Data.DataExtractionStatus.Unknown;
        }

        /// <summary>
        /// Only the members copied below carry over; the clone gets an empty Tuples list and the
        /// default values elsewhere. Linked objects are cloned with false, so cloning A, which
        /// links B, which links C, gives a copy of A linking a copy of B that has no links of its
        /// own.
        /// </summary>
        public FileSQData Clone(bool includeLinkedFileSQData)
        {
            FileSQData clone = new FileSQData(this.File, this.Source.Clone(), this.Quantity.Clone());
            clone.DataExtractionStatus = this.DataExtractionStatus;
            clone.IntervalMinutes = this.IntervalMinutes;
            clone.IsCandidateForExtraction = this.IsCandidateForExtraction;
            clone.IsCandidateForPostProcessing = this.IsCandidateForPostProcessing;
            clone.IsLinkedFileSQDataCollectionEnabled = this.IsLinkedFileSQDataCollectionEnabled;

            // Both getters create an empty list on first access, so the loop runs only when
            // includeLinkedFileSQData is true and ends at once if nothing is linked.
            if (includeLinkedFileSQData && clone.LinkedFileSQDataObjects != null)
            {
                foreach (var item in this.LinkedFileSQDataObjects)
                {
                    clone.LinkedFileSQDataObjects.Add(item.Clone(false));
                }
            }
            clone.PositionCounter = this.PositionCounter == null ? null : this.PositionCounter.Clone();
            return clone;
        }

        public FileInfo File
        {
            get
            {
                return this.m_File;
            }
            set
            {
                this.m_File = value;
            }
        }

        protected FileInfo m_File;

        public bool IsCandidateForExtraction
        {
            get
            {
                return this.m_IsCandidateForExtraction;
            }
            set
            {
                this.m_IsCandidateForExtraction = value;
            }
        }
        /// <summary>
        /// The extraction and removal-before-extract flags default to true, unlike the
        /// post-processing flag, which every constructor sets to false.
        /// </summary>
        private bool m_IsCandidateForExtraction = true;

        public bool IsCandidateForRemovalPriorToExtract
        {
            get
            {
                return this.m_IsCandidateForRemovalPriorToExtract;
            }

            set
            {
                this.m_IsCandidateForRemovalPriorToExtract = value;
            }
        }
        private bool m_IsCandidateForRemovalPriorToExtract = true;

        public bool IsCandidateForPostProcessing
        {
            get
            {
                return this.m_IsCandidateForETLPostProcessing;
            }
            set
            {
                this.m_IsCandidateForETLPostProcessing = value;
            }
        }
        protected bool m_IsCandidateForETLPostProcessing;

        public DataExtractionStatus DataExtractionStatus
        {
            get
            {
                return this.m_DataExtractionStatus;
            }
            set
            {
                this.m_DataExtractionStatus = value;
            }
        }
        protected DataExtractionStatus m_DataExtractionStatus = Core.Data.DataExtractionStatus.Unknown;

        public bool IsLinkedFileSQDataCollectionEnabled
        {
            get
            {
                return this.m_IsLinkedFileSQDataCollectionEnabled;
            }
            set
            {
                this.m_IsLinkedFileSQDataCollectionEnabled = value;
            }
        }
        bool m_IsLinkedFileSQDataCollectionEnabled = false;

        /// <summary>
        /// The getter never returns null: a null backing list, including one assigned through the
        /// setter, is replaced by a new empty list on the next read.
        /// </summary>
        public List<FileSQData> LinkedFileSQDataObjects
        {
            get
            {
                if (this.m_LinkedFileSQDataObjects == null)
                {
                    this.m_LinkedFileSQDataObjects = new List<FileSQData>();
                }
                return this.m_LinkedFileSQDataObjects;
            }
            set
            {
                this.m_LinkedFileSQDataObjects = value;
            }
        }
        List<FileSQData> m_LinkedFileSQDataObjects;
    }
}
