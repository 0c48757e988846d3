using System;
using System.Collections.Generic;
using System.Threading;
using JaldeMex.ETL.Core.Data;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// This class handles correctly creating and executing worker thread methods.
    /// </summary>
    class FileThreadExecuter
    {
        #region Private Member Fields

        private int runningWorkers;
        private int concurrentWorkers;

        private FileSQTaskData data;
        private FileMethod method;
        private Task owner;

        #endregion

        private object workerLocker = new object();

        /// <summary>
        /// Non-default constructor.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="method"></param>
        public FileThreadExecuter(FileSQTaskData data, FileMethod method, Task owner)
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
            // Set before any item is queued, so the final wait cannot end early when a fast worker
            // decrements it.
            this.runningWorkers = data.Pairs.Count;
            List<FileSQThreadTaskData> threadTaskDataList = new List<FileSQThreadTaskData>(this.runningWorkers);

            foreach (FileSQData pair in this.data.Pairs)
            {
                FileSQThreadTaskData taskData = new FileSQThreadTaskData(pair);

                threadTaskDataList.Add(taskData);

                if (ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessSingleFile), taskData))
                {
                    lock (workerLocker)
                    {
                        // Counts queued workers; together with the wait below it limits how many
                        // run at once to MaxThreads.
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
                    // Uses equality, so MaxThreads must be at least 1. A value of 0 or less is
                    // never reached, so the cap does not apply.
                    while (this.concurrentWorkers == this.data.MaxThreads)
                    {
                        Monitor.Wait(workerLocker);
                    }
                }
            }

            //Wait
            lock (workerLocker)
            {
                // Workers pulse on every finish, so this wakes each time and loops until all are
                // done.
                while (this.runningWorkers > 0)
                {
                    Monitor.Wait(workerLocker);
                }
            }

            //Create a dictionary of position counter keys and their greater datetime values
            Dictionary<string, DateTime> maxTimestampByPositionCounterKeyDict = new Dictionary<string, DateTime>();
            for (int i = 0; i < threadTaskDataList.Count; i++)
            {
                // The first failed item, in queue order, is rethrown here only after all workers
                // have finished. That also skips the position counter updates below.
                if (threadTaskDataList[i].FatalError)
                {
                    throw new ApplicationException("Error in file thread", threadTaskDataList[i].Exception);
                }

                string positionCounter = (threadTaskDataList[i].Pair.PositionCounter != null) ? threadTaskDataList[i].Pair.PositionCounter.Val : string.Empty;
                DateTime currentTimestamp = DateTime.MinValue;
                // Pairs whose counter is missing or is not a timestamp are left out, so their
                // counters keep the value they had.
                if (Utilities.GetPositionCounterTimestamp(positionCounter, ref currentTimestamp))
                {
                    string pcKey = threadTaskDataList[i].Pair.PositionCounter.Key;
                    // Pairs sharing a key all take the latest timestamp any of them reached.
                    // Example: 01:00 and 03:00 give 03:00 for both.
                    if (!maxTimestampByPositionCounterKeyDict.ContainsKey(pcKey))
                    {
                        maxTimestampByPositionCounterKeyDict.Add(pcKey, currentTimestamp);
                    }
                    else if(currentTimestamp > maxTimestampByPositionCounterKeyDict[pcKey])
                    {
                        maxTimestampByPositionCounterKeyDict[pcKey] = currentTimestamp;
                    }
                }
            }

            //This pass serves only to use the given output rule to stylize the extracted timestamp..
            //..Note that this pass occurs only if a position counter was extracted
            IPositionCounterDateTimeFormatter formatter = this.owner as IPositionCounterDateTimeFormatter;
            foreach (FileSQData pair in this.data.Pairs)
            {
                // Pairs without a PositionCounter are skipped here, as in the gathering loop above.
                if (pair.PositionCounter == null)
                {
                    continue;
                }
                string pcKey = pair.PositionCounter.Key;
                if (maxTimestampByPositionCounterKeyDict.ContainsKey(pcKey))
                {
                    if (formatter != null && formatter.IsPositionCounterDateTimeFormatterFeatureEnabled)
                    {
                        pair.PositionCounter.Val = formatter.FormatPositionCounterTimestamp(maxTimestampByPositionCounterKeyDict[pcKey]);
                    }
                    //..The position counter by default is a date time string (with no custom formatting). So just call ToString()
                    else
                    {
                        // Without a formatter, the counter is stored in the current culture's
                        // default DateTime string form.
                        pair.PositionCounter.Val = maxTimestampByPositionCounterKeyDict[pcKey].ToString();
                    }
                }
            }
        }

        #region Private Methods

        //Used by the ThreadPool.  Runs the designated method by the calling task in the designated thread.
        private void ProcessSingleFile(object threadData)
        {
            FileSQThreadTaskData taskData = (FileSQThreadTaskData)threadData;
            try
            {
                DateTime start = DateTime.Now;
                method(taskData.Pair);
                DateTime end = DateTime.Now;
                TimeSpan span = (end - start);
                SystemLog.Log(owner.LoggerRepository, SystemLog.LoggingLevel.Debug, string.Format("{3} {4},{5} Thread finished in {0}:{1}:{2}",
                    span.Minutes, span.Seconds, span.Milliseconds, owner.Name, taskData.Pair.Source.ResourceName, taskData.Pair.Quantity.ResourceName));
            }
            catch (Exception e)
            {
                // Exceptions are kept rather than thrown on the pool thread, where they would end
                // the process; ProcessAll rethrows them afterwards.
                taskData.FatalError = true;
                taskData.Exception = e;
            }

            //Whether an exception was thrown or not we decrement and signal.
            lock (workerLocker)
            {
                // Both counters are updated under one lock and pulsed, which wakes either the
                // throttle wait or the final wait.
                this.concurrentWorkers--;
                this.runningWorkers--;
                
                Monitor.Pulse(workerLocker);
            }
        }

        #endregion
    }
}
