/*
 * Produces file names from the current UTC time alone; GetFileName ignores its parameters and
 * always returns a successful result with an empty error message.
 */
using JaldeMex.ETL.Core.FileNaming.Interfaces;
using System;

namespace JaldeMex.ETL.Core.FileNaming
{
    /// <summary>
    /// Default File Naming Convention
    /// </summary>
    public class DefaultFileNamingConvention : FileNameProviderBase
    {
        /// <summary>
        /// DisplayName
        /// </summary>
        public override string DisplayName
        {
            get { return "Default File Naming Convention"; }
        }

        /// <summary>
        /// GetFileName
        /// </summary>
        /// <param name="parameters">Parameters</param>
        /// <returns>GetFileNameResult</returns>
        public override IGetFileNameResult GetFileName(IGetFileNameParameters parameters)
        {
            // The parameters, including any directory or extension, are not consulted.
            string fileName = GenerateAndFormatFileName();

            return new GetFileNameResult(true, fileName, String.Empty);
        }

        /// <summary>
        /// GenerateAndFormatFileName
        /// </summary>
        /// <returns>file name</returns>
        string GenerateAndFormatFileName()
        {
            // Seven fractional-second digits follow the seconds, so 14:03:05.1234567 gives
            // "1403051234567" after the date and a space; the extension is always ".txt".
            return DateTime.UtcNow.ToString("yyyyMMdd HHmmssfffffff") + ".txt";
        }
    }
}
