using System;
using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>Provides access to a submenu and adds new menu items.</summary>
    [DebuggerNonUserCode]
    [SecuritySafeCritical]
    public sealed class ChildItemFactory : IMenuItemFactoryPrivate, ISubmenuFactoryPrivate, IActionItemFactoryPrivate
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private readonly IMenuItemContainerPrivate m_MenuItemContainer;

        /// <summary>Creates a <see cref="T:Siemens.Engineering.AddIn.Menu.ChildItemFactory" /> object.</summary>
        /// <param name="menuItemContainer">Must not be null.</param>
        [SecurityCritical]
        internal ChildItemFactory(IMenuItemContainerPrivate menuItemContainer)
        {
            // The container is kept for the factory's lifetime, and every Add method appends to
            // its list, so the factory and the container share one item list.
            this.m_MenuItemContainer = menuItemContainer;
        }

        /// <summary>
        /// This gives internal code the same container the public Add methods write into.
        /// </summary>
        [SecurityCritical]
        internal IMenuItemContainerPrivate GetMenuItemContainer()
        {
            return this.m_MenuItemContainer;
        }

        /// <summary>
        /// Adds a new submenu item to the current menu and returns a submenu representing it.
        /// Until an <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> is going to added to it, the submenu item is hidden automatically.
        /// If the new submenu item is hidden, its content won't be visible, regardless of the add-ins present.
        /// As soon as an <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> is getting added to the submenu, the submenu item is displayed automatically.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <returns>A submenu which can be used to hold sub <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" />s.</returns>
        [SecuritySafeCritical]
        public Submenu AddSubmenu(string defaultLabelText)
        {
            // The null check comes before the whitespace check so that a null label raises
            // ArgumentNullException and not ArgumentException.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            // Only reached with a non-null label, so this rejects "" and labels made only of
            // whitespace, such as "  ".
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            // The label is already validated here, so the private helper does no checks of its
            // own.
            return this.PrivateAddSubmenu(defaultLabelText);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject">
        /// A type that must be implemented by every selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> will be clicked.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject> AddActionItem<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate)
        {
            // The order of checks decides which exception a caller sees when several arguments are
            // bad: a null label is reported before a null click delegate.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            // The click delegate is checked only after the label passes, so a bad label wins over
            // a null delegate.
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            // Without a status delegate, the item gets one that ignores the selection provider and
            // always reports MenuStatus.Enabled.
            return this.PrivateAddActionItemWithoutStyle<TSelectedObject>(defaultLabelText, clickDelegate,
                provider => MenuStatus.Enabled);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject">
        /// A type that must be implemented by every selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject> AddActionItem<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject>.OnUpdateStatusDelegate updateStatusDelegate)
        {
            // Same order as the other overloads: label null, label blank, click delegate, then
            // status delegate.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            // The status delegate must be checked here, because the private helper stores it
            // without checking.
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // The caller's status delegate replaces the always-enabled default used by the
            // two-argument overload.
            return this.PrivateAddActionItemWithoutStyle<TSelectedObject>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject">
        /// A type that must be implemented by every selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject> AddActionItemWithCheckBox<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject>.OnUpdateStatusDelegate<CheckBoxActionItemStyle> updateStatusDelegate)
        {
            // The checks are the same as for the plain overload; only the style type passed on to
            // the item differs.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // CheckBoxActionItemStyle is the style argument, so the status delegate is set through
            // the styled SetUpdateStatus overload.
            return this.PrivateAddActionItemWithStyle<TSelectedObject, CheckBoxActionItemStyle>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject">
        /// A type that must be implemented by every selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject> AddActionItemWithRadioButton<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject>.OnUpdateStatusDelegate<RadioButtonActionItemStyle> updateStatusDelegate)
        {
            // The checks are the same as for the check-box overload.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // The only difference from the check-box overload is the RadioButtonActionItemStyle
            // type argument.
            return this.PrivateAddActionItemWithStyle<TSelectedObject, RadioButtonActionItemStyle>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject1">
        /// A type that must be implemented by at least one selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <typeparam name="TSelectedObject2">A second type that must be implemented by at least one selected object.</typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject1" /> or <typeparamref name="TSelectedObject2" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> will be clicked.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject1" /> or <typeparamref name="TSelectedObject2" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject1, TSelectedObject2> AddActionItem<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate)
        {
            // The two-type overloads validate in the same order as the one-type ones.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            // When no status delegate is given, this overload also falls back to a delegate that
            // always returns MenuStatus.Enabled.
            return this.PrivateAddActionItemWithoutStyle<TSelectedObject1, TSelectedObject2>(defaultLabelText, clickDelegate,
                provider => MenuStatus.Enabled);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject1">
        /// A type that must be implemented by at least one selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <typeparam name="TSelectedObject2">A second type that must be implemented by at least one selected object.</typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject1" /> or <typeparamref name="TSelectedObject2" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject1" /> or <typeparamref name="TSelectedObject2" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject1, TSelectedObject2> AddActionItem<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2>.OnUpdateStatusDelegate updateStatusDelegate)
        {
            // Four checks run in fixed order, and the first failing argument decides the
            // exception.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // This forwards to the two-type helper with no style.
            return this.PrivateAddActionItemWithoutStyle<TSelectedObject1, TSelectedObject2>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject1">
        /// A type that must be implemented by at least one selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <typeparam name="TSelectedObject2">A second type that must be implemented by at least one selected object.</typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject1" /> or <typeparamref name="TSelectedObject2" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject1" /> or <typeparamref name="TSelectedObject2" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject1, TSelectedObject2> AddActionItemWithCheckBox<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2>.OnUpdateStatusDelegate<CheckBoxActionItemStyle> updateStatusDelegate)
        {
            // The checks are the same as the other two-type overloads.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // This routes to the two-type styled helper with the check-box style.
            return this.PrivateAddActionItemWithStyle<TSelectedObject1, TSelectedObject2, CheckBoxActionItemStyle>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject1">
        /// A type that must be implemented by at least one selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <typeparam name="TSelectedObject2">A second type that must be implemented by at least one selected object.</typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject1" /> or <typeparamref name="TSelectedObject2" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`2" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject1" /> or <typeparamref name="TSelectedObject2" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject1, TSelectedObject2> AddActionItemWithRadioButton<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2>.OnUpdateStatusDelegate<RadioButtonActionItemStyle> updateStatusDelegate)
        {
            // The checks are the same as the other two-type overloads.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // This routes to the two-type styled helper with the radio-button style.
            return this.PrivateAddActionItemWithStyle<TSelectedObject1, TSelectedObject2, RadioButtonActionItemStyle>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject1">
        /// A type that must be implemented by at least one selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <typeparam name="TSelectedObject2">A second type that must be implemented by at least one selected object.</typeparam>
        /// <typeparam name="TSelectedObject3">A third type that must be implemented by at least one selected object.</typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject1" />, <typeparamref name="TSelectedObject2" /> or <typeparamref name="TSelectedObject3" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> will be clicked.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject1" />, <typeparamref name="TSelectedObject2" /> or <typeparamref name="TSelectedObject3" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> AddActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate)
        {
            // The three-type overloads keep the same validation order.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            // The default status delegate ignores the selection and always returns
            // MenuStatus.Enabled.
            return this.PrivateAddActionItemWithoutStyle<TSelectedObject1, TSelectedObject2, TSelectedObject3>(defaultLabelText, clickDelegate,
                provider => MenuStatus.Enabled);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject1">
        /// A type that must be implemented by at least one selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <typeparam name="TSelectedObject2">A second type that must be implemented by at least one selected object.</typeparam>
        /// <typeparam name="TSelectedObject3">A third type that must be implemented by at least one selected object.</typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject1" />, <typeparamref name="TSelectedObject2" /> or <typeparamref name="TSelectedObject3" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject1" />, <typeparamref name="TSelectedObject2" /> or <typeparamref name="TSelectedObject3" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> AddActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnUpdateStatusDelegate updateStatusDelegate)
        {
            // Four checks run in fixed order, and the first failing argument decides the
            // exception.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // This forwards to the three-type helper with no style.
            return this.PrivateAddActionItemWithoutStyle<TSelectedObject1, TSelectedObject2, TSelectedObject3>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject1">
        /// A type that must be implemented by at least one selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <typeparam name="TSelectedObject2">A second type that must be implemented by at least one selected object.</typeparam>
        /// <typeparam name="TSelectedObject3">A third type that must be implemented by at least one selected object.</typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject1" />, <typeparamref name="TSelectedObject2" /> or <typeparamref name="TSelectedObject3" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject1" />, <typeparamref name="TSelectedObject2" /> or <typeparamref name="TSelectedObject3" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> AddActionItemWithCheckBox<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnUpdateStatusDelegate<CheckBoxActionItemStyle> updateStatusDelegate)
        {
            // The checks are the same as the other three-type overloads.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // This routes to the three-type styled helper with the check-box style.
            return this.PrivateAddActionItemWithStyle<TSelectedObject1, TSelectedObject2, TSelectedObject3, CheckBoxActionItemStyle>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>Adds a new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> to the current menu and returns it.</summary>
        /// <typeparam name="TSelectedObject1">
        /// A type that must be implemented by at least one selected object.
        /// A random mix of selected objects can only share the base type <see cref="T:System.Object" />.
        /// </typeparam>
        /// <typeparam name="TSelectedObject2">A second type that must be implemented by at least one selected object.</typeparam>
        /// <typeparam name="TSelectedObject3">A third type that must be implemented by at least one selected object.</typeparam>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="defaultLabelText" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="clickDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="updateStatusDelegate" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="defaultLabelText" /> is empty or whitespace.</exception>
        /// <exception cref="T:System.InvalidOperationException">At least one selected object does not implement <typeparamref name="TSelectedObject1" />, <typeparamref name="TSelectedObject2" /> or <typeparamref name="TSelectedObject3" />.</exception>
        /// <param name="defaultLabelText">The text to be displayed if no localized resource is found.</param>
        /// <param name="clickDelegate">The delegate that will be called once the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> will be clicked.</param>
        /// <param name="updateStatusDelegate">The delegate that will be called as soon as the status of the new <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`3" /> should be determined.</param>
        /// <returns>
        /// An action item which can be customized later on e.g. to bind icons provided as managed resources or to be used as container to nest more action items
        /// in case of <typeparamref name="TSelectedObject1" />, <typeparamref name="TSelectedObject2" /> or <typeparamref name="TSelectedObject3" /> is interface <see cref="T:Siemens.Engineering.ProjectTree.IProjectTreeObjectType" />.
        /// </returns>
        [SecuritySafeCritical]
        public ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> AddActionItemWithRadioButton<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnUpdateStatusDelegate<RadioButtonActionItemStyle> updateStatusDelegate)
        {
            // The checks are the same as the other three-type overloads.
            if (defaultLabelText == null)
            {
                throw new ArgumentNullException("defaultLabelText");
            }
            if (string.IsNullOrWhiteSpace(defaultLabelText))
            {
                throw new ArgumentException("Value cannot not be empty or whitespace", "defaultLabelText");
            }
            if (clickDelegate == null)
            {
                throw new ArgumentNullException("clickDelegate");
            }
            if (updateStatusDelegate == null)
            {
                throw new ArgumentNullException("updateStatusDelegate");
            }
            // This routes to the three-type styled helper with the radio-button style.
            return this.PrivateAddActionItemWithStyle<TSelectedObject1, TSelectedObject2, TSelectedObject3, RadioButtonActionItemStyle>(defaultLabelText, clickDelegate, updateStatusDelegate);
        }

        /// <summary>
        /// The label is not checked here, so callers must validate it first.
        /// </summary>
        [SecurityCritical]
        private Submenu PrivateAddSubmenu(string defaultLabelText)
        {
            Submenu submenu = new Submenu(defaultLabelText);
            // Items are appended, so the menu order follows the order of the Add calls. Adding the
            // same label twice gives two separate entries.
            this.m_MenuItemContainer.GetContainedItems().Add((MenuItem) submenu);
            return submenu;
        }

        [SecurityCritical]
        private ActionItem<TSelectedObject> PrivateAddActionItemWithoutStyle<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject>.OnUpdateStatusDelegate updateStatusDelegate)
        {
            ActionItem<TSelectedObject> actionItem = new ActionItem<TSelectedObject>(defaultLabelText);
            // Both delegates are set before the item is added to the container, so the container
            // never holds an item that lacks them.
            actionItem.SetClick(clickDelegate);
            actionItem.SetUpdateStatus(updateStatusDelegate);
            // The same instance that was added is returned, so later changes the caller makes to
            // it show up in the menu.
            this.m_MenuItemContainer.GetContainedItems().Add((MenuItem) actionItem);
            return actionItem;
        }

        [SecurityCritical]
        private ActionItem<TSelectedObject> PrivateAddActionItemWithStyle<TSelectedObject, TStyle>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject>.OnUpdateStatusDelegate<TStyle> updateStatusDelegate) where TStyle : ActionItemStyle
        {
            ActionItem<TSelectedObject> actionItem = new ActionItem<TSelectedObject>(defaultLabelText);
            actionItem.SetClick(clickDelegate);
            // The style type picks the SetUpdateStatus overload, and the constraint limits TStyle
            // to ActionItemStyle subclasses.
            actionItem.SetUpdateStatus<TStyle>(updateStatusDelegate);
            this.m_MenuItemContainer.GetContainedItems().Add((MenuItem) actionItem);
            return actionItem;
        }

        [SecurityCritical]
        private ActionItem<TSelectedObject1, TSelectedObject2> PrivateAddActionItemWithoutStyle<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2>.OnUpdateStatusDelegate updateStatusDelegate)
        {
            ActionItem<TSelectedObject1, TSelectedObject2> actionItem = new ActionItem<TSelectedObject1, TSelectedObject2>(defaultLabelText);
            actionItem.SetClick(clickDelegate);
            // The delegates are stored on the item before it is put into the container.
            actionItem.SetUpdateStatus(updateStatusDelegate);
            this.m_MenuItemContainer.GetContainedItems().Add((MenuItem) actionItem);
            return actionItem;
        }

        [SecurityCritical]
        private ActionItem<TSelectedObject1, TSelectedObject2> PrivateAddActionItemWithStyle<TSelectedObject1, TSelectedObject2, TStyle>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2>.OnUpdateStatusDelegate<TStyle> updateStatusDelegate) where TStyle : ActionItemStyle
        {
            ActionItem<TSelectedObject1, TSelectedObject2> actionItem = new ActionItem<TSelectedObject1, TSelectedObject2>(defaultLabelText);
            actionItem.SetClick(clickDelegate);
            // The style type argument selects the styled status overload.
            actionItem.SetUpdateStatus<TStyle>(updateStatusDelegate);
            this.m_MenuItemContainer.GetContainedItems().Add((MenuItem) actionItem);
            return actionItem;
        }

        [SecurityCritical]
        private ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> PrivateAddActionItemWithoutStyle<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnUpdateStatusDelegate updateStatusDelegate)
        {
            ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> actionItem = new ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>(defaultLabelText);
            actionItem.SetClick(clickDelegate);
            // The delegates are stored on the item before it is put into the container.
            actionItem.SetUpdateStatus(updateStatusDelegate);
            this.m_MenuItemContainer.GetContainedItems().Add((MenuItem) actionItem);
            return actionItem;
        }

        [SecurityCritical]
        private ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> PrivateAddActionItemWithStyle<TSelectedObject1, TSelectedObject2, TSelectedObject3, TStyle>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnUpdateStatusDelegate<TStyle> updateStatusDelegate) where TStyle : ActionItemStyle
        {
            ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> actionItem = new ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>(defaultLabelText);
            actionItem.SetClick(clickDelegate);
            // The style type argument selects the styled status overload.
            actionItem.SetUpdateStatus<TStyle>(updateStatusDelegate);
            this.m_MenuItemContainer.GetContainedItems().Add((MenuItem) actionItem);
            return actionItem;
        }
    }
}
