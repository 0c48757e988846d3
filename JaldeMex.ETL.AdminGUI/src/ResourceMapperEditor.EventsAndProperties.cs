/*
 * Forwards the editor interface's three events and its Name and TabIndex properties to the
 * control's own members of the same names. Handlers attached through IResourceMapperEditor land on
 * the control's events, and reads or writes through the interface reach the control itself. The
 * partial class also holds a static flag and declares a private predicate delegate type for
 * filtering source-quantity mappings.
 */
#region Using Directives

using ValreNex.Tactical.AdminTool;
using JaldeMex.ETL.AdminGUI;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Exceptions;
using System.Data.SqlClient;
using System.Windows.Forms;

#endregion Using Directives

namespace JaldeMex.ETL.AdminGUI
{
	#region classes

	/// <summary>
	/// Defines the appropriate events, behavior, and user interface elements for the Resource Mapper editor.
	/// </summary>
	public partial class ResourceMapperEditor : UserControlBase, IResourceMapperEditor
	{
        /// <summary>
        /// Static, so a single value is shared by every ResourceMapperEditor instance rather than
        /// each editor having its own.
        /// </summary>
        private static bool _suppressPopulateResults = false;
        #region interface implementation

        #region events

        event StatusBarUpdateHandler IResourceMapperEditor.StatusBarUpdate
        {
            add => this.StatusBarUpdate += value;
            remove => this.StatusBarUpdate -= value;
        }

        event InfoMessageHandler IResourceMapperEditor.InfoMessageRequired
        {
            add => this.InfoMessageRequired += value;
            remove => this.InfoMessageRequired -= value;
        }

        event ProgressBarUpdateHandler IResourceMapperEditor.ProgressBarUpdate
        {
            add => this.ProgressBarUpdate += value;
            remove => this.ProgressBarUpdate -= value;
        }

        #endregion events

        #region properties
        string IResourceMapperEditor.Name
        {
            get => Name;
            set => Name = value;
        }
        int IResourceMapperEditor.TabIndex
        {
            get => TabIndex;
            set => TabIndex = value;
        }
        #endregion properties

        #endregion interface implementation

        private delegate bool SourceQuantityFilterDelegate(SourceQuantityMapping sourceQuantityMapping);
    }
	#endregion classes
}
