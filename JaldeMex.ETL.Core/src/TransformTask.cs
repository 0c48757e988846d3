using System;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
    /// <summary>
	/// TransformTask acts as the base class for all ETL transform tasks.
	/// </summary>
    [TransformTaskCategory]
    public abstract class TransformTask : Task
    {
        protected ShoulderManager shoulderManager;
        protected abstract void Transform(TaskData data);

        [XmlIgnore]
        public ShoulderManager ShoulderManager
        {
            // This has a setter only; the injected manager is read through the protected field.
            set { shoulderManager = value; }
        }

        /// <summary>
        /// Each batch is transformed in place and then passed on, and that includes the IsLast
        /// batch, so the next step also sees the end marker.
        /// </summary>
        protected sealed override void DoWork()
        {
            //Loop through until we receive a TaskData object that is the last one to process.
            while (true)
            {
                //Receive input from queue
                TaskData data = inQueue.DeQueue();

                DateTime taskStart = DateTime.UtcNow;
                this.Transform(data);
                DateTime taskEnd = DateTime.UtcNow;

                TimeSpan sinceStart = (taskEnd - taskStart);

                LogDebug("Finished in {0:D2}:{1:D2}.{2:D3}", sinceStart.Minutes, sinceStart.Seconds, sinceStart.Milliseconds);

                //Send results to the output queue.
                outQueue.Enqueue(data);

                //Did we reach the end of the input
                if (data.IsLast)
                    return;
            }
        }
    }
}
