/*
 * Base control for task editors; setting CurrentTask does nothing unless overridden.
 */
using System.Windows.Forms;

namespace JaldeMex.ETL.Core
{
    public class TaskEditor : System.Windows.Forms.UserControl
    {
        public virtual Task CurrentTask { set { } }
    }
}
