using System;
using System.ComponentModel;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// A binding list that may be changed from a worker thread: its change notifications are
    /// raised on the thread of the given synchronizing object (the control the list is bound to).
    /// </summary>
    public class SyncBindingList<T> : BindingList<T>
    {
        private readonly ISynchronizeInvoke _syncObject;

        /// <summary>
        /// Creates an empty list notifying on the thread of <paramref name="syncObject"/>.
        /// </summary>
        public SyncBindingList(ISynchronizeInvoke syncObject)
        {
            _syncObject = syncObject;
        }

        /// <summary>
        /// Raises ListChanged, through the synchronizing object when called from another thread.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (_syncObject != null && _syncObject.InvokeRequired)
            {
                _syncObject.Invoke(new Action<ListChangedEventArgs>(base.OnListChanged), new object[] { e });
            }
            else
            {
                base.OnListChanged(e);
            }
        }
    }
}
