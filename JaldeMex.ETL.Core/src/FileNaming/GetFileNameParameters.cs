namespace JaldeMex.ETL.Core.FileNaming
{
    using System.Collections.Generic;

    using JaldeMex.ETL.Core.FileNaming.Interfaces;

    /// <summary>
    /// The get file name parameters.
    /// </summary>
    public class GetFileNameParameters : IGetFileNameParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetFileNameParameters"/> class.
        /// </summary>
        public GetFileNameParameters()
        {
            // Starts with an empty dictionary so lookups on a default instance do not hit null.
            this.ParametersByName = new Dictionary<string, object>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFileNameParameters"/> class.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        public GetFileNameParameters(IDictionary<string, object> parameters)
        {
            // The dictionary passed in is kept, not copied, and may be null;
            // SingleTimestampFileNamingConvention treats a null dictionary as invalid.
            this.ParametersByName = parameters;
        }

        /// <summary>
        /// Gets or sets the parameters by name.
        /// </summary>
        public IDictionary<string, object> ParametersByName { get; set; }
    }
}
