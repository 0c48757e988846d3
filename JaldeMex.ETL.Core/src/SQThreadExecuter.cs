/*
 * Runs one delegate per source/quantity pair on the .NET thread pool, allowing at most MaxThreads
 * pairs in flight, and blocks the caller until every pair has finished. ProcessAll first picks the
 * list to work on, either the task data's own Pairs or the pairs gathered out of its groups, then
 * queues, throttles and waits, while ProcessSinglePair runs on the pool threads. The two share
 * runningWorkers and concurrentWorkers under workerLocker and signal through Monitor.Wait and
 * Pulse. Worker exceptions are stored per pair and rethrown on the calling thread after all work
 * ends.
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
    class SQThreadExecuter
    {
        #region Private Member Fields

        private int runningWorkers;
        private int concurrentWorkers;

        private TaskData data;
        private SQMethod method;
        private Task owner;

        /// <summary>
        /// When true, ProcessAll tries to flatten group data into a pair list; it must be set
        /// before ProcessAll to take effect.
        /// </summary>
        private bool isPairsGroupSupportEnabled = true;

        #endregion

        public bool IsPairsGroupSupportEnabled
        {
            get
            {
                return isPairsGroupSupportEnabled;
            }
            set
            {
                isPairsGroupSupportEnabled = value;
            }
        }

        private object workerLocker = new object();

        /// <summary>
        /// Non-default constructor.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="method"></param>
        public SQThreadExecuter(TaskData data, SQMethod method, Task owner)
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
            List<SQData> workingList = this.data.Pairs;
            List<SQData> listFromGroups = null;
            // Short-circuits, so with group support off the conversion is not attempted; the
            // gathered list replaces data.Pairs only when the conversion reports success.
            bool wasConversionSuccessfull = this.IsPairsGroupSupportEnabled &&
                TaskDataConversion.GatherPairsFromPairGroupTaskData(data, out listFromGroups);
            if (wasConversionSuccessfull)
            {
                workingList = listFromGroups;
            }

            this.runningWorkers = workingList.Count;
            
            List<SQThreadTaskData> threadTaskDataList =
                new List<SQThreadTaskData>(this.runningWorkers);

            for (int i = 0; i < workingList.Count; i++)
            {
                SQData pair = workingList[i];

                SQThreadTaskData taskData = new SQThreadTaskData(pair);

                threadTaskDataList.Add(taskData);

                if (ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessSinglePair), taskData))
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
                    // With MaxThreads of 3, the fourth pair is not queued until one of the first
                    // three workers finishes and pulses.
                    while (this.concurrentWorkers == this.data.MaxThreads)
                    {
                        Monitor.Wait(workerLocker);
                    }
                }
            }

            //Wait
            lock (workerLocker)
            {
                while (this.runningWorkers > 0)
                {
                    Monitor.Wait(workerLocker);
                }
            }

            // Only the first failed pair in list order is rethrown, wrapping its exception; later
            // failures are not reported.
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
        private void ProcessSinglePair(object threadData)
        {
            SQThreadTaskData taskData = (SQThreadTaskData)threadData;
            try
            {
                DateTime start = DateTime.Now;
                method(taskData.Pair);
                DateTime end = DateTime.Now;
                TimeSpan span = (end - start);

                // The timing line names the pair's source and quantity resources; a 2.5 second run
                // prints as 00:02.500.
                SystemLog.Log(owner.LoggerRepository, SystemLog.LoggingLevel.Debug, string.Format("{3} {4},{5} Thread finished in {0:D2}:{1:D2}.{2:D3}",
                    span.Minutes, span.Seconds, span.Milliseconds, owner.Name, taskData.Pair.Source.ResourceName, taskData.Pair.Quantity.ResourceName));
            }
            catch (Exception e)
            {
                taskData.FatalError = true;
                taskData.Exception = e;
            }

            //Whether an exception was thrown or not we decrement and signal.
            lock (workerLocker)
            {
                // Since the catch takes every Exception, this runs after each pair, so the waits
                // in ProcessAll are released even when the delegate throws.
                this.concurrentWorkers--;
                this.runningWorkers--;
                
                Monitor.Pulse(workerLocker);
            }
        }

        #endregion
    }
}
