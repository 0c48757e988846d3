using System;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// This attribute specifies the category a certain ETL task type belongs in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public abstract class TaskCategoryAttribute : Attribute
    {
        public abstract string Category { get; }
        public abstract bool AllowMultiple { get; }
        public abstract CategoryOrdering Order { get; }
    }

    /// <summary>
    /// This attribute specifies that a task that is attributed with this can only appear
    /// as the "extract" task in the ordering of the ETL tasks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ExtractTaskCategoryAttribute : TaskCategoryAttribute
    {
        public override string Category { get { return "Extract"; } }
        /// <summary>
        /// A configuration can hold only one extract task, and it always comes first.
        /// </summary>
        public override bool AllowMultiple { get { return false; } }
        public override CategoryOrdering Order { get { return CategoryOrdering.First; } }
    }

    /// <summary>
    /// This attribute specifies that a task that is attributed with this can only appear
    /// as a "transform" task in the ordering of the ETL tasks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class TransformTaskCategoryAttribute : TaskCategoryAttribute
    {
        public override string Category { get { return "Transform"; } }
        /// <summary>
        /// Transform tasks can repeat, and they sit between the extract and load tasks.
        /// </summary>
        public override bool AllowMultiple { get { return true; } }
        public override CategoryOrdering Order { get { return CategoryOrdering.Middle; } }
    }

    /// <summary>
    /// This attribute specifies that a task that is attributed with this can only appear
    /// as the "load" task in the ordering of the ETL tasks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class LoadTaskCategoryAttribute : TaskCategoryAttribute
    {
        public override string Category { get { return "Load"; } }
        /// <summary>
        /// A configuration can hold only one load task, and it always comes last.
        /// </summary>
        public override bool AllowMultiple { get { return false; } }
        public override CategoryOrdering Order { get { return CategoryOrdering.Last; } }
    }

    /// <summary>
	/// This attribute specifies that a task that is attributed with this can exist
	/// more than once in the task ordering.  The absence of this attribute signals that
	/// only one instance of this task type can exist in a valid ETL engine configuration.
	/// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class TaskAllowMultipleAttribute : Attribute
    { }

    /// <summary>
    /// This attribute specifies the task editor user interface that should be used to 
    /// setup and configure the given ETL task.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class TaskEditorAttribute : Attribute
    {
        private Type editorType;
        public Type Editor
        {
            get { return editorType; }
            set { editorType = value; }
        }

        /// <summary>
        /// Without an argument, Editor stays null until the property is set.
        /// </summary>
        public TaskEditorAttribute()
        {
        }

        public TaskEditorAttribute(Type editorType)
        {
            this.editorType = editorType;
        }
    }
}
