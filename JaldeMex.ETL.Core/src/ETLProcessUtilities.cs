using System;
using System.Diagnostics;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Utilities for ETL Engine Process utilization, such as Determining Sub-Process bit-ness.
    /// </summary>
    public static class ETLProcessUtilities
    {
        /// <summary>
        /// Constant that defines the name of the x86 AdminGUI process (any AdminGUI process invoking ETL Engine as a child process).
        /// </summary>
        public const string ADMINGUI_HOST_PROCESS_NAME_x86 = "TacticalSolutionsManager_x86";

        /// <summary>
        /// Constant that defines the name of the x86 ETLEngine process.
        /// </summary>
        public const string ETLENGINE_HOST_PROCESS_NAME_x86 = "ETLEngine_x86";

        /// <summary>
        /// Default Name for the AdminGUI and ETL Engine Log folder
        /// </summary>
        public const string DEFAULT_LOG_FOLDER_NAME = "Log";

        /// <summary>
        /// Gets the ETLEngine executable name.
        /// </summary>
        /// <returns>The name of the ETLEngine process.</returns>
        public static string GetETLEngineExecutableName()
        {
            // The parameterless overload always checks the process name and matches either x86
            // host, so an ETL Engine launched from the x86 AdminGUI or from the x86 engine itself
            // gets the x86 executable name.
            return GetETLEngineExecutableName(true, new string[] { ADMINGUI_HOST_PROCESS_NAME_x86, ETLENGINE_HOST_PROCESS_NAME_x86 });
        }

        /// <summary>
        /// Gets the ETLEngine executable name.
        /// </summary>
        /// <param name="isCheckProcessNameEnabled">When <c>true</c>, the current process name will be checked and the return executable name will be appended with "_x86" and the bit-ness will be determined by the host process name (see <c>processNameToMatch</c>).  When <c>false</c>, only the current system bit-ness will be utilized.</param>
        /// <param name="processNameToMatch">Single overloaded input for <c>processNamesToMatch</c>.</param>
        /// <returns>The name of the ETLEngine process.</returns>
        public static string GetETLEngineExecutableName(bool isCheckProcessNameEnabled, string processNameToMatch)
        {
            // The flag is passed on as given, so this overload matches on the process name only
            // when isCheckProcessNameEnabled is true.
            return GetETLEngineExecutableName(isCheckProcessNameEnabled, new string[] { processNameToMatch });
        }

        /// <summary>
        /// Gets the Tactical Solutions Manager (TSM) executable name.
        /// </summary>
        /// <param name="isCheckForx86Enabled">When <c>true</c>, the system bit-ness will be checked and the return executable name will be appended with "_x86" for x86 systems.</param>
        /// <param name="isMatchOnCurrentProcessNameRequired">When <c>true</c>, the current process name will be checked and the return executable name will be appended with "_x86" and the bit-ness will be determined by the current process name (see <c>processNameToMatch</c>).</param>
        /// <param name="processNameToMatch">The name of the current process to match in determining bit-ness.</param>
        /// <returns>The name of the Tactical Solutions Manager process.</returns>
        public static string GetTacticalSolutionsManagerExecutableName(bool isCheckForx86Enabled, bool isMatchOnCurrentProcessNameRequired, string processNameToMatch)
        {
            // The 64-bit name is the default; it is returned unchanged when neither condition
            // holds or when the checks throw.
            string returnProcessName = "TacticalSolutionsManager.exe";

            // A pointer size of 4 means the current process runs as 32-bit, not that the operating
            // system is 32-bit.
            try
            {
                // Strict 32-bit OS check and process name match check
                if ((isCheckForx86Enabled && (IntPtr.Size == 4 && !isMatchOnCurrentProcessNameRequired)) || (isMatchOnCurrentProcessNameRequired && (Process.GetCurrentProcess().ProcessName == processNameToMatch)))
                {
                    // The x86 name is picked when the x86 check is on and the process is 32-bit,
                    // but only if no name match is required. It is also picked when a name match
                    // is required and the current process name equals processNameToMatch exactly,
                    // with case counting.
                    returnProcessName = "TacticalSolutionsManager_x86.exe";
                }
            }
            catch
            {
                //none of this is too critical to bubble the exception up.
            }

            // Any failure, including a failed process lookup, falls back silently to the default
            // name.
            return returnProcessName;
        }

        /// <summary>
        /// Gets the ETLEngine executable name.
        /// </summary>
        /// <param name="isCheckProcessNameEnabled">When <c>true</c>, the current process name will be checked and the return executable name will be appended with "_x86" and the bit-ness will be determined by the host process name (see <c>processNamesToMatch</c>).  When <c>false</c>, only the current system bit-ness will be utilized.</param>
        /// <param name="processNamesToMatch">When Process Name Check is enabled, an array of process names to be checked against the current process to determine the bit-ness.</param>
        /// <returns>The name of the ETLEngine process.</returns>
        public static string GetETLEngineExecutableName(bool isCheckProcessNameEnabled, string[] processNamesToMatch)
        {
            // The 64-bit name is the default and is also returned if the lookup throws.
            string returnProcessName = "ETLEngine.exe";

            try
            {
                if (isCheckProcessNameEnabled)
                {
                    // The process name comes without the ".exe" extension, so the names to match
                    // must be given the same way.
                    string currentProcessName = Process.GetCurrentProcess().ProcessName;

                    // A null array, or a null entry in it, throws here; the catch below then
                    // returns whatever name has been set so far.
                    foreach (var checkProcessName in processNamesToMatch)
                    {
                        // The match ignores case.
                        if (checkProcessName.ToUpperInvariant() == currentProcessName.ToUpperInvariant())
                        {
                            returnProcessName = "ETLEngine_x86.exe";
                            // The first match is enough; the result can only be the x86 name.
                            break;
                        }
                    }
                }
                else
                {
                    // Strict 32-bit OS check
                    if (IntPtr.Size == 4)
                    {
                        // This only tells that the current process is 32-bit, whatever the bitness
                        // of the operating system.
                        returnProcessName = "ETLEngine_x86.exe";
                    }
                }
            }
            catch
            {
                //none of this is too critical to bubble the exception up.
            }

            return returnProcessName;
        }
    }
}
