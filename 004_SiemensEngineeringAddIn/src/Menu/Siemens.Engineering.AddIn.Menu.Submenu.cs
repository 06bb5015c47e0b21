using System.Collections.Generic;
using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>Represents and allows access to its sub <see cref="T:Siemens.Engineering.AddIn.Menu.MenuItem" />s.</summary>
    [DebuggerNonUserCode]
    [SecuritySafeCritical]
    public sealed class Submenu : MenuItem, IMenuItemContainerPrivate
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private readonly string m_DefaultLabelText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private ChildItemFactory m_Items;
        /// <summary>
        /// The list is created at construction and never replaced, so the factory and the container
        /// always see the same list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private readonly IList<MenuItem> m_ContainedItems = (IList<MenuItem>) new List<MenuItem>();

        /// <summary>
        /// Creates a <see cref="T:Siemens.Engineering.AddIn.Menu.Submenu" /> object. Fills <see cref="P:Siemens.Engineering.AddIn.Menu.Submenu.DefaultLabelText" /> and provides access to <see cref="P:Siemens.Engineering.AddIn.Menu.Submenu.Items" />.
        /// </summary>
        /// <param name="defaultLabelText">Not null. Not empty or whitespace.</param>
        [SecurityCritical]
        internal Submenu(string defaultLabelText)
        {
            // The label is stored without checks, so callers validate it first.
            this.m_DefaultLabelText = defaultLabelText;
            // The factory is given this submenu as its container, so items added through Items end
            // up in this submenu's own list.
            this.m_Items = new ChildItemFactory((IMenuItemContainerPrivate) this);
        }

        /// <summary>Provides access to add new <see cref="T:Siemens.Engineering.AddIn.Menu.MenuItem" />s.</summary>
        public ChildItemFactory Items
        {
            [SecuritySafeCritical] get
            {
                return this.m_Items;
            }
        }

        /// <summary>The text to be displayed if no localized resource is found.</summary>
        public string DefaultLabelText
        {
            [SecuritySafeCritical] get
            {
                return this.m_DefaultLabelText;
            }
        }

        /// <summary>
        /// This is an explicit interface implementation, so the mutable list can only be reached
        /// through IMenuItemContainerPrivate and not through the public Submenu members.
        /// </summary>
        [SecurityCritical]
        IList<MenuItem> IMenuItemContainerPrivate.GetContainedItems()
        {
            return this.m_ContainedItems;
        }
    }
}
