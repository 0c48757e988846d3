using ValreNex.Tactical.Common.DataUtilities;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// Custome TaskDataQueue which is used in Engine to do the normlization before exposed to Load Task
	/// </summary>
	internal class CoreProcessingTaskDataQueue : TaskDataQueue
	{
		private ResourceMapper mapper;
		private bool setTimezone;
        private bool observeDST;
		private TimeManager timeManager;
        private ShoulderManager shoulderManager;
		private IntervalLengthManager intervalLengthManager;

		private bool processDSTBoundries;
		private bool discoverIntervalLengths;
		private bool hasAdditionalTimestampsForConversion;
        private const string DefaultShoulderDataGroupName = "DefaultShoulderDataGroup";

		public CoreProcessingTaskDataQueue(uint capacity, int timeOutSeconds,
			string loggerRepository, bool doDataTrace, string producerName, ResourceMapper mapper, TimeManager timeManager, 
            ShoulderManager shoulderManager, IntervalLengthManager intervalLengthManager, bool setTimezone, 
            bool observeDST, bool processDSTBoundries, bool hasAdditionalTimestampsForConversion, bool discoverIntervalLengths)
			: base(capacity, timeOutSeconds, loggerRepository, doDataTrace, producerName) 
		{
			this.mapper = mapper;
			this.setTimezone = setTimezone;
            this.timeManager = timeManager;
            this.shoulderManager = shoulderManager;
			this.intervalLengthManager = intervalLengthManager;
			this.processDSTBoundries = processDSTBoundries;
            this.observeDST = observeDST;
			this.discoverIntervalLengths = discoverIntervalLengths;
			this.hasAdditionalTimestampsForConversion = hasAdditionalTimestampsForConversion;
		}

		/// <summary>
		/// This is override function for Task's Producing.  
		/// It wills do the following:
		///			1. Do mapping logic
		///			2. Do time normalization logic if needed
		///			3. Do IntervalLength insertion if needed
		///			4. Enqueue the logic
		/// </summary>
		/// <param name="data"></param>
		public override void Enqueue(TaskData data)
		{
            //Observe DST is passed down when applying the time zone conversion.
			mapper.DoMapping(data, setTimezone, observeDST, true);  //Perform Column Mapping
			
			timeManager.HandleDSTBoundaries(data.Pairs, processDSTBoundries);
			if(hasAdditionalTimestampsForConversion)
			{
				timeManager.HandleAdditionalTimestampConversions(data.Pairs);
			}

			if(discoverIntervalLengths)  //Normalize withing the same original time interval
			{
				intervalLengthManager.ProcessIntervalLengths( data.Pairs ); 
			}
			else 
			{
				// Without interval discovery, every non-null pair gets the default interval
				// length.
				foreach(SQData pair in data.Pairs)
				{
                    if (pair != null)
					    pair.IntervalMinutes = intervalLengthManager.DefaultIntervalMinutes;
				}
			}

			//1) The processing stages along this path are allowed to orchestrate the setting of shoulder data.  We previously omitted this in the 
			//Transform stage only and would not give extract tasks the same opportunity.  To be backwards compatible, if we will set shoulder data
			//before then allow the shoulder manager to do lookahead

			//2) Additionally, in the existing system we would only call this if the quantity in question had the unit attribute set.  In this version
			// we will not worry about this fact and instead will rely on the proper errors to be generated during the actual stages
            SetShoulderDataRequestedByExtractStage(data);

			base.Enqueue(data);
		}

        private void SetShoulderDataRequestedByExtractStage(TaskData data)
        {
            if (data == null || data.Pairs == null)
            {
                return;
            }
            
            foreach (SQData currentPair in data.Pairs)
            {
                // Pairs that are null, empty, or not flagged for shoulder data are skipped. Source
                // and Quantity are assumed to be non-null on the pairs that pass.
                if ((currentPair == null) || (currentPair.Tuples == null) || (currentPair.Tuples.Count == 0) || (!currentPair.IsSetShoulderDataEnabled))
                {
                    continue;
                }
                shoulderManager.SetShoulderDataFor(DefaultShoulderDataGroupName, currentPair.Source.StartName, currentPair.Quantity.StartName, currentPair);
            }
        }
	}
}
