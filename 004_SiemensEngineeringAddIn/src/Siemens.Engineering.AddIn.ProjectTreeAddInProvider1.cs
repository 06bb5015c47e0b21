using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn
{
    /// <summary>
    /// Provides support to setup a custom context menu for project tree objects.
    /// </summary>
    [DebuggerNonUserCode]
    public abstract class ProjectTreeAddInProvider : AddInProviderBase
    {
        /// <summary>Provides support to setup a custom context menu.</summary>
        [SecuritySafeCritical]
        protected ProjectTreeAddInProvider()
        {
        }

        [SecurityCritical]
        internal override TreeView GetTreeView()
        {
            // This provider type always targets the project tree view.
            return TreeView.Project;
        }
    }
}
