using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Collections;
namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// A PluginManager provides facilities to locate and load types which
	/// are derived from a specific type, or implement a specific interface.
	/// </summary>
	public class PluginManager
	{
		const string ASSEMBLY_NAME_WILDCARD = "JaldeMex.ETL.*.dll";

		private Type requiredType = null;
		private ArrayList loadedTypes = null;
		
		/// <summary>
		/// The type is stored as given; only classes deriving from it or implementing it are
		/// collected by the later Load calls.
		/// </summary>
		public PluginManager(Type type)
		{
			// create and initialize an internal ArrayList
			loadedTypes = new ArrayList();
			
			// store requested type
			requiredType = type;
		}

		public Type[] GetTypes()
		{
			// Returns a new array on each call, so callers can change it without affecting the
			// collected types.
			return (Type[])loadedTypes.ToArray(typeof(Type));
		}

		/// <summary>
		/// IsSubclassOf is false for the type itself and for interfaces the type implements, so
		/// interfaces are checked separately; only classes deriving from or implementing
		/// requiredType match.
		/// </summary>
		private bool SupportsInterfaces(Type type)
		{
			// type matches also if it derives from the specified type
			if((requiredType.IsInterface && requiredType.IsAssignableFrom(type)) || type.IsSubclassOf(requiredType))
				return true;

			return false;			
		}

		public void Load(string path)
		{
			// The directory is not searched recursively, and only files matching
			// "JaldeMex.ETL.*.dll" are considered.
			Load(path, false, ASSEMBLY_NAME_WILDCARD);
		}

		/// <summary>
		/// A path to a single file is loaded directly, without the pattern filter; any other path
		/// throws ArgumentException.
		/// </summary>
		public void Load(string path, bool recursive, string pluginTypeKey)
		{
			if(path == null)
			{
				throw new ArgumentNullException("path");
			}

			if(Directory.Exists(path))
			{
				LoadDirectory(path, recursive, pluginTypeKey);
			}
			else if(File.Exists(path))
			{
				LoadFile(path, pluginTypeKey);
			}
			else
			{
				throw new ArgumentException("path must be a valid path to a directory or file.", "path");
			}
		}

		public void LoadDirectory(string directoryPath, bool recursive, string pluginTypeKey)
		{
			if(directoryPath == null)
			{
				throw new ArgumentNullException("directoryPath");
			}	
			
			if(Directory.Exists(directoryPath))
			{
				// load all assembly files within the specified directory
				string[] files = Directory.GetFiles(directoryPath, pluginTypeKey);
				// A file that fails to load is logged to the event log and skipped, so one bad
				// assembly does not stop the files after it.
				foreach(string file in files)
				{
					
					try
					{
						LoadFile(file, pluginTypeKey);						
					}
					catch(BadImageFormatException bEx)
					{
                        EventLog.WriteEntry("ETLEngine", "Failed to load assembly file (unmanged code): " + file + " Exception:" + bEx.Message, EventLogEntryType.Warning);
					}
					catch(Exception ex)
					{
                        EventLog.WriteEntry("ETLEngine", "Failed to load assembly file: " + file + " Exception:" + ex.Message, EventLogEntryType.Warning);
					}
				}

				// recursive load
				if(recursive)
				{
					string[] subDirectories = Directory.GetDirectories(directoryPath);
					foreach(string subDirectory in subDirectories)
					{
						LoadDirectory(subDirectory, recursive, pluginTypeKey);
					}
				}
			}
			else
			{
				throw new ArgumentException("directoryPath must be a valid path to a directory.", "path");
			}
		}

		/// <summary>
		/// Exceptions from loading the file or reading its types are not caught here; only
		/// LoadDirectory catches them per file.
		/// </summary>
		public void LoadFile(string filepath, string pluginTypeKey)
		{
			if(filepath == null)
			{
				throw new ArgumentNullException("filepath");
			}
		
			// load assembly
			Assembly assembly = Assembly.LoadFrom(filepath);
		
			// make sure the types are public in the assembly
			foreach(Type type in assembly.GetTypes())
			{
				if (type.IsClass && type.IsPublic && !type.IsAbstract)
				{
					if (SupportsInterfaces(type))
					{
						// store the type in an ArrayList
						Type typeLoaded = assembly.GetType(type.ToString());
						// Loading the same assembly twice adds its types again, because duplicates
						// are not filtered out.
						if (typeLoaded != null)
							loadedTypes.Add(typeLoaded);
					}
				}
			}
		}
	}
}
