/*
 * Builds a selection provider for two types, where each selected object must match at least one of
 * them; the private constructor leaves CreateInstance as the only way to get one.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>
    /// Used to determine the right <see cref="T:Siemens.Engineering.AddIn.Menu.MenuItemStatus" /> of all contained <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" />s.
    /// </summary>
    [DebuggerNonUserCode]
    [SecuritySafeCritical]
    public sealed class MenuSelectionProvider<TSelectedObjectType1, TSelectedObjectType2> : MenuSelectionProvider
    {
        [SecurityCritical]
        private MenuSelectionProvider(IEnumerable<object> innerEnumerable) : base(innerEnumerable)
        {
        }

        [SecurityCritical]
        internal static MenuSelectionProvider<TSelectedObjectType1, TSelectedObjectType2> CreateInstance(IEnumerable<object> innerEnumerable)
        {
            foreach (object obj in innerEnumerable)
            {
                // Rejects only an object matching neither type: with types A and B, a selection of
                // one A and one B passes, while adding a C makes the factory return null.
                if (!(obj is TSelectedObjectType1) && !(obj is TSelectedObjectType2)) return null;
            }
            return new MenuSelectionProvider<TSelectedObjectType1, TSelectedObjectType2>(innerEnumerable);
        }
    }
}
