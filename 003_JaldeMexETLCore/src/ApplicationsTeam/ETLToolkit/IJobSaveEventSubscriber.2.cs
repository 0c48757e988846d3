namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
	/// <summary>
	/// Using this interface, it's possible to subscribe 
	/// to the specialized event class that is type-safe, strongly typed, 
	/// and illustrates a single and desired way to handle the underlying collections 
	/// that hold the objects related to tasks and user mappings.
	/// 
	/// This kind of event was created to provide a way around the problems that 
	/// parameter-less .NET standard events had. It was not possible to identify
	/// which task or which extract task setting was getting saved, 
	/// since this all happens behind the scenes (there is a custom job save dialog
	/// which invokes the job save events).
	/// </summary>
	public interface IJobSaveEventSubscriber
	{
		/// <summary>
		/// Called on each job save with a parameters object that identifies what is being saved,
		/// which a parameterless event could not convey.
		/// </summary>
		void OnJobSave(OnJobSaveParameters jobSaveParameters);
	}
}
