/*
 * Chooses the one source-name mapper to use for a pair of extract and load tasks. A task that
 * provides mappers is asked for one keyed by the other task's name. The two candidates are then
 * ranked so that an exclusive mapper beats a non-exclusive one, and the load task's mapper wins
 * ties.
 */
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
	public static class ResourceMappingHelper
	{
		public static ISourceNameMapper PickOneSourceNameMapper(ISourceQuantityTask extractTask, ISourceQuantityTask loadTask)
		{
			string extractTaskName = GetTaskName(extractTask as Task);
			string loadTaskName = GetTaskName(loadTask as Task);
			return (PickOneSourceNameMapper(extractTask, loadTask, extractTaskName, loadTaskName));
		}

		public static ISourceNameMapper PickOneSourceNameMapper(ISourceQuantityTask extractTask, ISourceQuantityTask loadTask,
			string extractTaskName, string loadTaskName)
		{
			ISourceNameMapper extractTaskSourceNameMapper = GetSourceNameMapperFromTask(extractTask, loadTaskName);
			ISourceNameMapper loadTaskSourceNameMapper = GetSourceNameMapperFromTask(loadTask, extractTaskName);
			return(ChooseOneSourceNameMapper(extractTaskSourceNameMapper, loadTaskSourceNameMapper));
		}

		/// <summary>
		/// Example: an exclusive extract mapper with a non-exclusive load mapper gives the extract
		/// mapper. Both exclusive or both non-exclusive gives the load mapper. A null on one side
		/// yields the other, and both null yields null.
		/// </summary>
		public static ISourceNameMapper ChooseOneSourceNameMapper(ISourceNameMapper extractTaskSourceNameMapper, ISourceNameMapper loadTaskSourceNameMapper)
		{
			ISourceNameMapper result = loadTaskSourceNameMapper;
			if(extractTaskSourceNameMapper != null)
			{
				if(extractTaskSourceNameMapper.IsExclusive)
				{
					if(loadTaskSourceNameMapper == null || !loadTaskSourceNameMapper.IsExclusive)
					{
						result = extractTaskSourceNameMapper;
					}
				}
				else
				{
					if(loadTaskSourceNameMapper == null)
					{
						result = extractTaskSourceNameMapper;
					}
				}
			}
			return result;
		}

		public static ISourceNameMapper GetSourceNameMapperFromTask(ISourceQuantityTask task, string pairedTaskName)
		{
			ISourceNameMapperProvider taskAsISourceNameMapperProvider = task as ISourceNameMapperProvider;
			ISourceNameMapper taskSourceNameMapper = null;

			if (taskAsISourceNameMapperProvider != null)
			{
				taskSourceNameMapper = taskAsISourceNameMapperProvider.GetSourceNameMapper(pairedTaskName);
			}
			return taskSourceNameMapper;
		}

		/// <summary>
		/// A null task, including one that failed the as Task cast, gives an empty name rather than
		/// null.
		/// </summary>
		public static string GetTaskName(Task task)
		{
			return task?.Name ?? string.Empty;
		}
	}
}
