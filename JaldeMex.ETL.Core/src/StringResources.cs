using System;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// Defines global shared string resources, including command line constants and
	/// the ETL engine constants.
	/// </summary>
	public static class StringResources
	{
		/// <summary>
		/// This is the folder of the running executable, taken from the app domain base directory.
		/// It does not depend on the current working directory.
		/// </summary>
		public static string ApplicationFolder
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		#region Command Line Switches

		/// <summary>
		/// Installs the ETL_engine windows service.
		/// </summary>
		public const string CL_SWITCH_REGISTERSERVICE = "-service";

		/// <summary>
		/// Removes the ETL_engine windows service.
		/// </summary>
		public const string CL_SWITCH_UNREGISTERSERVICE = "-unregservice";

		/// <summary>
		/// Runs a single job, which is to specified at the command line.
		/// </summary>
		public const string CL_SWITCH_SINGLERUN = "-singlerun";

		/// <summary>
		/// Runs a single job, which is to specified at the command line.  Waits until
		/// the job is completed before returning control to the calling thread.
		/// </summary>
		public const string CL_SWITCH_WAITSINGLERUN = "-waitsinglerun";

		/// <summary>
		/// When used with either CL_SWITCH_SINGLERUN or CL_SWITCH_WAITSINGLERUN, indicates
		/// the job name for the job to be executed.
		/// <example>
		/// ETL_engine.exe -singlerun -job jobname1
		/// </example>
		/// </summary>
		public const string CL_SWITCH_JOBNAME = "-job";

		/// <summary>
		/// Should only be used with the -singlerun switch.  Runs any jobs as if running as the ETL_engine service.
		/// </summary>
		public const string CL_SWITCH_RUNASSERVICE = "-runasservice";

		/// <summary>
		/// Displays the command line.
		/// </summary>
		public const string CL_SWITCH_HELP1 = "-?";

		/// <summary>
		/// Displays the command line.
		/// </summary>
		public const string CL_SWITCH_HELP2 = "-help";

		/// <summary>
		/// Collection of valid ETL engine command line switches.  Used to quickly validate
		/// command line arguments.
		/// </summary>
		public static readonly string[] CL_SWITCHS = new string[] { 
				CL_SWITCH_REGISTERSERVICE,
				CL_SWITCH_UNREGISTERSERVICE,
				CL_SWITCH_SINGLERUN,
				CL_SWITCH_WAITSINGLERUN,
				CL_SWITCH_JOBNAME,
				CL_SWITCH_RUNASSERVICE,
				CL_SWITCH_HELP1,
				CL_SWITCH_HELP2 };

		#endregion
		#region Engine Executable


		/// <summary>
		/// These are the executable names for the engine and the solutions manager. Each has a
		/// separate build suffixed "_x86".
		/// </summary>
		public const string ENGINE_CLASSNAME = "ETLEngineApp";
		public const string ENGINE_EXECUTABLENAME = "ETLEngine.exe";
		public const string ENGINE_EXECUTABLENAME_x86 = "ETLEngine_x86.exe";
		public const string TACSOLMGR_EXECUTABLENAME = "TacticalSolutionsManager.exe";
		public const string TACSOLMGR_EXECUTABLENAME_x86 = "TacticalSolutionsManager_x86.exe";


		#endregion
		#region Engine Service

		/// <summary>
		/// The name of the ETL Engine's Windows Service.
		/// </summary>
		public const string ENGINE_SERVICENAME = "ETL_Engine";
		/// <summary>
		/// These values are used when the ETL_Engine Windows service is registered. They are the
		/// display name and the description shown for the service.
		/// </summary>
		public const string ENGINE_SERVICEDISPLAYNAME = "ETL Engine Service";
		public const string ENGINE_SERVICEDDESCRIPTION = "Executes an ETL job";

		#endregion

	}
}
