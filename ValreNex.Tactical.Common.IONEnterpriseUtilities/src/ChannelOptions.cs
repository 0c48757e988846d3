namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    public class ChannelOptions
    {
        // RecorderID of recorder that is dependent on this channel
        public int RecorderID;      

        public string Name;
        public string Label;

        public short QuantityID;

        // if true, will create the channel if not exists.
        // if false ,  the channel already exists so no need to do an is exists check
        public bool IsCreateChannelEnabled;           

        /// <summary>
        /// Chains to the parameterless constructor so that channel creation stays enabled by
        /// default.
        /// </summary>
        public ChannelOptions(string name, string label) : this()
        {
            this.Name = name;
            this.Label = label;
        }
        public ChannelOptions()
        {
            this.IsCreateChannelEnabled = true;
        }
    }
}
