/*
 * Three-type variant of the same check: the static factory accepts a selection only if every
 * object matches at least one of the three types, and returns null rather than throwing otherwise.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>
    /// Used to determine the right <see cref="T:Siemens.Engineering.AddIn.Menu.MenuItemStatus" /> of all contained <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" />s.
    /// </summary>
    [DebuggerNonUserCode]
    [SecuritySafeCritical]
    public sealed class MenuSelectionProvider<TSelectedObjectType1, TSelectedObjectType2, TSelectedObjectType3> : MenuSelectionProvider
    {
        [SecurityCritical]
        private MenuSelectionProvider(IEnumerable<object> innerEnumerable) : base(innerEnumerable)
        {
        }

        [SecurityCritical]
        internal static MenuSelectionProvider<TSelectedObjectType1, TSelectedObjectType2, TSelectedObjectType3> CreateInstance(IEnumerable<object> innerEnumerable)
        {
            foreach (object obj in innerEnumerable)
            {
                if (!(obj is TSelectedObjectType1) && !(obj is TSelectedObjectType2) && !(obj is TSelectedObjectType3)) return null;
            }
            // The base constructor calls Count on this same selection, so it is enumerated once
            // more after the loop; an empty selection reaches this line directly and yields a
            // count of zero.
            return new MenuSelectionProvider<TSelectedObjectType1, TSelectedObjectType2, TSelectedObjectType3>(innerEnumerable);
        }
    }
}
