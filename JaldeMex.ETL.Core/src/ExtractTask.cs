using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;


namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// An abstract ExtractTask class for extracting data from a variety of places. Task Initialization and Run order: 
    /// (1) Constructor
    /// (2) get/set properties (serialization)
    /// (3) Initialize
    ///       a) Set engine manager
    ///       b) Iterate over actual properties (that appear in the XML), raising appropriate events
    ///       c) App config properties, if they exist
    ///       d) Other initialization routines
    /// (4) Initialize threads, pass in inQueue, outQueue pointers
    /// (5) enter DOWORK, entering DeQueue
    /// (6) Derived class overrides Extract method called in DeQueue method until QUIT_QUEUE task received.
    /// (7) Enqueue TaskData, repeat
    ///
    /// This task finishes by sending the same data token it got
    /// </summary>
    [ExtractTaskCategory]
    public abstract class ExtractTask : Task
    {
        #region fields

        /// <summary>
        /// Protected member field holding a reference to the global PositionManager object.
        /// </summary>
        protected PositionManager positionManager;

        /// <summary>
        /// Protected member fiield holding the key to the specific mapping element to use when
        /// to extract data from the input file.
        /// </summary>
        protected String dataResourceMapperIdentifier;

        /// <summary>
        /// Protected member fiield holding the key to the specific mapping element to use when
        /// to load the mapped xml into the database.
        /// </summary>
        protected String loadMapperIdentifier;

        /// <summary>
        /// A read-only collection of settings that the app channel should use when loading data into the database. 
        /// </summary>
        protected IDictionary<String, Object> loadTaskSettings;

        /// <summary>
        /// This has no initializer, so it defaults to false until it is set.
        /// </summary>
        protected Boolean doesTaskSupportMultiJobRunPairGroupingFeature;

        /// <summary>
        /// Protected member field holding the maximum number of records to extract per run.
        /// </summary>
        protected UInt32 numRecordsToExtract = 100;
        #endregion

        /// <summary>
        /// Property to access and modify the maximum number of details records to extract in a single TaskData communication.
        /// Only used when the ExtractTask is paired with a LoadTask.  By default, immediate load tasks are not preceded by
        /// the MapTask that configures the NumRecordsToExtract attribute, so the default is used by extract tasks that reference
        /// this attribute. 
        /// </summary>
        [XmlElement("NumRecordsToExtract")]
        [Category("Extract")]
        [Description("To prevent overload of the engine, this will limit the number of records extracted per run")]
        [DisplayName("Number of Records To Extract")]
        public virtual UInt32 NumRecordsToExtract
        {
            get { return numRecordsToExtract; }
            set { numRecordsToExtract = value; }
        }

        /// <summary>
        /// Only property a derived class should use when accessing position data.  Otherwise, has no use.
        /// </summary>
        [XmlIgnore]
        public PositionManager PositionManager
        {
            // The setter is the only way to assign positionManager. Derived Extract
            // implementations index it without a null check, so it must be set before DoWork runs.
            set { positionManager = value; }
        }

        /// <summary>
        /// Gets or sets a sql-based engine manager-approved shoulder data reader.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public IShoulderDataReader ShoulderDataReader { get; set; }

        /// <summary>
        /// Gets the mapper identifier (key) to use when mapping the data read in to the xml
        /// format that can be loaded into the database.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual String ExtractionMapperIdentifier
        {
            //this property identifies which portion of the map file to look at when attempting to read in data
            get { return dataResourceMapperIdentifier; }
        }


        /// <summary>
        /// Gets or sets the mapper identifier (key) to use when mapping the data read in to the xml
        /// format that can be loaded into the database.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual String LoadMapperIdentifier
        {
            get
            {
                return loadMapperIdentifier;
            }
            set
            {
                loadMapperIdentifier = value;
            }
        }

        /// <summary>
        /// A read-only collection of settings that the app channel should use when loading data into the database. 
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual IDictionary<String, Object> LoadTaskSettings
        {
            get
            {
                return loadTaskSettings;
            }
            set
            {
                loadTaskSettings = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the task supports pair grouping per multijobrun feature. The support for this feature itself
        /// will need to be implemented by the derived class when overriding this property (default implementation returns false).
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual Boolean DoesTaskSupportMultiJobRunPairGroupingFeature
        {
            get
            {
                return doesTaskSupportMultiJobRunPairGroupingFeature;
            }
            set
            {
                doesTaskSupportMultiJobRunPairGroupingFeature = value;
            }
        }

        /// <summary>
        /// Performs an extract operation for the pairs described by the given task data.
        /// </summary>
        /// <param name="data">The input object that is used by the task to build up a list of pairs to extract data from.</param>
        protected abstract void Extract(TaskData data);

        /// <summary>
        /// Gets a boolean that indicates whether the task in fact extracted new data.  Any task being paired with an ExtractTask
        /// (except for a NullTask) should query this property to determine whether the extract portion of the task did not
        /// need to run and continue with its normal operations.
        /// </summary>
        /// <returns>True if normal 'post' extract task operations should be run, false if there was no new data identified during
        /// extraction.  Returns true by default in the base class.</returns>
        public virtual Boolean CheckForNewData()
        {
            return true;
        }

        /// <summary>
        /// This method performs the work of the task.  Generally, it dequeues data in
        /// queue, takes appropriate action, and /queues on outqueue which should already be set
        /// finishes with a "LAST" message
        /// </summary>
        protected sealed override void DoWork()
        {
            Boolean quitReceived = false;
            
            
            // The loop ends only after a message flagged IsLast has been extracted and forwarded,
            // so the final token also passes downstream. An exception from Extract ends the loop
            // without enqueuing.
            while(!quitReceived)
            {
                //Pop from the inqueue
                TaskData data = inQueue.DeQueue();

                //time the work
                DateTime now = DateTime.UtcNow;

                //call the derived class's extract
                Extract(data);

                //time the work
                DateTime finish = DateTime.UtcNow;
                TimeSpan span = finish - now;

                // Only minutes, seconds and milliseconds are logged. A run of 1 h 2 min 3 s logs
                // as 02:03.000.
                LogDebug("Finished in {0:D2}:{1:D2}.{2:D3}", span.Minutes, span.Seconds, span.Milliseconds);
                // The same data object is passed on after Extract has changed it in place, so
                // later tasks see the filled tuples.
                outQueue.Enqueue(data);
                if (data.IsLast)
                {
                    quitReceived = true;
                }
            }
        }
    }
}
