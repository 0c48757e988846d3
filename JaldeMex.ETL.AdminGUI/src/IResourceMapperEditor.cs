/*
 * Contract for a resource-mapper editor control: it raises status, info and progress events, takes
 * a mapper and write-only extract and load tasks, and exposes the Dock, Name and TabIndex a host
 * form sets.
 */
using System.Windows.Forms;
using ValreNex.Tactical.AdminTool;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Interfaces;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// An editor control for a resource mapper
    /// </summary>
    public interface IResourceMapperEditor
    {
        event StatusBarUpdateHandler StatusBarUpdate;

        event InfoMessageHandler InfoMessageRequired;

        event ProgressBarUpdateHandler ProgressBarUpdate;

        ResourceMapper Mapper { get; set; }

        /// <summary>
        /// Set-only: callers can assign the task but cannot read it back through this interface.
        /// </summary>
        ISourceQuantityTask ExtractTask { set; }

        ISourceQuantityTask LoadTask { set; }

        void SetLoadTaskAsConnectionInfoProvider(ICategorizedConnectionInformationProvider provider);

        PositionManager PositionCounterManager { get; set; }

        void UpdateDisplay();

        void ClearNewStatus();

        DockStyle Dock { get; set; }

        string Name { get; set; }

        int TabIndex { get; set; }
    }
}
