using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using Siemens.Engineering.AddIn.Menu;

namespace Siemens.Engineering.AddIn
{
    /// <summary>
    /// Provides support to setup a custom context menu for managed project tree objects.
    /// </summary>
    [DebuggerNonUserCode]
    public abstract class AddInProviderBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private IEnumerable<ContextMenuAddIn> m_ContextMenuAddIns;

        [SecurityCritical]
        internal abstract TreeView GetTreeView();

        /// <summary>Provides support to setup a custom context menu.</summary>
        [SecuritySafeCritical]
        protected AddInProviderBase()
        {
        }

        [SecurityCritical]
        internal IEnumerable<ContextMenuAddIn> ContextMenuAddIns()
        {
            if (this.m_ContextMenuAddIns == null)
            {
                // ToArray enumerates the override's result once, so a lazy iterator is not run
                // again on each call and later calls see a fixed set of add-ins.
                this.m_ContextMenuAddIns = ((IEnumerable<ContextMenuAddIn>) this.GetContextMenuAddIns()).ToArray<ContextMenuAddIn>();
            }
            return this.m_ContextMenuAddIns;
        }

        /// <summary>
        /// This method is called on Tia Portal start to build up all available context menu addins.
        /// </summary>
        /// <returns>
        /// A number of <see cref="T:Siemens.Engineering.AddIn.Menu.ContextMenuAddIn" /> representing the structure of what will appear if the end
        /// user opens the context menu with a context menu add-in provider attached.
        /// </returns>
        [SecuritySafeCritical]
        protected virtual IEnumerable<ContextMenuAddIn> GetContextMenuAddIns()
        {
            // By default a provider offers no add-ins, which gives an empty array.
            yield break;
        }
    }
}
