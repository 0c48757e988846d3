using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using ValreNex.Tactical.Common.DataUtilities;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    public class Duplicates
    {
        public static bool CheckForDuplicates(string sourceResourceID, string quantityResourceID, DateTime timestampUTC, double tupleValue, IDataStoreConnectionInfo databaseConnectionInfo)
        {
            //This select looks for possible duplicates based on the parameters sent in.  
            //The datalogs with the same data log stamp as the join on the Datalogstamp 
            //Table are the specific datapoints where the value can be updated due to 
            //possible duplicates being found.
            string select = @"SELECT t1.ID FROM datalogstamp t1 
                                    join DataLog t2 on t1.ID=t2.DataLogStampID 
                                    where t1.TimestampUTC ='{0}' 
                                    and QuantityID='{1}' and t1.SourceID='{2}' ";
            // The timestamp goes in as culture-independent ISO 8601 text with milliseconds, so SQL reads
            // it the same under any language setting; each value has its quotes doubled before it is
            // spliced into the query.
            string queryStr = String.Format(select, SqlUtilities.EscapeSingleQuotes(timestampUTC.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)), SqlUtilities.EscapeSingleQuotes(quantityResourceID), SqlUtilities.EscapeSingleQuotes(sourceResourceID));
            DataTable matchingStamps = SqlUtilities.ExecuteSelectQuery(databaseConnectionInfo, queryStr);
            object dataLogStampID = null;
            int dataLogStampID_int = -1;
            //Since there was a successful find of duplicates, the duplicate needs to be removed from the 
            //datalog and datalogstamp tables in the custom RemoveDuplicates call.
            switch (matchingStamps.Rows.Count)
            {
                case 0:
                    //if no datalogstamps were found with the conditoins above, then the call isn't a duplicate
                    return false;
                case 1:
                    //if there was 1 datalogstamp found with the condition above, then we need to update
                    //the datalog and remove any other detections of the same datapoint
                    dataLogStampID = matchingStamps.Rows[0][0];
                    // Throws ApplicationException when the ID cannot be read as an int, so a bad
                    // row stops the check before any update runs.
                    dataLogStampID_int = GetInt(dataLogStampID);
                    DataLogDao.UpdateDatalog(tupleValue, quantityResourceID, dataLogStampID_int, databaseConnectionInfo);
                    break;
                // Every matching stamp gets the new value before the extra rows are removed, so
                // whichever row is kept already carries it.
                default:
                    //if there was more than 1 datalogstamp found with the condition above, then all of the datalogs needed to be updated
                    //and then all known duplicates need to be removed
                    foreach (DataRow row in matchingStamps.Rows)
                    {
                        dataLogStampID = row[0];
                        int dataLogStampID_intTemp = GetInt(dataLogStampID);
                        //updates every data value with the_tuple value pair that is the same as what was passed in.
                        DataLogDao.UpdateDatalog(tupleValue, quantityResourceID, dataLogStampID_intTemp, databaseConnectionInfo);
                    }

                    //Removes the duplicate datalogs for this source and timestamp
                    RemoveDuplicates(sourceResourceID, timestampUTC, databaseConnectionInfo);
                    break;
            }
            // Returning true means a match was found and its value overwritten, not that the
            // reading matched exactly.
            return true;
        }

        private static int GetInt(object datalogstampID)
        {
            int id;
            // Goes through ToString, so any column type whose text parses as an int is accepted.
            if (!int.TryParse(datalogstampID.ToString(), out id))
            {
                throw new ApplicationException(string.Format("Error converting data log stamp {0} to an integer.",
                                                              datalogstampID.ToString()));
            }
            return id;
        }
	

        public static bool IsDuplicate(int sourceID, int quantityID, DateTime timestampUTC, double tupleValue, IDataStoreConnectionInfo connectionInfo)
        {
            // Sends zero as the fraction of a second, so the check only matches readings logged on
            // the whole-second timestamp.
            SqlParameter fracOfASec = new SqlParameter("@FracOfASec", SqlDbType.Real, 4);
            fracOfASec.Value = 0;
            SqlParameter returnDetection = new SqlParameter("@ReturnCode", SqlDbType.Int);
            // The procedure gives its answer as a return code, which ADO.NET fills into this
            // parameter once the call has finished.
            returnDetection.Direction = ParameterDirection.ReturnValue;
            SqlParameter[] parameters = new SqlParameter[] { 
                new SqlParameter("@SourceID", sourceID), 
                new SqlParameter("@TimestampUTC", timestampUTC), 
                fracOfASec, 
                new SqlParameter("@QuantityID", quantityID),
                new SqlParameter("@Value", tupleValue),
                returnDetection 
            };
            SqlUtilities.ExecuteScalarStoredProcedure("IsExactDuplicate", connectionInfo, parameters);
            
            // Only the return code 1 counts as a duplicate; any other code reads as no duplicate.
            if (returnDetection.Value.ToString() == "1")
            {
                return true;
            }
            return false;
        }
  


        public static void RemoveDuplicates(string sourceID, DateTime timestampUTC, IDataStoreConnectionInfo databaseConnectionInfo)
        {
            String procLine = "RemoveDuplicateDataLogs";
            SqlParameter[] parameters = new SqlParameter[] {new SqlParameter("@SourceIDFilter", sourceID),
                                                            new SqlParameter("@DateFromFilter", timestampUTC),
                                                            new SqlParameter("@DateToFilter", timestampUTC)};
            SqlUtilities.ExecuteScalarStoredProcedure(procLine, databaseConnectionInfo, parameters); 
        }
    }
}
