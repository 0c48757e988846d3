/*
 * Holds a settable list of linked FileSQData objects and a flag that enables their collection.
 */
using JaldeMex.ETL.Core.Data;
using System.Collections.Generic;

namespace JaldeMex.ETL.Core.Interfaces
{
    public interface ILinkedFileSQDataProvider
    {
        bool IsLinkedFileSQDataCollectionEnabled { get; set; }
        List<FileSQData> LinkedFileSQDataObjects { get; set; }
    }
}
