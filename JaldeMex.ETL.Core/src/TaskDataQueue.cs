/*
 * A bounded channel between task threads. Enqueue and DeQueue poll every 100 ms while the queue is
 * full or empty, and throw once timeOutSeconds have passed. All access goes through a synchronized
 * Queue wrapper. With tracing on, Enqueue also logs each batch and counts batches and tuples.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace JaldeMex.ETL.Core
{
    /// <summary>
	/// TaskDataQueue implements communication channels between task threads
	/// </summary>
	public class TaskDataQueue
	{
		/// <summary>
		/// queue is reached only through the synchronized wrapper syncQueue. The counters below are not
		/// synchronized and are updated only on the trace path.
		/// </summary>
		private Queue queue;
		private Queue syncQueue;
		private bool doDataTrace;
		private string producerName;
		private int dataFlowCount = 0;
		private int dataRecordTotalCount = 0;
		private int timeOutSeconds;
		private uint capacity = 0;
		protected string loggerRepository;
		
		
		public TaskDataQueue(uint capacity, int timeOutSeconds, 
			string loggerRepository, bool doDataTrace, string producerName)
		{
			this.timeOutSeconds = timeOutSeconds;
			this.capacity = capacity;
			this.loggerRepository = loggerRepository;
			this.doDataTrace = doDataTrace;
			this.producerName = producerName;

			// Here capacity is only the initial size; the bound itself is enforced by waitForRoom.
			queue = new Queue((int)capacity);
			syncQueue = Queue.Synchronized(queue);
		}

		public int Size
		{
			get { return syncQueue.Count; }
		}

		public int DataFlowCount
		{
			get { return dataFlowCount; }
		}

		public int DataRecordTotalCount
		{
			get { return dataRecordTotalCount; }
		}

		public virtual void Enqueue(TaskData data)
		{
			if(doDataTrace)
			{
				// The flow count also numbers each trace entry, so producer Sum's third batch is
				// traced as Sum3.
				dataFlowCount++;
				SystemLog.LogDataTrace(loggerRepository, String.Format("{0}{1}", producerName, dataFlowCount), data.Pairs);
				
				foreach(SQData pair in data.Pairs)
				{
					dataRecordTotalCount += pair.Tuples.Count;
				}

				if(data.IsLast)
				{
					SystemLog.Log(loggerRepository, SystemLog.LoggingLevel.Info, String.Format("{0} - Total Records Output = {1}", producerName, dataRecordTotalCount));
				}
			}

			// With capacity 5, a sixth Enqueue waits until a DeQueue brings Count below 5, or
			// throws after the timeout.
			waitForRoom();
			syncQueue.Enqueue(data);
		}

		public TaskData DeQueue()
		{
			waitForData();
			return syncQueue.Dequeue() as TaskData;
		}

        internal object[] ConvertToArray()
        {
            return syncQueue?.ToArray();
        }

        internal IEnumerable<object> ConvertToArrayAndClone(bool includeData)
        {
            object[] array = syncQueue?.ToArray();

            // Evaluation is deferred, so the clones are made when the result is enumerated, from
            // the array taken here. Null items are skipped, and items of neither type become null.
            return array?.Where(qi => qi != null).Select(qi => ObjectToTaskData(qi, includeData));
        }

        private object ObjectToTaskData(object qi, bool includeData)
        {
            
            TaskData data = qi as TaskData;
            PairGroupTaskData pgd = qi as PairGroupTaskData;

            if (pgd != null)
            {
                return pgd.ClonePairGroupTaskData(includeData);
            }
            else if (data != null)
            {               
                return data.CloneTaskData(includeData);
            }
        
            return null;        
        }

		private void waitForRoom()
		{
			TimeSpan timeOutPeriod = new TimeSpan(0, 0, 0, timeOutSeconds);
			DateTime timeOut = DateTime.UtcNow.Add(timeOutPeriod);
			// With capacity 0 the condition always holds, so every Enqueue ends in the timeout
			// exception.
			while(syncQueue.Count >= capacity)
			{
				if(DateTime.UtcNow > timeOut)
					throw new Exception("TaskQueue seems to be blocked, waited but still no room");
				System.Threading.Thread.Sleep(100);
			}
		}

		private void  waitForData()
		{
			// The timeout counts from entry and is checked only between 100 ms sleeps, so a wait
			// can overrun it by up to one sleep.
			TimeSpan timeOutPeriod = new TimeSpan(0, 0, 0, timeOutSeconds);
			DateTime timeOut = DateTime.UtcNow.Add(timeOutPeriod);
			while(syncQueue.Count == 0)
			{
				if(DateTime.UtcNow > timeOut)
					throw new Exception("TaskQueue is not being added to, waited but still no data");
				System.Threading.Thread.Sleep(100);
			}
		}
	}
}
