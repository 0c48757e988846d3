namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Defines tracking metric for process pair groups when shredding them(pair groups) into a pre-specified number of sub-groups(with
    /// specified number of pairs in each sub-group) and processing a few sub-groups every time the job is run.
    /// </summary>   
    public class GroupPositionTracker : Plugin
    {
        #region Constants

        /// <summary>
        /// Constant to denote the default maximum number of SQ Pairs per group.
        /// </summary>
        public const int DefaultMaxNumberOfPairsPerGroup = 20;

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public GroupPositionTracker()
        {          
            // A fresh tracker starts at the first group, with 20 pairs per group.
            GroupIndexStartingPosition = 0;
            MaxNumberOfPairsPerGroup = DefaultMaxNumberOfPairsPerGroup;    
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the index position to begin processing pair groups from.
        /// <para>
        /// Example:  When the job is run for the 3rd time, we start processing pair groups from position N.
        /// </para>
        /// </summary>
        /// <value>
        /// The group index starting position.
        /// </value>
        public int GroupIndexStartingPosition { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of SQ Pairs per group.
        /// </summary>
        /// <value>
        /// The maximum number of SQ Pairs per group.
        /// </value>
        public int MaxNumberOfPairsPerGroup { get; set; }

        #endregion
    }
}
