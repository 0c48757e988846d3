/*
 * Declares two enums: one for a service startup type with an Unknown member, and one for the
 * job-control action, which is a single run or registering or unregistering a service.
 */
using System.Management;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ValreNex.Tactical.AdminTool;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.FileUtilities;
using JaldeMex.ETL.Configuration.Common;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Interfaces;
using Debug = System.Diagnostics.Debug;

namespace JaldeMex.ETL.AdminGUI
{
    public enum ServiceStartupType
    {
        Unknown,
        Automatic,
        Manual,
        Disabled
    }

    public enum JobControlOperationType
    {
        SingleRun,
        RegisterService,
        UnregisterService
    }
}
