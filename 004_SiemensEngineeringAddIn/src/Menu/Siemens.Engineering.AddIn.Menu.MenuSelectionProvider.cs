using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>
    /// Used to determine the right <see cref="T:Siemens.Engineering.AddIn.Menu.MenuItemStatus" /> of all contained <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" />s.
    /// </summary>
    [DebuggerNonUserCode]
    [SecuritySafeCritical]
    public abstract class MenuSelectionProvider
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private readonly IEnumerable<object> m_InnerEnumerable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private readonly int m_SelectedObjectCount;

        [SecurityCritical]
        internal MenuSelectionProvider(IEnumerable<object> innerEnumerable)
        {
            // The selection is stored by reference and not copied, so each call to GetSelection
            // enumerates the same source again.
            this.m_InnerEnumerable = innerEnumerable;
            this.m_SelectedObjectCount = innerEnumerable.Count();
        }

        /// <summary>Not to be used.</summary>
        /// <returns>Also not to be used.</returns>
        [SecurityCritical]
        internal int GetSelectedObjectCount()
        {
            return this.m_SelectedObjectCount;
        }

        /// <summary>
        /// Returns all selected project tree objects which can be different from the type the associated <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> is expecting.
        /// In that case all the elements in the <see cref="T:System.Collections.Generic.IEnumerable`1" />  are null.
        /// </summary>
        /// <returns>All selected project tree objects.</returns>
        [SecuritySafeCritical]
        public IEnumerable<object> GetSelection()
        {
            return this.m_InnerEnumerable;
        }

        /// <summary>Returns per type safe all selected project tree objects.</summary>
        /// <typeparam name="TRequestedType">A type implemented by that project tree object's interface.</typeparam>
        /// <returns>All selected project tree objects.</returns>
        [SecuritySafeCritical]
        public IEnumerable<TRequestedType> GetSelection<TRequestedType>()
        {
            // OfType silently skips elements that are not TRequestedType, including null ones, so
            // the result can hold fewer items than the full selection.
            return m_InnerEnumerable.OfType<TRequestedType>();
        }
    }
}
