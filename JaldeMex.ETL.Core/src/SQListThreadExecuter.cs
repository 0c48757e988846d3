/*
 * Runs one delegate per group of source/quantity pairs on the .NET thread pool, with at most
 * MaxThreads groups in flight, and blocks until all of them finish. ProcessAll queues the work and
 * throttles, each pool thread runs ProcessSinglePairsList, and the two share runningWorkers and
 * concurrentWorkers under workerLocker, signalling through Monitor.Wait and Pulse. Failures on the
 * workers are caught and recorded on each item's task data, then rethrown on the calling thread
 * once every item is done.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JaldeMex.ETL.Core.Data;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// This class handles correctly creating and executing worker thread methods.
    /// </summary>
    class SQListThreadExecuter
    {
        #region Private Member Fields

        /// <summary>
        /// Counts items not yet finished; set to the group count before queuing and brought to zero
        /// by the workers.
        /// </summary>
        private int runningWorkers;
        /// <summary>
        /// Counts items queued but not finished; compared against MaxThreads to hold back further
        /// queuing.
        /// </summary>
        private int concurrentWorkers;

        private PairGroupTaskData data;
        private SQListMethod method;
        private Task owner;

        #endregion

        private object workerLocker = new object();

        /// <summary>
        /// Non-default constructor.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="method"></param>
        public SQListThreadExecuter(PairGroupTaskData data, SQListMethod method, Task owner)
        {
            this.data = data;

            this.method = method;

            this.owner = owner;
        }

        /// <summary>
        /// Controls the execution of the worker threads.
        /// Waits for completion of all threads and then finalizes.
        /// </summary>
        public void ProcessAll()
        {
            this.runningWorkers = data.PairGroups.Count; 
            List<SQListThreadTaskData> threadTaskDataList = new List<SQListThreadTaskData>(this.runningWorkers);

            foreach (KeyValuePair<string, SQPairsGroup> entry in this.data.PairGroups)
            {
                SQPairsGroup pair = entry.Value; 

                SQListThreadTaskData taskData = new SQListThreadTaskData(pair);

                threadTaskDataList.Add(taskData);

                if (ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessSinglePairsList), taskData))
                {
                    lock (workerLocker)
                    {
                        this.concurrentWorkers++;

                        Monitor.Pulse(workerLocker);
                    }
                }
                else
                {
                    throw new ApplicationException("Cannot add to thread pool queue");
                }

                lock (workerLocker)
                {
                    // Throttle: with MaxThreads of 2 and five groups, the loop waits after the
                    // second is queued until a worker finishes and drops the count to 1, then
                    // queues the third.
                    while (this.concurrentWorkers == this.data.MaxThreads)
                    {
                        Monitor.Wait(workerLocker);
                    }
                }
            }

            //Wait
            lock (workerLocker)
            {
                // With no groups runningWorkers starts at 0 and this wait is skipped.
                while (this.runningWorkers > 0)
                {
                    Monitor.Wait(workerLocker);
                }
            }

            // Only the first failed item in queue order is rethrown, with its exception as the
            // inner exception.
            for (int i = 0; i < threadTaskDataList.Count; i++)
            {
                if (threadTaskDataList[i].FatalError)
                {
                    throw new ApplicationException("Error in Source Quantity thread", threadTaskDataList[i].Exception);
                }
            }
        }

        #region Private Methods

        //Used by the ThreadPool.  Runs the designated method by the calling task in the designated thread.
        private void ProcessSinglePairsList(object threadData)
        {
            SQListThreadTaskData taskData = (SQListThreadTaskData)threadData;
            try
            {
                DateTime start = DateTime.Now;
                method(taskData.PairsGroup);
                DateTime end = DateTime.Now;
                TimeSpan span = (end - start);
                // Minutes, seconds and milliseconds are the TimeSpan components, so a run of
                // 65.042 seconds prints as 01:05.042.
                SystemLog.Log(owner.LoggerRepository, SystemLog.LoggingLevel.Debug, string.Format("{3} Thread finished in {0:D2}:{1:D2}.{2:D3}",
                    span.Minutes, span.Seconds, span.Milliseconds, owner.Name));
            }
            catch (Exception e)
            {
                taskData.FatalError = true;
                taskData.Exception = e;
            }

            //Whether an exception was thrown or not we decrement and signal.
            lock (workerLocker)
            {
                this.concurrentWorkers--;
                this.runningWorkers--;
                
                Monitor.Pulse(workerLocker);
            }
        }

        #endregion
    }
}
