using System;
using System.Resources;

namespace JaldeMex.ETL.Core
{
    /// <summary>
	/// This attribute provides human readable information about a Task.
	/// Used to provide information about the Task to users:
	///		In list of available tasks, as tooltip, in description label.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class TaskInfoAttribute : Attribute
	{

		/// <summary>
		///  A name used to identify this task
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// A short but consice description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Creates a new instance of TaskInfoAttribute
		/// </summary>
		public TaskInfoAttribute(string name, string description)
		{
			Name = name;
			Description = description;
		}

        /// <summary>
        /// Creates a new instance of TaskInfoAttribute
        /// </summary>
        /// <param name="nameKey">The key to the name in the resource file.</param>
        public TaskInfoAttribute(string nameKey, string descriptionKey, Type resourceType)
        {
            // Try to load the localized version of the Name and Description.
            try
            {
                ResourceManager resourceManager = new ResourceManager(resourceType);
                if (resourceManager != null)
                {
                    this.Name = resourceManager.GetString(nameKey);
                    this.Description = resourceManager.GetString(descriptionKey);
                }
            }
            catch (MissingManifestResourceException)
            {
                this.Name = null;
                this.Description = null;
            }
            catch (MissingSatelliteAssemblyException)
            {
                this.Name = null;
                this.Description = null;
            }
        }

    }
}
