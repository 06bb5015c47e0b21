using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>
    /// Represents a new add-in which is able to extend the context menu of a particular project tree type.
    /// </summary>
    [DebuggerNonUserCode]
    public abstract class ContextMenuAddIn
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private readonly string m_DisplayName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private Submenu m_Submenu;

        /// <summary>
        /// Creates a <see cref="T:Siemens.Engineering.AddIn.Menu.ContextMenuAddIn" /> object.
        /// </summary>
        /// <param name="displayName">The name of the add-in as it will appear under Context menu -&gt; Add-ins.</param>
        [SecuritySafeCritical]
        protected ContextMenuAddIn(string displayName)
        {
            // The display name is not validated here; it later becomes the label of the add-in's
            // root submenu.
            this.m_DisplayName = displayName;
        }

        [SecurityCritical]
        internal Submenu GetSubmenu()
        {
            // The submenu is built once and cached, so BuildContextMenuItems runs at most once per
            // instance and every later call returns the same submenu.
            if (this.m_Submenu == null)
            {
                // The field is assigned before building, so a re-entrant call made during
                // BuildContextMenuItems gets the partly filled submenu instead of building again.
                // If the build throws, the partly filled submenu stays cached.
                this.m_Submenu = new Submenu(this.m_DisplayName);
                this.BuildContextMenuItems(this.m_Submenu);
            }
            return this.m_Submenu;
        }

        /// <summary>
        /// Returns the display name of the current add-in which was passed to <see cref="M:Siemens.Engineering.AddIn.Menu.ContextMenuAddIn.#ctor(System.String)" /> within the constructor.
        /// </summary>
        /// <returns>
        /// The display name of the current add-in.
        /// </returns>
        [SecuritySafeCritical]
        internal string GetDisplayName()
        {
            return this.m_DisplayName;
        }

        /// <summary>
        /// Overridable method to implement an add-in and its underlying menu items.
        /// This method will be called automatically if the add-in gets activated via the add-in provider for the first time
        /// - that means it will be called lazily.
        /// </summary>
        /// <param name="addInRootSubmenu">
        /// A <see cref="T:Siemens.Engineering.AddIn.Menu.ContextMenuAddIn" /> imaginarily represents a <see cref="T:Siemens.Engineering.AddIn.Menu.Submenu" /> itself
        /// - what is displayed in the surface is its submenu. The parameter <paramref name="addInRootSubmenu" />
        /// represents this submenu which normally appears to the user once he hovered his mouse over that particular add-in.
        /// It can be used to fill it up with more menu items, action items or even further submenus.
        /// </param>
        [SecuritySafeCritical]
        protected virtual void BuildContextMenuItems(Submenu addInRootSubmenu)
        {
            // Empty by default.
        }
    }
}
