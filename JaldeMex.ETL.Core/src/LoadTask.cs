using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
    /// <summary>
	/// LoadTask acts as the base class for all ETL load tasks.
	/// </summary>
	[LoadTaskCategory]
	public abstract class LoadTask : Task, IEndNameGenerationOptionProvider
    {
        protected string dataResourceMapperIdentifier;
        protected string extractionMapperIdentifier;
        protected abstract void Load(TaskData data);

        [XmlIgnore]
        [Browsable(false)]
        public virtual string LoadMapperIdentifier { get { return dataResourceMapperIdentifier; } }

        [XmlIgnore]
        [Browsable(false)]
        public virtual string ExtractionMapperIdentifier 
        { 
            get { return extractionMapperIdentifier; } 
            set { extractionMapperIdentifier = value; }
        }

        /// <summary>
        /// Runs on the task's own thread and keeps dequeuing until a batch with IsLast arrives;
        /// that batch is loaded before the loop returns. Nothing is passed downstream, because the
        /// load step is the end of the chain.
        /// </summary>
        protected sealed override void DoWork()
        {
            //Loop through until we receive a TaskData object that is the last one to process.
			while(true)
			{
				//Receive input from queue
				TaskData data = inQueue.DeQueue();

                DateTime taskStart = DateTime.UtcNow;
                this.Load(data);
                DateTime taskEnd = DateTime.UtcNow;
                
                // Only the minute, second and millisecond parts are logged, so a load of 1 h 2 min
                // 3.004 s shows as "02:03.004".
                TimeSpan sinceStart = (taskEnd - taskStart);

                LogDebug("Finished in {0:D2}:{1:D2}.{2:D3}",  sinceStart.Minutes, sinceStart.Seconds, sinceStart.Milliseconds);

				//Did we reach the end of the input
				if(data.IsLast)
					return;
			}
        }

        #region IEndNameGenerationOptionProvider Members 
        [Browsable(false)]
        public bool IsValidateSourceFeatureEnabled { get; set; }

        /// <summary>
        /// The default accepts every source; subclasses override this to reject some.
        /// </summary>
        public virtual bool IsSourceValid(DataResource source)
        {
            return true;
        }

        [Browsable(false)]
        public bool IsValidateQuantityFeatureEnabled { get; set; }

        /// <summary>
        /// The default accepts every quantity; subclasses override this to reject some.
        /// </summary>
        public virtual bool IsQuantityValid(DataResource quantity)
        {
            return true;
        }

        /// <summary>
        /// Initiates end data resource generation feature for CSV load.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public virtual bool IsSetSourceEndNameOnPopulateAllowed { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        public virtual bool IsSetQuantityEndNameOnPopulateAllowed { get; set; }
        #endregion
    }
}
