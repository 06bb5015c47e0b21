/*
 * Wraps a menu selection in a provider typed by one selected-object type, built only through the
 * static factory, which checks every object first; a null result tells the caller the selection
 * does not fit.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>
    /// Used to determine the right <see cref="T:Siemens.Engineering.AddIn.Menu.MenuItemStatus" /> of contained <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`1" />s.
    /// </summary>
    [DebuggerNonUserCode]
    [SecuritySafeCritical]
    public sealed class MenuSelectionProvider<TSelectedObjectType> : MenuSelectionProvider
    {
        [SecurityCritical]
        private MenuSelectionProvider(IEnumerable<object> innerEnumerable) : base(innerEnumerable)
        {
        }

        [SecurityCritical]
        internal static MenuSelectionProvider<TSelectedObjectType> CreateInstance(IEnumerable<object> innerEnumerable)
        {
            foreach (object obj in innerEnumerable)
            {
                // A null element also fails here because an is-test on null is false, while an
                // empty selection skips the loop and still gets a provider.
                if (!(obj is TSelectedObjectType)) return null;
            }
            return new MenuSelectionProvider<TSelectedObjectType>(innerEnumerable);
        }
    }
}
