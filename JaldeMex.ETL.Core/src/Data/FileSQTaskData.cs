/*
 * Task data carrying a list of FileSQData pairs, which starts empty and can be replaced through
 * the setter, including with null.
 */
namespace JaldeMex.ETL.Core.Data
{
    using System.Collections.Generic;

    public class FileSQTaskData : TaskData
    {
        public FileSQTaskData()
        {
            this.pairs = new List<FileSQData>();
        }

        private List<FileSQData> pairs;
        public List<FileSQData> Pairs
        {
            get
            {
                return this.pairs;
            }
            set
            {
                this.pairs = value;
            }
        }
    }
}
