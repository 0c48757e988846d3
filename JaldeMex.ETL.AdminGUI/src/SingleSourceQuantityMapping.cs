namespace JaldeMex.ETL.AdminGUI
{
    using System;

    using JaldeMex.ETL.Core;

    /// <summary>
    /// This class exists such that a given underlying source-quantity mapping in the domain/data
    /// store object model (SQM having 1 source and N quantities) can be viewed in the GUI
    /// as separate source-quantity pairs (1x1).  Changes to the data from the GUI are reflected
    /// in the wrapped source and quantity and changes are reflected to the wrapped objects from
    /// the GUI layer.  It is basically a POCO which holds a source and 1 quantity, providing users
    /// of the class with some additional capabilities/properties to view data such as a "Pair Key"
    /// which serves to group the objects for presentation in the set of all other pairs; it is
    /// essentially a virtual grouping which is not actually persisted at the application logic level
    /// </summary>
    public class SingleSourceQuantityMapping : ISingleSourceQuantityMapping
    {
        /// <summary>
        /// A pair always starts with a non-null source and quantity. Because both properties have
        /// public setters, later code may still set them to null, which is why the accessors below
        /// check for null.
        /// </summary>
        public SingleSourceQuantityMapping(SourceMapping sourceMapping, QuantityMapping quantity, bool import)
        {
            if (sourceMapping == null)
            {
                throw new ArgumentNullException(nameof(sourceMapping));
            }

            if (quantity == null)
            {
                throw new ArgumentNullException(nameof(quantity));
            }

            this.Source = sourceMapping;
            this.Quantity = quantity;
            // The flag is copied, so changing it here does not update the owning mapping's Import.
            this.Import = import;
        }

        public bool Import { get; set; }

        public QuantityMapping Quantity { get; set; }

        public SourceMapping Source { get; set; }

        public string SourceEndName
        {
            // Source-related reads return an empty string and writes do nothing while Source is
            // null, so binding never throws.
            get { return this.Source != null ? this.Source.EndName : string.Empty; }
            set
            {
                if (this.Source != null)
                {
                    this.Source.EndName = value;
                }
            }
        }

        public string SourceStartName
        {
            get { return this.Source != null ? this.Source.StartName : string.Empty; }
            set
            {
                if (this.Source != null)
                {
                    this.Source.StartName = value;
                }
            }
        }

        /// <summary>
        /// Groups pairs for display only. The key is not saved with the mapping.
        /// </summary>
        public string PairKey
            => MappingItemKeyHelper.GetPairKey(this.Source, this.Quantity);
    }
}
