/*
 * Lets a user build and reorder a list of Task objects through a category combo, a type combo, a
 * grouped ListView and a property grid. Construction loads the Task plugin types once and turns
 * their category attributes into ListView groups and category combo entries; picking a category
 * fills the type combo. Add, move and remove change the shared tasks list in place and then call
 * RefreshTaskList, which rebuilds the ListView and raises OnTaskListChanged with the first extract
 * and load tasks found. Reading Tasks rewrites that same list into the on-screen group order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JaldeMex.ETL.Core;
using System.Drawing;
using System.Linq;

namespace JaldeMex.ETL.AdminGUI
{
    public class TaskListEditor : UserControl
    {
        #region Private Variables
        /// <summary>
        /// Filled once when the control is constructed; every category, type and attribute lookup
        /// reads this array, and it is never reloaded.
        /// </summary>
        private Type[] loadedTaskTypes;
        /// <summary>
        /// The caller's own list, stored by reference through Tasks; Add, Move and Remove change it
        /// in place, so the caller sees the edits even without reading Tasks again.
        /// </summary>
        private List<Task> tasks;
        #endregion Private Variables

        #region Designer Variables
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer scTasks;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.ListView lvTasks;
        private System.Windows.Forms.ColumnHeader chTaskName;
        private System.Windows.Forms.ColumnHeader chTaskDescription;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ComboBox cbTask;
        private System.Windows.Forms.ComboBox cbTaskCategory;
        private System.Windows.Forms.Label lblTaskType;
        private System.Windows.Forms.Label lblTaskCategory;
        private SegmentPropertyGrid pgTask;
        /// <summary>
        /// Enabled only while the selected task's type carries a TaskEditorAttribute.
        /// </summary>
        private System.Windows.Forms.Button btnCustomEditor;
        #endregion Designer Variables

        #region Constructor
        public TaskListEditor()
        {
            InitializeComponent();
            // InitializeComponent must run first because SetupTaskCategories adds groups to
            // lvTasks and binds cbTaskCategory, and LoadTaskTypes must come before
            // SetupTaskCategories, which iterates loadedTaskTypes.
            LoadTaskTypes();
            SetupTaskCategories();
        }
        #endregion Constructor

        #region Public Events
        /// <summary>
        /// Delegate for the OnTaskListChanged Event
        /// </summary>
        /// <param name="eventArgs"></param>
        public delegate void TaskListChangedHandler(OnTaskListChangedEventArgs eventArgs);

        /// <summary>
        /// Fires when the Task List is Set or Changed
        /// </summary>
        public event TaskListChangedHandler OnTaskListChanged = null;
        #endregion Public Event

        #region Public Properties
        public List<Task> Tasks
        {
            get
            {
                // When no list has been set, the getter returns null without touching lvTasks.
                if (this.tasks != null)
                {
                    // A snapshot is needed because this.tasks is emptied and refilled in place,
                    // keeping the same list object the caller holds.
                    List<Task> previousTasks = new List<Task>(this.tasks);
                    this.tasks.Clear();
                    // Items that have no group are added back after the grouped ones, so reading
                    // Tasks keeps them.
                    for (int groupIndex = 0; groupIndex < this.lvTasks.Groups.Count; groupIndex++)
                    {
                        // Groups were added in First, Middle, Last category order, and each
                        // group's items follow their order in this.tasks, so the rebuilt list is
                        // sorted by category. Example: tasks [X in the second group, Y in the
                        // first group] come back as [Y, X].
                        for (int itemndex = 0; itemndex < this.lvTasks.Groups[groupIndex].Items.Count; itemndex++)
                        {
                            TaskListViewItem item = this.lvTasks.Groups[groupIndex].Items[itemndex] as TaskListViewItem;
                            if (item != null)
                            {
                                this.tasks.Add(item.Task);
                            }
                        }
                    }
                    // Contains uses Task.Equals; tasks not matched by any grouped item are
                    // appended in their previous relative order.
                    foreach (Task task in previousTasks)
                    {
                        if (!this.tasks.Contains(task))
                        {
                            this.tasks.Add(task);
                        }
                    }
                }
                return this.tasks;
            }
            set
            {
                // The list is kept by reference, not copied; RefreshTaskList then shows it,
                // selects its first task when there is one and raises OnTaskListChanged.
                this.tasks = value;
                if (this.tasks != null && this.tasks.Count > 0)
                {
                    RefreshTaskList(this.tasks[0]);
                }
                else
                {
                    RefreshTaskList(null);
                }

            }
        }
        #endregion Public Properties

        #region Private Methods
        /// <summary>
        /// Load Possible TaskTypes
        /// </summary>
        private void LoadTaskTypes()
        {
            // The types PluginManager returns after scanning the application base directory are
            // cached here, so plugins added later are not seen by this control.
            PluginManager pluginManager = new PluginManager(typeof(Task));
            pluginManager.Load(AppDomain.CurrentDomain.BaseDirectory);
            this.loadedTaskTypes = pluginManager.GetTypes();
        }

        /// <summary>
        /// Populate the TaskType ComboBox
        /// </summary>
        private void SetupTaskCategories()
        {
            // We want to display the task categories in a particular order in the GUI
            // Create an intermediate collection to sort the categories
            List<string> sortedCategories = new List<string>();
            SortedDictionary<CategoryOrdering, TaskCategoryAttribute> sortedCategoriesDictionary = new SortedDictionary<CategoryOrdering, TaskCategoryAttribute>();

            // Go through the loaded types and build up collections
            foreach (Type taskType in this.loadedTaskTypes)
            {
                TaskCategoryAttribute attribute = GetAttributeFromTask(taskType, typeof(TaskCategoryAttribute)) as TaskCategoryAttribute;
                if (attribute != null)
                {
                    // Only the first type seen for each CategoryOrdering supplies the category, so
                    // a second category with the same ordering gets no group or combo entry, and
                    // at most three categories appear.
                    if (!sortedCategoriesDictionary.ContainsKey(attribute.Order))
                    {
                        switch (attribute.Order)
                        {
                            case CategoryOrdering.First:
                                {
                                    sortedCategoriesDictionary.Add(CategoryOrdering.First, attribute);
                                    break;
                                }
                            case CategoryOrdering.Middle:
                                {
                                    sortedCategoriesDictionary.Add(CategoryOrdering.Middle, attribute);
                                    break;
                                }
                            case CategoryOrdering.Last:
                                {
                                    sortedCategoriesDictionary.Add(CategoryOrdering.Last, attribute);
                                    break;
                                }
                            // Orderings other than the three named ones add no category.
                            default:
                                {
                                    break;
                                }
                        }
                    }
                }
            }

            // Add any present to the sorted collection in order
            if (sortedCategoriesDictionary.ContainsKey(CategoryOrdering.Last))
            {
                // Each insert goes to index 0, so inserting Last, then Middle, then First yields
                // [First, Middle, Last]. With only First and Last present, the list ends as
                // [First, Last].
                sortedCategories.Insert(0, sortedCategoriesDictionary[CategoryOrdering.Last].Category);
            }

            if (sortedCategoriesDictionary.ContainsKey(CategoryOrdering.Middle))
            {
                sortedCategories.Insert(0, sortedCategoriesDictionary[CategoryOrdering.Middle].Category);
            }

            if (sortedCategoriesDictionary.ContainsKey(CategoryOrdering.First))
            {
                sortedCategories.Insert(0, sortedCategoriesDictionary[CategoryOrdering.First].Category);
            }

            // Use the Sorted collection to populate the task groups on the task list
            foreach (string category in sortedCategories)
            {
                // The category string is both the group key and the header, and RefreshTaskList
                // matches a task to its group by that name.
                this.lvTasks.Groups.Add(category, category);
            }

            // Bind the Combo Box using the same collection
            this.cbTaskCategory.DataSource = sortedCategories;
        }

        /// <summary>
        /// Gets an Attribute on the Task
        /// </summary>
        /// <param name="type">Task Type</param>
        /// <param name="attributeType">Attribute Type</param>
        /// <returns></returns>
        private Attribute GetAttributeFromTask(Type type, Type attributeType)
        {
            // Inherited attributes count here; when several match, only the first one returned is
            // used, and null means the type has none.
            Attribute[] taskAttributes = (Attribute[])type.GetCustomAttributes(attributeType, true);
            if (taskAttributes.Length > 0)
            {
                return taskAttributes[0];
            }

            return null;
        }

        /// <summary>
        /// Populate the listbox with items of the selected category
        /// </summary>
        private void RefreshTaskTypes()
        {
            // Requires a selected category, since SelectedItem is read directly.
            string category = this.cbTaskCategory.SelectedItem.ToString();

            Dictionary<string, List<TaskTypeListItem>> selectedTasks = GetTasksToDisplay(category);

            // Renaming happens before the items are added, so the combo shows the disambiguated
            // names.
            MakeTaskNamesUnique(selectedTasks);

            // Clearing drops the previous selection; if the category has no types, the type combo
            // stays empty and Add does nothing.
            this.cbTask.Items.Clear();


            foreach (List<TaskTypeListItem> taskList in selectedTasks.Values)
            {
                foreach (TaskTypeListItem task in taskList)
                {
                    this.cbTask.Items.Add(task);
                }
            }
            if (this.cbTask.Items.Count >= 1)
            {
                this.cbTask.SelectedIndex = 0;
            }

        }

        /// <summary>
        /// return a list of assemblies for the selected task type
        /// </summary>
        /// <param name="category">Task Category</param>
        /// <returns></returns>
        private Dictionary<string, List<TaskTypeListItem>> GetTasksToDisplay(string category)
        {
            Dictionary<string, List<TaskTypeListItem>> tasksDictionary = new Dictionary<string, List<TaskTypeListItem>>();

            foreach (Type type in this.loadedTaskTypes)
            {
                TaskCategoryAttribute attribute = GetAttributeFromTask(type, typeof(TaskCategoryAttribute)) as TaskCategoryAttribute;
                // The category match is an exact, case-sensitive string comparison.
                if (attribute != null && attribute.Category.Equals(category))
                {
                    string taskName = GetDisplayNameForTask(type);
                    TaskTypeListItem newTask = new TaskTypeListItem(taskName, type);
                    // Types that share a display name are collected under one key, so
                    // MakeTaskNamesUnique can find the collisions.
                    if (tasksDictionary.ContainsKey(taskName))
                    {
                        tasksDictionary[taskName].Add(newTask);
                    }
                    else
                    {
                        tasksDictionary.Add(taskName, new List<TaskTypeListItem>() { newTask });
                    }
                }
            }

            return tasksDictionary;
        }

        /// <summary>
        ///  // return the friendly name of the task (e.g. "MSSQL -> Excel") if provided, otherwise, the class name
        /// </summary>
        /// <param name="type">Task Type</param>
        /// <returns></returns>
        private static string GetDisplayNameForTask(Type type)
        {
            string taskName = type.Name;

            // Unlike GetAttributeFromTask, this lookup ignores inherited attributes, so a subclass
            // without its own TaskInfoAttribute shows its class name. A blank or whitespace Name
            // also falls back to the class name.
            TaskInfoAttribute taskInfo = type.GetCustomAttributes(typeof(TaskInfoAttribute), false).FirstOrDefault() as TaskInfoAttribute;
            if (taskInfo != null && !string.IsNullOrWhiteSpace(taskInfo.Name))
            {
                taskName = taskInfo.Name;
            }
            return taskName;
        }

        /// <summary>
        /// Go through the dictionary and change the name for any non-unique items
        /// </summary>
        /// <param name="taskTypesDictionary">Dictionary of Task Types</param>
        private static void MakeTaskNamesUnique(Dictionary<string, List<TaskTypeListItem>> taskTypesDictionary)
        {
            foreach (List<TaskTypeListItem> taskTypesList in taskTypesDictionary.Values)
            {
                // Only names shared by two or more types change. Example: types ReaderA and
                // ReaderB both named SQL Reader become SQL Reader (ReaderA) and SQL Reader
                // (ReaderB).
                if (taskTypesList.Count > 1)
                {
                    foreach (TaskTypeListItem item in taskTypesList)
                    {
                        // Example: a class named Export with no TaskInfo name keeps Export, while
                        // another class whose TaskInfo name is Export becomes Export
                        // (OtherClassName).
                        if (item.TaskName != item.TaskType.Name) // TaskType unknown - already 'unique'
                        {
                            item.TaskName = String.Format("{0} ({1})", item.TaskName, item.TaskType.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refresh the Task List based on the current contents of task list editor
        /// </summary>
        /// <param name="selectedTask">Task to Select in the task list or null</param>
        private void RefreshTaskList(Task selectedTask)
        {
            // BeginUpdate holds off repainting until EndUpdate while every item is rebuilt from
            // this.tasks.
            this.lvTasks.BeginUpdate();
            this.lvTasks.Items.Clear();

            // The first ExtractTask and the first LoadTask in list order are reported to
            // OnTaskListChanged. The as casts also match subclasses, and tasks hidden for lacking
            // a category still count.
            bool isExtractTaskFound = false;
            ExtractTask extractTaskTemp = null;

            bool isLoadTaskFound = false;
            LoadTask loadTaskTemp = null;

            if (this.tasks != null)
            {
                foreach (Task task in this.tasks)
                {
                    // ExtractTask Check
                    if (!isExtractTaskFound && task as ExtractTask != null)
                    {
                        extractTaskTemp = task as ExtractTask;
                        isExtractTaskFound = true;
                    }

                    // LoadTask Check
                    if (!isLoadTaskFound && task as LoadTask != null)
                    {
                        loadTaskTemp = task as LoadTask;
                        isLoadTaskFound = true;
                    }

                    Type taskType = task.GetType();
                    TaskCategoryAttribute taskCategoryatt = GetAttributeFromTask(taskType, typeof(TaskCategoryAttribute)) as TaskCategoryAttribute;
                    // Tasks whose type has no TaskCategoryAttribute stay in this.tasks but get no
                    // ListView item.
                    if (taskCategoryatt != null)
                    {
                        TaskListViewItem item = new TaskListViewItem(task);
                        item.Text = task.Name;
                        item.SubItems.Add(task.Description);
                        // An item whose category matches no group stays ungrouped, and the Tasks
                        // getter's group loop skips such items.
                        foreach (ListViewGroup grp in this.lvTasks.Groups)
                        {
                            if (grp.Name == taskCategoryatt.Category)
                            {
                                item.Group = grp;
                            }
                        }

                        // A reference comparison picks the item to select, for example the task
                        // just added, moved or left after a removal.
                        if (task == selectedTask)
                        {
                            item.Selected = true;
                        }
                        this.lvTasks.Items.Add(item);
                    }
                }
            }

            // Resize the Task Type Column
            foreach (ColumnHeader columnHeader in this.lvTasks.Columns)
            {
                // -2 is the ListView's auto-size width setting, so the columns refit after every
                // rebuild.
                columnHeader.Width = -2;
            }

            // With nothing selected, the property grid is cleared so it does not keep showing a
            // task that is gone.
            if (this.lvTasks.SelectedItems.Count <= 0)
            {
                this.pgTask.SelectedObject = null;
            }
            this.lvTasks.EndUpdate();

            // After All Task Processing
            OnTaskListChangedEventArgs newEventArgs = new OnTaskListChangedEventArgs();
            // The event fires on every refresh, including moves, removals and the initial Tasks
            // assignment, and only after EndUpdate.
            newEventArgs.IsExtractTaskPresent = isExtractTaskFound;
            newEventArgs.ExtractTask = extractTaskTemp;
            newEventArgs.IsLoadTaskPresent = isLoadTaskFound;
            newEventArgs.LoadTask = loadTaskTemp;

            this.RaiseOnTaskListChanged(newEventArgs);
        }

        /// <summary>
        /// Fires when the Task List is Changed
        /// </summary>
        /// <param name="eventArgs"></param>
        private void RaiseOnTaskListChanged(OnTaskListChangedEventArgs eventArgs)
        {
            if (OnTaskListChanged != null)
            {
                this.OnTaskListChanged(eventArgs);
            }
        }

        #endregion Private Methods

        #region Event Handlers
        private void cbTaskCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshTaskTypes();
        }

        private void lvTasks_SelectedIndexChanged(object sender, EventArgs e)
        {
            // lvTasks is single-select, so the first selected item is the only one.
            if (this.lvTasks.SelectedItems.Count > 0)
            {
                TaskListViewItem item = this.lvTasks.SelectedItems[0] as TaskListViewItem;
                if (item != null)
                {
                    Task selectedTask = item.Task;
                    this.pgTask.SelectedObject = selectedTask;

                    // Check for Editor Support
                    TaskEditorAttribute taskEditorAttribute = GetAttributeFromTask(selectedTask.GetType(), typeof(TaskEditorAttribute)) as TaskEditorAttribute;
                    // Only the presence of the attribute matters here; btnCustomEditor_Click reads
                    // its Editor type.
                    if (taskEditorAttribute != null)
                    {
                        this.btnCustomEditor.Enabled = true;
                    }
                    else {
                        this.btnCustomEditor.Enabled = false;
                    }
                }
            }
            else
            {
                this.pgTask.SelectedObject = null;
            }

        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Check if the task can be added
            string message = string.Empty;
            // Returns quietly when the type combo is empty or has no selection.
            TaskTypeListItem selectedTaskType = this.cbTask.SelectedItem as TaskTypeListItem;
            if (selectedTaskType == null)
            {
                return;
            }

            // Check if the task can be added
            Type selectedItemType = selectedTaskType.TaskType;
            if (selectedItemType != null && this.CanTaskBeAdded(selectedItemType, out message))
            {
                // CreateInstance needs a public parameterless constructor on the task type. The
                // new task goes to the end of this.tasks and becomes the selection.
                Task newTask = Activator.CreateInstance(selectedItemType) as Task;
                this.tasks.Add(newTask);
                this.RefreshTaskList(newTask);
            }
            else
            {
                // A refusal with an empty message shows no box.
                if (message != string.Empty)
                {
                    MessageBox.Show(message, "Task not Added", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private bool CanTaskBeAdded(Type type, out string errorMessage)
        {
            // Both checks below run over every existing task and can each clear this flag. A later
            // failure overwrites an earlier message, so the user sees the last one.
            bool taskCanBeAdded = true;

            TaskCategoryAttribute taskCategoryatt = GetAttributeFromTask(type, typeof(TaskCategoryAttribute)) as TaskCategoryAttribute;
            errorMessage = string.Empty;
            if (taskCategoryatt != null)
            {
                // Check to see if Allow Multiply and Ordering conditions is respected
                if (!taskCategoryatt.AllowMultiple)
                {
                    // AllowMultiple is read from the new type's category attribute. Example: with
                    // AllowMultiple false and any task of the same category already in the list,
                    // the add is refused with the one-per-category message. An existing task that
                    // lacks a category also blocks it.
                    foreach (Task tempTask in this.tasks)
                    {
                        TaskCategoryAttribute tempTaskCategoryatt = GetAttributeFromTask(tempTask.GetType(), typeof(TaskCategoryAttribute)) as TaskCategoryAttribute;
                        if (tempTaskCategoryatt != null)
                        {
                            if (tempTaskCategoryatt.Category == taskCategoryatt.Category)
                            {
                                taskCanBeAdded = false;
                                errorMessage = string.Format("Only one task from the {0} category may be added.", tempTaskCategoryatt.Category);
                            }
                        }
                        else
                        {
                            errorMessage = "ETL Admin Error - No category information for task already in the list.";
                            taskCanBeAdded = false;
                        }
                    }
                }

                // Check to see if the task can be added more than once.
                foreach (Task existingTask in this.tasks)
                {
                    // The attribute is looked up on the type being added, not on existingTask.
                    // Without TaskAllowMultipleAttribute, a second instance of the exact same type
                    // is refused, while subclasses and other types pass this check.
                    TaskAllowMultipleAttribute TaskAllowMultipleAtt = GetAttributeFromTask(type, typeof(TaskAllowMultipleAttribute)) as TaskAllowMultipleAttribute;
                    if (TaskAllowMultipleAtt == null)
                    {
                        if (type == existingTask.GetType())
                        {
                            errorMessage = String.Format("{0} cannot be added more than once.", existingTask.Name);
                            taskCanBeAdded = false;
                        }
                    }
                }
            }
            else
            {
                // A type without a category has no group to go into, so it is refused outright.
                errorMessage = "ETL Admin Error - No category information for Task being Added.";
                taskCanBeAdded = false;
            }

            return taskCanBeAdded;
        }

        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            if (this.lvTasks.SelectedItems.Count > 0)
            {
                TaskListViewItem item = this.lvTasks.SelectedItems[0] as TaskListViewItem;
                if (item != null)
                {
                    Task selectedTask = item.Task;
                    // Indexes are positions in this.tasks, not on screen. Because the ListView
                    // groups by category, swapping with a neighbour from another category can
                    // leave the displayed order unchanged.
                    int currentTaskIndex = this.tasks.IndexOf(selectedTask);
                    // A task at index 0 is already first, so nothing moves.
                    if (currentTaskIndex > 0)
                    {
                        this.tasks.Remove(selectedTask);
                        this.tasks.Insert(currentTaskIndex - 1, selectedTask);
                        RefreshTaskList(selectedTask);
                    }
                }
            }
        }

        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            if (this.lvTasks.SelectedItems.Count > 0)
            {
                TaskListViewItem item = this.lvTasks.SelectedItems[0] as TaskListViewItem;
                if (item != null)
                {
                    Task selectedTask = item.Task;
                    int currentTaskIndex = this.tasks.IndexOf(selectedTask);
                    // The last task stays put; any other task swaps with the next one in
                    // this.tasks.
                    if (currentTaskIndex < (this.tasks.Count - 1))
                    {
                        this.tasks.Remove(selectedTask);
                        this.tasks.Insert(currentTaskIndex + 1, selectedTask);
                        RefreshTaskList(selectedTask);
                    }
                }
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (this.lvTasks.SelectedItems.Count > 0)
            {
                TaskListViewItem item = this.lvTasks.SelectedItems[0] as TaskListViewItem;
                if (item != null)
                {
                    Task taskToBeRemoved = item.Task;
                    // The index is taken before removal, so the task that slides into that
                    // position can be selected.
                    int currentTaskIndex = this.tasks.IndexOf(taskToBeRemoved);
                    this.tasks.Remove(taskToBeRemoved);
                    Task tempSelectedTask;
                    if (this.tasks.Count > 0)
                    {
                        // Example: removing C from [A, B, C] leaves index 2 past the end, so B is
                        // selected. Removing A selects B, which moved to index 0, and removing the
                        // only task selects nothing.
                        if (currentTaskIndex > (this.tasks.Count - 1))
                        {
                            tempSelectedTask = this.tasks[(this.tasks.Count - 1)];
                        }
                        else
                        {
                            tempSelectedTask = this.tasks[currentTaskIndex];
                        }
                    }
                    else
                    {
                        tempSelectedTask = null;
                    }

                    RefreshTaskList(tempSelectedTask);
                }
            }
        }

        private void btnCustomEditor_Click(object sender, EventArgs e)
        {
            if (this.lvTasks.SelectedItems.Count > 0)
            {
                TaskListViewItem item = this.lvTasks.SelectedItems[0] as TaskListViewItem;
                if (item != null)
                {
                    Task selectedTask = item.Task;
                    TaskEditorAttribute taskEditorAttribute = GetAttributeFromTask(selectedTask.GetType(), typeof(TaskEditorAttribute)) as TaskEditorAttribute;
                    if (taskEditorAttribute != null)
                    {
                        // The editor type comes from the attribute and needs a public
                        // parameterless constructor; a type that is not a TaskEditor opens
                        // nothing.
                        TaskEditor customEditor = Activator.CreateInstance(taskEditorAttribute.Editor, false) as TaskEditor;
                        if (customEditor != null)
                        {
                            // The editor gets the live task object, so its changes apply directly
                            // to the entry in this.tasks.
                            customEditor.CurrentTask = selectedTask;
                            TaskEditorHost host = new TaskEditorHost();
                            host.Controls.Add(customEditor);
                            customEditor.Dock = DockStyle.Fill;
                            // The host's minimum size is the editor's minimum plus 8 pixels of
                            // width.
                            host.MinimumSize = customEditor.MinimumSize + new Size(8, 0);
                            // ShowDialog blocks until the host closes, so the grid refresh below
                            // shows what the editor changed.
                            host.ShowDialog();
                            pgTask.Refresh();
                        }
                    }
                }
            }
        }
        #endregion Event Handlers

        #region Dispose Override
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose Override

        #region Designer Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.scTasks = new System.Windows.Forms.SplitContainer();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lvTasks = new System.Windows.Forms.ListView();
            this.chTaskName = new System.Windows.Forms.ColumnHeader();
            this.chTaskDescription = new System.Windows.Forms.ColumnHeader();
            this.btnCustomEditor = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.cbTask = new System.Windows.Forms.ComboBox();
            this.cbTaskCategory = new System.Windows.Forms.ComboBox();
            this.lblTaskType = new System.Windows.Forms.Label();
            this.lblTaskCategory = new System.Windows.Forms.Label();
            this.pgTask = new SegmentPropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.scTasks)).BeginInit();
            this.scTasks.Panel1.SuspendLayout();
            this.scTasks.Panel2.SuspendLayout();
            this.scTasks.SuspendLayout();
            this.SuspendLayout();
            // 
            // scTasks
            // 
            this.scTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.scTasks.Location = new System.Drawing.Point(13, 70);
            this.scTasks.Name = "scTasks";
            // 
            // scTasks.Panel1
            // 
            this.scTasks.Panel1.Controls.Add(this.btnMoveDown);
            this.scTasks.Panel1.Controls.Add(this.btnMoveUp);
            this.scTasks.Panel1.Controls.Add(this.btnRemove);
            this.scTasks.Panel1.Controls.Add(this.lvTasks);
            // 
            // scTasks.Panel2
            // 
            this.scTasks.Panel2.Controls.Add(this.btnCustomEditor);
            this.scTasks.Panel2.Controls.Add(this.pgTask);
            this.scTasks.Size = new System.Drawing.Size(707, 473);
            this.scTasks.SplitterDistance = 420;
            this.scTasks.TabIndex = 28;
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoveDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.btnMoveDown.Image = global::JaldeMex.ETL.AdminGUI.Properties.Resources.dn;
            this.btnMoveDown.Location = new System.Drawing.Point(388, 34);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(29, 23);
            this.btnMoveDown.TabIndex = 17;
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoveUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.btnMoveUp.Image = global::JaldeMex.ETL.AdminGUI.Properties.Resources.up;
            this.btnMoveUp.Location = new System.Drawing.Point(388, 5);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(29, 23);
            this.btnMoveUp.TabIndex = 16;
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.btnRemove.Image = global::JaldeMex.ETL.AdminGUI.Properties.Resources.delete;
            this.btnRemove.Location = new System.Drawing.Point(388, 64);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(29, 23);
            this.btnRemove.TabIndex = 18;
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lvTasks
            // 
            this.lvTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chTaskName,
            this.chTaskDescription});
            this.lvTasks.FullRowSelect = true;
            this.lvTasks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvTasks.HideSelection = false;
            this.lvTasks.Location = new System.Drawing.Point(3, 5);
            this.lvTasks.MultiSelect = false;
            this.lvTasks.Name = "lvTasks";
            this.lvTasks.Size = new System.Drawing.Size(379, 465);
            this.lvTasks.TabIndex = 15;
            this.lvTasks.UseCompatibleStateImageBehavior = false;
            this.lvTasks.View = System.Windows.Forms.View.Details;
            this.lvTasks.SelectedIndexChanged += new System.EventHandler(this.lvTasks_SelectedIndexChanged);
            // 
            // chTaskName
            // 
            this.chTaskName.Text = "Name";
            this.chTaskName.Width = 100;
            // 
            // chTaskDescription
            // 
            this.chTaskDescription.Text = "Description";
            this.chTaskDescription.Width = 100;
            // 
            // btnCustomEditor
            // 
            this.btnCustomEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCustomEditor.Location = new System.Drawing.Point(181, 5);
            this.btnCustomEditor.Name = "btnCustomEditor";
            this.btnCustomEditor.Size = new System.Drawing.Size(99, 23);
            this.btnCustomEditor.TabIndex = 24;
            this.btnCustomEditor.Text = "Field Editor";
            this.btnCustomEditor.UseVisualStyleBackColor = true;
            this.btnCustomEditor.Click += new System.EventHandler(this.btnCustomEditor_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(378, 41);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 27;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // cbTask
            // 
            this.cbTask.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.cbTask.DisplayMember = "TaskName";
            this.cbTask.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTask.FormattingEnabled = true;
            this.cbTask.Location = new System.Drawing.Point(104, 43);
            this.cbTask.Name = "cbTask";
            this.cbTask.Size = new System.Drawing.Size(268, 21);
            this.cbTask.Sorted = true;
            this.cbTask.TabIndex = 26;
            this.cbTask.ValueMember = "TaskType";
            // 
            // cbTaskCategory
            // 
            this.cbTaskCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTaskCategory.FormattingEnabled = true;
            this.cbTaskCategory.Location = new System.Drawing.Point(104, 8);
            this.cbTaskCategory.Name = "cbTaskCategory";
            this.cbTaskCategory.Size = new System.Drawing.Size(268, 21);
            this.cbTaskCategory.TabIndex = 25;
            this.cbTaskCategory.SelectedIndexChanged += new System.EventHandler(this.cbTaskCategory_SelectedIndexChanged);
            // 
            // lblTaskType
            // 
            this.lblTaskType.AutoSize = true;
            this.lblTaskType.Location = new System.Drawing.Point(31, 46);
            this.lblTaskType.Name = "lblTaskType";
            this.lblTaskType.Size = new System.Drawing.Size(67, 13);
            this.lblTaskType.TabIndex = 24;
            this.lblTaskType.Text = "Select Type:";
            // 
            // lblTaskCategory
            // 
            this.lblTaskCategory.AutoSize = true;
            this.lblTaskCategory.Location = new System.Drawing.Point(10, 11);
            this.lblTaskCategory.Name = "lblTaskCategory";
            this.lblTaskCategory.Size = new System.Drawing.Size(85, 13);
            this.lblTaskCategory.TabIndex = 23;
            this.lblTaskCategory.Text = "Select Category:";
            // 
            // pgTask
            // 
            this.pgTask.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pgTask.Location = new System.Drawing.Point(3, 3);
            this.pgTask.Name = "pgTask";
            this.pgTask.Size = new System.Drawing.Size(277, 465);
            this.pgTask.TabIndex = 23;
            // 
            // TaskListEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.scTasks);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.cbTask);
            this.Controls.Add(this.cbTaskCategory);
            this.Controls.Add(this.lblTaskType);
            this.Controls.Add(this.lblTaskCategory);
            this.Name = "TaskListEditor";
            this.Size = new System.Drawing.Size(723, 546);
            this.scTasks.Panel1.ResumeLayout(false);
            this.scTasks.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.scTasks)).EndInit();
            this.scTasks.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Designer Generated Code
    }

    /// <summary>
    /// A list item that carries its Task, so the selection handlers can map the selected row back
    /// to the task object by reference.
    /// </summary>
    class TaskListViewItem : ListViewItem
    {
        private Task task;
        public Task Task
        {
            get
            {
                return this.task;
            }
            set
            {
                this.task = value;
            }
        }

        public TaskListViewItem(Task task)
        {
            this.task = task;
        }
    }

    /// <summary>
    /// EventArg for OnTaskListChanged Event
    /// </summary>
    public class OnTaskListChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Extact Task is Present
        /// </summary>
        public bool IsExtractTaskPresent { get; set; }

        /// <summary>
        /// Extract Task in the Task List
        /// </summary>
        public ExtractTask ExtractTask { get; set; }

        /// <summary>
        /// Load Task is Present
        /// </summary>
        public bool IsLoadTaskPresent { get; set; }

        /// <summary>
        /// Load Task in the Task List
        /// </summary>
        public LoadTask LoadTask { get; set; }
    }

    /// <summary>
    /// TaskTypeListItem
    /// </summary>
    public class TaskTypeListItem
    {
        /// <summary>
        /// One entry in the type combo, which displays TaskName and uses TaskType as its value
        /// member.
        /// </summary>
        public TaskTypeListItem(string taskName, Type taskType)
        {
            this.TaskName = taskName;
            this.TaskType = taskType;
        }

        /// <summary>
        /// Settable so that MakeTaskNamesUnique can append the class name.
        /// </summary>
        public string TaskName { get; set; }
        public Type TaskType { get; set; }

        public override string ToString()
        {
            // The combo does not show this text, because its DisplayMember is TaskName.
            return String.Format("{0} [{1}]", this.TaskName, this.TaskType.FullName);
        }
    }
}
