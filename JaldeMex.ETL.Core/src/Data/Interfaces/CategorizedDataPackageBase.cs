/*
 * Defines a package of data grouped by string category key, with a processing flag that defaults
 * to true; the abstract CategorizedData leaves storage to subclasses. CategorizedDataPackage
 * stores one DataTable per category in a dictionary that starts empty, and its setter may swap in
 * any dictionary, null included.
 */
using System.Collections.Generic;
using System.Data;

namespace JaldeMex.ETL.Core.Data.Interfaces
{
    public abstract class CategorizedDataPackageBase<TSingleCategoryDataContainerType> : ICategorizedDataPackage<IDictionary<string, TSingleCategoryDataContainerType>>
    {
        protected bool _isProcessDataEnabled = true;
        /// <summary>
        /// The setter stores the value given.
        /// </summary>
        public virtual bool IsProcessDataEnabled { get { return _isProcessDataEnabled; } set { _isProcessDataEnabled = value; } }

        public abstract IDictionary<string, TSingleCategoryDataContainerType> CategorizedData { get; set; }
    }

    public class CategorizedDataPackage : CategorizedDataPackageBase<DataTable>
    {
        public CategorizedDataPackage()
        {
            _categorizedData = new Dictionary<string, DataTable>();
            _isProcessDataEnabled = true;
        }

        private IDictionary<string, DataTable> _categorizedData;
        public override IDictionary<string, DataTable> CategorizedData { get { return _categorizedData; } set { _categorizedData = value; } }
    }
}
