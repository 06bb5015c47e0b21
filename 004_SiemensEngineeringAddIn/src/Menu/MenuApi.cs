using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>Internally used for transferring information from the UpdateUi*ReverseAdapter to the command that was registered by the user.</summary>
    [SecurityCritical]
    internal class UpdateUiTransport
    {
        /// <summary>Default ctor.</summary>
        public UpdateUiTransport()
        {
        }

        /// <summary>Gets the menu status.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal MenuStatus GetMenuStatus()
        {
            // Defaults to the first MenuStatus member when SetMenuStatus was never called.
            return m_MenuStatus;
        }

        /// <summary>Sets the menu status.</summary>
        /// <param name="menuStatus"></param>
        [SecurityCritical]
        internal void SetMenuStatus(MenuStatus menuStatus)
        {
            m_MenuStatus = menuStatus;
        }

        /// <summary>Gets the action item style.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal ActionItemStyle GetActionItemStyle()
        {
            // Stays null unless a styled update delegate ran; the no-style path never sets it.
            return m_ActionItemStyle;
        }

        /// <summary>Sets the action item style.</summary>
        /// <param name="actionItemStyle"></param>
        [SecurityCritical]
        internal void SetActionItemStyle(ActionItemStyle actionItemStyle)
        {
            m_ActionItemStyle = actionItemStyle;
        }

        /// <summary>Holds the menu status.</summary>
        [SecurityCritical]
        private MenuStatus m_MenuStatus;

        /// <summary>Holds the action item style.</summary>
        [SecurityCritical]
        private ActionItemStyle m_ActionItemStyle;
    }

    /// <summary>Base class that represents a generic menu element.</summary>
    public abstract class MenuItem
    {
        /// <summary>Default ctor.</summary>
        [SecurityCritical]
        internal MenuItem()
        {
        }
    }

    /// <summary>This abstract base class defines the interface for a drop-down or context-menu command.</summary>
    public abstract class ActionItem : MenuItem
    {
        /// <summary>Gets the default label text.</summary>
        public string DefaultLabelText
        {
            [SecuritySafeCritical]
            get
            {
                return m_DefaultLabelText;
            }
        }

        /// <summary>Default ctor.</summary>
        /// <param name="defaultLabelText"></param>
        [SecurityCritical]
        internal ActionItem(string defaultLabelText)
        {
            // Stored as given; no check for null or empty text is made here.
            m_DefaultLabelText = defaultLabelText;
        }

        /// <summary>Template method.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal abstract ActionItemVisualStyle GetActionItemVisualStyle();

        /// <summary>Template method.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal abstract MethodInfo GetExecuteDelegate();

        /// <summary>Template method.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal abstract MethodInfo GetUpdateUiDelegate();

        /// <summary>Holds the default label text.</summary>
        [SecurityCritical]
        private string m_DefaultLabelText;
    }

    /// <summary>
    /// A command will only be enabled if the currently selected object of the engineering tool supports the interface <see cref="ISelectionProvider{T}"/> and
    /// the items that are contained in the selection match the generic template parameter of the <see cref="ActionItem{TSelectedObject}"/>.
    /// The same holds true for the action items that define a maximum of three selected object(s).
    /// The selection is unrestricted for action items with any number of selected objects, i.e. independent of their type, the command will always be enabled.
    /// </summary>
    /// <typeparam name="TSelectedObject"></typeparam>
    [SecuritySafeCritical]
    public sealed class ActionItem<TSelectedObject> : ActionItem
    {
        /// <summary>Provides the type of the execute delegate. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <param name="menuSelectionProvider"></param>
        [SecuritySafeCritical]
        public delegate void OnClickDelegate(MenuSelectionProvider<TSelectedObject> menuSelectionProvider);

        /// <summary>Sets the click.</summary>
        /// <param name="onClickDelegate"></param>
        [SecurityCritical]
        internal void SetClick(OnClickDelegate onClickDelegate)
        {
            // Not checked for null; a null delegate throws only when the command is clicked.
            m_OnClickDelegate = onClickDelegate;
        }

        /// <summary>Provides the type of the update state delegate. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <param name="menuSelectionProvider"></param>
        [SecuritySafeCritical]
        public delegate MenuStatus OnUpdateStatusDelegate(MenuSelectionProvider<TSelectedObject> menuSelectionProvider);

        /// <summary>Provides the type of the update state delegate for a UI element with a style. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <typeparam name="TStyle"></typeparam>
        /// <param name="menuSelectionProvider"></param>
        /// <param name="style"></param>
        [SecuritySafeCritical]
        public delegate MenuStatus OnUpdateStatusDelegate<in TStyle>(MenuSelectionProvider<TSelectedObject> menuSelectionProvider, TStyle style) where TStyle : ActionItemStyle;

        /// <summary>Sets the update status.</summary>
        /// <typeparam name="TStyle"></typeparam>
        /// <param name="onUpdateStatusDelegate"></param>
        [SecurityCritical]
        internal void SetUpdateStatus<TStyle>(OnUpdateStatusDelegate<TStyle> onUpdateStatusDelegate) where TStyle : ActionItemStyle
        {
            // Only these two exact style types set a visual style; any other ActionItemStyle
            // subclass leaves m_ActionItemVisualStyle at its previous or default value, and the
            // styled invoker then skips the delegate and reports Enabled.
            if (typeof(TStyle) == typeof(CheckBoxActionItemStyle))
            {
                m_ActionItemVisualStyle = ActionItemVisualStyle.CheckBox;
            }
            else if (typeof(TStyle) == typeof(RadioButtonActionItemStyle))
            {
                m_ActionItemVisualStyle = ActionItemVisualStyle.RadioButton;
            }

            // The wrapper stores the typed delegate as one taking the base ActionItemStyle, so it
            // can be held in a single field. The cast is valid only because the invoker builds a
            // style of the type matching m_ActionItemVisualStyle, which was set from TStyle above.
            m_OnUpdateStatusDelegateWithStyle = (menuSelectionProvider, genericStyle) => onUpdateStatusDelegate.Invoke(menuSelectionProvider, (TStyle)genericStyle);
        }

        /// <summary>Sets the update status.</summary>
        /// <param name="onUpdateStatusDelegate"></param>
        [SecurityCritical]
        internal void SetUpdateStatus(OnUpdateStatusDelegate onUpdateStatusDelegate)
        {
            // Setting this makes GetUpdateUiDelegate pick the no-style invoker, even if a styled
            // delegate was also set.
            m_OnUpdateStatusDelegateNoStyle = onUpdateStatusDelegate;
        }

        /// <summary>Gets the action item visual style.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override ActionItemVisualStyle GetActionItemVisualStyle()
        {
            return m_ActionItemVisualStyle;
        }

        /// <summary>Gets the execute delegate.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override MethodInfo GetExecuteDelegate()
        {
            // The host looks up this private method by name through reflection, so renaming
            // InvokeOnClickDelegate breaks command execution without a compile error; the name is
            // shared by all three generic ActionItem classes.
            return GetType().GetMethod("InvokeOnClickDelegate", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>Gets the update UI delegate.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override MethodInfo GetUpdateUiDelegate()
        {
            // These strings must match the private method names below exactly, because the host
            // calls them by reflection; a rename compiles cleanly but makes GetMethod return null.
            const string methodNameNoStyle = "InvokeUpdateStatusDelegateNoStyle";
            const string methodNameWithStyle = "InvokeUpdateStatusDelegateWithStyle";

            // The no-style delegate is checked first, so if both setters were called, the plain
            // status delegate wins and the checkbox or radio button style is never applied.
            if (m_OnUpdateStatusDelegateNoStyle != null)
            {
                return GetType().GetMethod(methodNameNoStyle, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if (m_OnUpdateStatusDelegateWithStyle != null)
            {
                return GetType().GetMethod(methodNameWithStyle, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            // At least one SetUpdateStatus overload must run before the host asks for the update
            // delegate; a command with only a click handler throws here.
            throw new InvalidOperationException("Neither update status delegate has been assigned.");
        }

        /// <summary>Default ctor.</summary>
        /// <param name="defaultLabelText"></param>
        [SecurityCritical]
        internal ActionItem(string defaultLabelText)
            : base(defaultLabelText)
        {
        }

        /// <summary>Invokes the on click delegate.</summary>
        /// <param name="selection"></param>
        /// <exception cref="InvalidOperationException"></exception>
        [SecurityCritical]
        private void InvokeOnClickDelegate(IEnumerable<IEngineeringObject> selection)
        {
            // CreateInstance returns null when the selection does not fit the generic type
            // parameters; a click with such a selection is treated as a host error, because the
            // update step would already have hidden the command.
            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                // A null provider here means the host ran the command for a selection that the
                // update step reported as Hidden.
                throw new InvalidOperationException();
            }

            m_OnClickDelegate(menuSelectionProvider);
        }

        /// <summary>Invokes the update status delegate without a style.</summary>
        /// <param name="selection"></param>
        [SecurityCritical]
        private UpdateUiTransport InvokeUpdateStatusDelegateNoStyle(IEnumerable<IEngineeringObject> selection)
        {
            var uiTransport = new UpdateUiTransport();

            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                // A selection that does not match TSelectedObject hides the command instead of
                // disabling it, and the user's status delegate is never called for it.
                uiTransport.SetMenuStatus(MenuStatus.Hidden);
                return uiTransport;
            }

            // This branch is reached only when the method is invoked directly, since
            // GetUpdateUiDelegate returns this method only when the no-style delegate is set.
            if (m_OnUpdateStatusDelegateNoStyle == null)
            {
                uiTransport.SetMenuStatus(MenuStatus.Enabled);
                return uiTransport;
            }

            var result = m_OnUpdateStatusDelegateNoStyle.Invoke(menuSelectionProvider);

            // The add-in can return any integer cast to MenuStatus; an undefined value is rejected
            // here so the host only ever receives a named status.
            if (!Enum.IsDefined(typeof(MenuStatus), result))
            {
                throw new InvalidEnumArgumentException("value", (int)result, typeof(MenuStatus));
            }

            uiTransport.SetMenuStatus(result);
            return uiTransport;
        }

        /// <summary>Invokes the update status delegate with a style.</summary>
        /// <param name="selection"></param>
        [SecurityCritical]
        private UpdateUiTransport InvokeUpdateStatusDelegateWithStyle(IEnumerable<IEngineeringObject> selection)
        {
            var uiTransport = new UpdateUiTransport();

            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                uiTransport.SetMenuStatus(MenuStatus.Hidden);
                return uiTransport;
            }

            // When the styled delegate is null, or the visual style is neither CheckBox nor
            // RadioButton, the switch falls through and the command is simply shown as Enabled.
            if (m_OnUpdateStatusDelegateWithStyle != null)
            {
                // If more styles are introduced calling this method, this switch statement
                // must be extended with the new types.
                switch (m_ActionItemVisualStyle)
                {
                    case ActionItemVisualStyle.CheckBox:
                        // A fresh style object is created on every update, so the checkbox starts
                        // Unchecked each time and the delegate must set State again on every call.
                        var checkBoxActionItemStyle = new CheckBoxActionItemStyle();
                        var checkBoxResult = m_OnUpdateStatusDelegateWithStyle.Invoke(menuSelectionProvider, checkBoxActionItemStyle);

                        if (!Enum.IsDefined(typeof(MenuStatus), checkBoxResult))
                        {
                            throw new InvalidEnumArgumentException("value", (int)checkBoxResult, typeof(MenuStatus));
                        }

                        // The State setter already rejects undefined values; this check also
                        // covers the value left by the constructor, so the host only receives a
                        // named CheckBoxState.
                        if (!Enum.IsDefined(typeof(CheckBoxState), checkBoxActionItemStyle.State))
                        {
                            throw new InvalidEnumArgumentException("value", (int)checkBoxActionItemStyle.State, typeof(CheckBoxState));
                        }

                        uiTransport.SetMenuStatus(checkBoxResult);
                        // The transport carries the same style instance the delegate changed, so
                        // the State set inside the delegate is what the host displays.
                        uiTransport.SetActionItemStyle(checkBoxActionItemStyle);
                        return uiTransport;
                    case ActionItemVisualStyle.RadioButton:
                        // As with the checkbox, a new radio button style is built per update, so
                        // its state does not persist between calls.
                        var radioButtonActionItemStyle = new RadioButtonActionItemStyle();
                        var radioButtonResult = m_OnUpdateStatusDelegateWithStyle.Invoke(menuSelectionProvider, radioButtonActionItemStyle);

                        if (!Enum.IsDefined(typeof(MenuStatus), radioButtonResult))
                        {
                            throw new InvalidEnumArgumentException("value", (int)radioButtonResult, typeof(MenuStatus));
                        }

                        // RadioButtonActionItemStyle.State is validated here after the delegate
                        // returns, because the host must receive only a named RadioButtonState.
                        if (!Enum.IsDefined(typeof(RadioButtonState), radioButtonActionItemStyle.State))
                        {
                            throw new InvalidEnumArgumentException("value", (int)radioButtonActionItemStyle.State, typeof(RadioButtonState));
                        }

                        uiTransport.SetMenuStatus(radioButtonResult);
                        uiTransport.SetActionItemStyle(radioButtonActionItemStyle);
                        return uiTransport;
                }
            }

            uiTransport.SetMenuStatus(MenuStatus.Enabled);
            return uiTransport;
        }

        /// <summary>Holds the visual style of this action item.</summary>
        [SecurityCritical]
        private ActionItemVisualStyle m_ActionItemVisualStyle;

        /// <summary>Holds the execute delegate.</summary>
        [SecurityCritical]
        private OnClickDelegate m_OnClickDelegate;

        /// <summary>Holds the update status delegate without a style.</summary>
        [SecurityCritical]
        private OnUpdateStatusDelegate m_OnUpdateStatusDelegateNoStyle;

        /// <summary>Holds the update status delegate with a style.</summary>
        [SecurityCritical]
        private OnUpdateStatusDelegate<ActionItemStyle> m_OnUpdateStatusDelegateWithStyle;
    }

    /// <summary>
    /// A command will only be enabled if the currently selected object of the engineering tool supports the interface <see cref="ISelectionProvider{T}"/> and
    /// the items that are contained in the selection match the generic template parameter of the <see cref="ActionItem{TSelectedObject}"/>.
    /// The same holds true for the action items that define a maximum of three selected object(s).
    /// The selection is unrestricted for action items with any number of selected objects, i.e. independent of their type, the command will always be enabled.
    /// </summary>
    /// <typeparam name="TSelectedObject1"></typeparam>
    /// <typeparam name="TSelectedObject2"></typeparam>
    [SecuritySafeCritical]
    public sealed class ActionItem<TSelectedObject1, TSelectedObject2> : ActionItem
    {
        /// <summary>Provides the type of the execute delegate. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <param name="menuSelectionProvider"></param>
        [SecuritySafeCritical]
        public delegate void OnClickDelegate(MenuSelectionProvider<TSelectedObject1, TSelectedObject2> menuSelectionProvider);

        /// <summary>Sets the click.</summary>
        /// <param name="onClickDelegate"></param>
        [SecurityCritical]
        internal void SetClick(OnClickDelegate onClickDelegate)
        {
            m_OnClickDelegate = onClickDelegate;
        }

        /// <summary>Provides the type of the update state delegate. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <param name="menuSelectionProvider"></param>
        [SecuritySafeCritical]
        public delegate MenuStatus OnUpdateStatusDelegate(MenuSelectionProvider<TSelectedObject1, TSelectedObject2> menuSelectionProvider);

        /// <summary>Provides the type of the update state delegate for a UI element with a style. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <typeparam name="TStyle"></typeparam>
        /// <param name="menuSelectionProvider"></param>
        /// <param name="style"></param>
        [SecuritySafeCritical]
        public delegate MenuStatus OnUpdateStatusDelegate<in TStyle>(MenuSelectionProvider<TSelectedObject1, TSelectedObject2> menuSelectionProvider, TStyle style) where TStyle : ActionItemStyle;

        /// <summary>Sets the update status.</summary>
        /// <typeparam name="TStyle"></typeparam>
        /// <param name="onUpdateStatusDelegate"></param>
        [SecurityCritical]
        internal void SetUpdateStatus<TStyle>(OnUpdateStatusDelegate<TStyle> onUpdateStatusDelegate) where TStyle : ActionItemStyle
        {
            if (typeof(TStyle) == typeof(CheckBoxActionItemStyle))
            {
                m_ActionItemVisualStyle = ActionItemVisualStyle.CheckBox;
            }
            else if (typeof(TStyle) == typeof(RadioButtonActionItemStyle))
            {
                m_ActionItemVisualStyle = ActionItemVisualStyle.RadioButton;
            }

            m_OnUpdateStatusDelegateWithStyle = (menuSelectionProvider, genericStyle) => onUpdateStatusDelegate.Invoke(menuSelectionProvider, (TStyle)genericStyle);
        }

        /// <summary>Sets the update status.</summary>
        /// <param name="onUpdateStatusDelegate"></param>
        [SecurityCritical]
        internal void SetUpdateStatus(OnUpdateStatusDelegate onUpdateStatusDelegate)
        {
            m_OnUpdateStatusDelegateNoStyle = onUpdateStatusDelegate;
        }

        /// <summary>Gets the execute delegate.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override MethodInfo GetExecuteDelegate()
        {
            // Same reflection contract as the single-selection item: the host calls the private
            // InvokeOnClickDelegate by name.
            return GetType().GetMethod("InvokeOnClickDelegate", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>Gets the action item visual style.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override ActionItemVisualStyle GetActionItemVisualStyle()
        {
            return m_ActionItemVisualStyle;
        }

        /// <summary>Gets the update UI delegate.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override MethodInfo GetUpdateUiDelegate()
        {
            // These names must match the private invoker methods of this class, which the host
            // calls by reflection.
            const string methodNameNoStyle = "InvokeUpdateStatusDelegateNoStyle";
            const string methodNameWithStyle = "InvokeUpdateStatusDelegateWithStyle";

            if (m_OnUpdateStatusDelegateNoStyle != null)
            {
                return GetType().GetMethod(methodNameNoStyle, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if (m_OnUpdateStatusDelegateWithStyle != null)
            {
                return GetType().GetMethod(methodNameWithStyle, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            throw new InvalidOperationException("Neither update status delegate has been assigned.");
        }

        /// <summary>Default ctor.</summary>
        /// <param name="defaultLabelText"></param>
        [SecurityCritical]
        internal ActionItem(string defaultLabelText)
            : base(defaultLabelText)
        {
        }

        /// <summary>Invokes the on click delegate.</summary>
        /// <param name="selection"></param>
        /// <exception cref="InvalidOperationException"></exception>
        [SecurityCritical]
        private void InvokeOnClickDelegate(IEnumerable<IEngineeringObject> selection)
        {
            // Null means the selection does not match TSelectedObject1 and TSelectedObject2;
            // clicking with it is an error.
            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject1, TSelectedObject2>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                throw new InvalidOperationException();
            }

            m_OnClickDelegate(menuSelectionProvider);
        }

        /// <summary>Invokes the update status delegate without a style.</summary>
        /// <param name="selection"></param>
        [SecurityCritical]
        private UpdateUiTransport InvokeUpdateStatusDelegateNoStyle(IEnumerable<IEngineeringObject> selection)
        {
            var uiTransport = new UpdateUiTransport();

            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject1, TSelectedObject2>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                // A selection not matching both type parameters hides the command rather than
                // disabling it.
                uiTransport.SetMenuStatus(MenuStatus.Hidden);
                return uiTransport;
            }

            if (m_OnUpdateStatusDelegateNoStyle != null)
            {
                var result = m_OnUpdateStatusDelegateNoStyle.Invoke(menuSelectionProvider);

                if (!Enum.IsDefined(typeof(MenuStatus), result))
                {
                    throw new InvalidEnumArgumentException("value", (int)result, typeof(MenuStatus));
                }

                uiTransport.SetMenuStatus(result);
                return uiTransport;
            }

            // Reached only if the no-style delegate is unset, which GetUpdateUiDelegate does not
            // allow in normal use.
            uiTransport.SetMenuStatus(MenuStatus.Enabled);
            return uiTransport;
        }

        /// <summary>Invokes the update status delegate with a style.</summary>
        /// <param name="selection"></param>
        [SecurityCritical]
        private UpdateUiTransport InvokeUpdateStatusDelegateWithStyle(IEnumerable<IEngineeringObject> selection)
        {
            var uiTransport = new UpdateUiTransport();

            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject1, TSelectedObject2>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                uiTransport.SetMenuStatus(MenuStatus.Hidden);
                return uiTransport;
            }

            // Unknown visual styles or a missing styled delegate fall through to Enabled.
            if (m_OnUpdateStatusDelegateWithStyle != null)
            {
                // If more styles are introduced calling this method, this switch statement
                // must be extended with the new types.
                switch (m_ActionItemVisualStyle)
                {
                    case ActionItemVisualStyle.CheckBox:
                        // A new style per update means the checkbox state starts Unchecked each
                        // time.
                        var checkBoxActionItemStyle = new CheckBoxActionItemStyle();
                        var checkBoxResult = m_OnUpdateStatusDelegateWithStyle.Invoke(menuSelectionProvider, checkBoxActionItemStyle);

                        if (!Enum.IsDefined(typeof(MenuStatus), checkBoxResult))
                        {
                            throw new InvalidEnumArgumentException("value", (int)checkBoxResult, typeof(MenuStatus));
                        }

                        if (!Enum.IsDefined(typeof(CheckBoxState), checkBoxActionItemStyle.State))
                        {
                            throw new InvalidEnumArgumentException("value", (int)checkBoxActionItemStyle.State, typeof(CheckBoxState));
                        }

                        uiTransport.SetMenuStatus(checkBoxResult);
                        uiTransport.SetActionItemStyle(checkBoxActionItemStyle);
                        return uiTransport;
                    case ActionItemVisualStyle.RadioButton:
                        var radioButtonActionItemStyle = new RadioButtonActionItemStyle();
                        var radioButtonResult = m_OnUpdateStatusDelegateWithStyle.Invoke(menuSelectionProvider, radioButtonActionItemStyle);

                        if (!Enum.IsDefined(typeof(MenuStatus), radioButtonResult))
                        {
                            throw new InvalidEnumArgumentException("value", (int)radioButtonResult, typeof(MenuStatus));
                        }

                        if (!Enum.IsDefined(typeof(RadioButtonState), radioButtonActionItemStyle.State))
                        {
                            throw new InvalidEnumArgumentException("value", (int)radioButtonActionItemStyle.State, typeof(RadioButtonState));
                        }

                        uiTransport.SetMenuStatus(radioButtonResult);
                        uiTransport.SetActionItemStyle(radioButtonActionItemStyle);
                        return uiTransport;
                }
            }

            uiTransport.SetMenuStatus(MenuStatus.Enabled);
            return uiTransport;
        }

        /// <summary>Holds the visual style of this action item.</summary>
        [SecurityCritical]
        private ActionItemVisualStyle m_ActionItemVisualStyle;

        /// <summary>Holds the execute delegate.</summary>
        [SecurityCritical]
        private OnClickDelegate m_OnClickDelegate;

        /// <summary>Holds the update status delegate without a style.</summary>
        [SecurityCritical]
        private OnUpdateStatusDelegate m_OnUpdateStatusDelegateNoStyle;

        /// <summary>Holds the update status delegate with a style.</summary>
        [SecurityCritical]
        private OnUpdateStatusDelegate<ActionItemStyle> m_OnUpdateStatusDelegateWithStyle;
    }

    /// <summary>
    /// A command will only be enabled if the currently selected object of the engineering tool supports the interface <see cref="ISelectionProvider{T}"/> and
    /// the items that are contained in the selection match the generic template parameter of the <see cref="ActionItem{TSelectedObject}"/>.
    /// The same holds true for the action items that define a maximum of three selected object(s).
    /// The selection is unrestricted for action items with any number of selected objects, i.e. independent of their type, the command will always be enabled.
    /// </summary>
    /// <typeparam name="TSelectedObject1"></typeparam>
    /// <typeparam name="TSelectedObject2"></typeparam>
    /// <typeparam name="TSelectedObject3"></typeparam>
    [SecuritySafeCritical]
    public sealed class ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> : ActionItem
    {
        /// <summary>Provides the type of the execute delegate. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <param name="menuSelectionProvider"></param>
        [SecuritySafeCritical]
        public delegate void OnClickDelegate(MenuSelectionProvider<TSelectedObject1, TSelectedObject2, TSelectedObject3> menuSelectionProvider);

        /// <summary>Sets the click.</summary>
        /// <param name="onClickDelegate"></param>
        [SecurityCritical]
        internal void SetClick(OnClickDelegate onClickDelegate)
        {
            m_OnClickDelegate = onClickDelegate;
        }

        /// <summary>Provides the type of the update state delegate. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <param name="menuSelectionProvider"></param>
        [SecuritySafeCritical]
        public delegate MenuStatus OnUpdateStatusDelegate(MenuSelectionProvider<TSelectedObject1, TSelectedObject2, TSelectedObject3> menuSelectionProvider);

        /// <summary>Provides the type of the update state delegate for a UI element with a style. Used in combination with <see href="https://msdn.microsoft.com/en-us/library/c44a40x8.aspx"/>.</summary>
        /// <typeparam name="TStyle"></typeparam>
        /// <param name="menuSelectionProvider"></param>
        /// <param name="style"></param>
        [SecuritySafeCritical]
        public delegate MenuStatus OnUpdateStatusDelegate<in TStyle>(MenuSelectionProvider<TSelectedObject1, TSelectedObject2, TSelectedObject3> menuSelectionProvider, TStyle style) where TStyle : ActionItemStyle;

        /// <summary>Sets the update status.</summary>
        /// <typeparam name="TStyle"></typeparam>
        /// <param name="onUpdateStatusDelegate"></param>
        [SecurityCritical]
        internal void SetUpdateStatus<TStyle>(OnUpdateStatusDelegate<TStyle> onUpdateStatusDelegate) where TStyle : ActionItemStyle
        {
            if (typeof(TStyle) == typeof(CheckBoxActionItemStyle))
            {
                m_ActionItemVisualStyle = ActionItemVisualStyle.CheckBox;
            }
            else if (typeof(TStyle) == typeof(RadioButtonActionItemStyle))
            {
                m_ActionItemVisualStyle = ActionItemVisualStyle.RadioButton;
            }

            m_OnUpdateStatusDelegateWithStyle = (menuSelectionProvider, genericStyle) => onUpdateStatusDelegate.Invoke(menuSelectionProvider, (TStyle)genericStyle);
        }

        /// <summary>Sets the update status.</summary>
        /// <param name="onUpdateStatusDelegate"></param>
        [SecurityCritical]
        internal void SetUpdateStatus(OnUpdateStatusDelegate onUpdateStatusDelegate)
        {
            m_OnUpdateStatusDelegateNoStyle = onUpdateStatusDelegate;
        }

        /// <summary>Gets the execute delegate.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override MethodInfo GetExecuteDelegate()
        {
            // Same reflection contract: the host calls the private InvokeOnClickDelegate by name.
            return GetType().GetMethod("InvokeOnClickDelegate", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>Gets the action item visual style.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override ActionItemVisualStyle GetActionItemVisualStyle()
        {
            return m_ActionItemVisualStyle;
        }

        /// <summary>Gets the update UI delegate.</summary>
        /// <returns></returns>
        [SecurityCritical]
        internal override MethodInfo GetUpdateUiDelegate()
        {
            // These names must match the private invoker methods of this class, which the host
            // calls by reflection.
            const string methodNameNoStyle = "InvokeUpdateStatusDelegateNoStyle";
            const string methodNameWithStyle = "InvokeUpdateStatusDelegateWithStyle";

            if (m_OnUpdateStatusDelegateNoStyle != null)
            {
                return GetType().GetMethod(methodNameNoStyle, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if (m_OnUpdateStatusDelegateWithStyle != null)
            {
                return GetType().GetMethod(methodNameWithStyle, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            throw new InvalidOperationException("Neither update status delegate has been assigned.");
        }

        /// <summary>Default ctor.</summary>
        /// <param name="defaultLabelText"></param>
        [SecurityCritical]
        internal ActionItem(string defaultLabelText)
            : base(defaultLabelText)
        {
        }

        /// <summary>Invokes the on click delegate.</summary>
        /// <param name="selection"></param>
        /// <exception cref="InvalidOperationException"></exception>
        [SecurityCritical]
        private void InvokeOnClickDelegate(IEnumerable<IEngineeringObject> selection)
        {
            // Null means the selection does not match all three type parameters; clicking with it
            // is an error.
            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject1, TSelectedObject2, TSelectedObject3>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                throw new InvalidOperationException();
            }

            m_OnClickDelegate(menuSelectionProvider);
        }

        /// <summary>Invokes the update status delegate without a style.</summary>
        /// <param name="selection"></param>
        [SecurityCritical]
        private UpdateUiTransport InvokeUpdateStatusDelegateNoStyle(IEnumerable<IEngineeringObject> selection)
        {
            var uiTransport = new UpdateUiTransport();

            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject1, TSelectedObject2, TSelectedObject3>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                // A selection not matching the three type parameters hides the command.
                uiTransport.SetMenuStatus(MenuStatus.Hidden);
                return uiTransport;
            }

            if (m_OnUpdateStatusDelegateNoStyle != null)
            {
                var result = m_OnUpdateStatusDelegateNoStyle.Invoke(menuSelectionProvider);

                if (!Enum.IsDefined(typeof(MenuStatus), result))
                {
                    throw new InvalidEnumArgumentException("value", (int)result, typeof(MenuStatus));
                }

                uiTransport.SetMenuStatus(result);
                return uiTransport;
            }

            uiTransport.SetMenuStatus(MenuStatus.Enabled);
            return uiTransport;
        }

        /// <summary>Invokes the update status delegate with a style.</summary>
        /// <param name="selection"></param>
        [SecurityCritical]
        private UpdateUiTransport InvokeUpdateStatusDelegateWithStyle(IEnumerable<IEngineeringObject> selection)
        {
            var uiTransport = new UpdateUiTransport();

            var menuSelectionProvider = MenuSelectionProvider<TSelectedObject1, TSelectedObject2, TSelectedObject3>.CreateInstance(selection);

            if (menuSelectionProvider == null)
            {
                uiTransport.SetMenuStatus(MenuStatus.Hidden);
                return uiTransport;
            }

            // Unknown visual styles or a missing styled delegate fall through to Enabled.
            if (m_OnUpdateStatusDelegateWithStyle != null)
            {
                // If more styles are introduced calling this method, this switch statement
                // must be extended with the new types.
                switch (m_ActionItemVisualStyle)
                {
                    case ActionItemVisualStyle.CheckBox:
                        // A new style per update means the checkbox state starts Unchecked each
                        // time.
                        var checkBoxActionItemStyle = new CheckBoxActionItemStyle();
                        var checkBoxResult = m_OnUpdateStatusDelegateWithStyle.Invoke(menuSelectionProvider, checkBoxActionItemStyle);

                        if (!Enum.IsDefined(typeof(MenuStatus), checkBoxResult))
                        {
                            throw new InvalidEnumArgumentException("value", (int)checkBoxResult, typeof(MenuStatus));
                        }

                        if (!Enum.IsDefined(typeof(CheckBoxState), checkBoxActionItemStyle.State))
                        {
                            throw new InvalidEnumArgumentException("value", (int)checkBoxActionItemStyle.State, typeof(CheckBoxState));
                        }

                        uiTransport.SetMenuStatus(checkBoxResult);
                        uiTransport.SetActionItemStyle(checkBoxActionItemStyle);
                        return uiTransport;
                    case ActionItemVisualStyle.RadioButton:
                        var radioButtonActionItemStyle = new RadioButtonActionItemStyle();
                        var radioButtonResult = m_OnUpdateStatusDelegateWithStyle.Invoke(menuSelectionProvider, radioButtonActionItemStyle);

                        if (!Enum.IsDefined(typeof(MenuStatus), radioButtonResult))
                        {
                            throw new InvalidEnumArgumentException("value", (int)radioButtonResult, typeof(MenuStatus));
                        }

                        if (!Enum.IsDefined(typeof(RadioButtonState), radioButtonActionItemStyle.State))
                        {
                            throw new InvalidEnumArgumentException("value", (int)radioButtonActionItemStyle.State, typeof(RadioButtonState));
                        }

                        uiTransport.SetMenuStatus(radioButtonResult);
                        uiTransport.SetActionItemStyle(radioButtonActionItemStyle);
                        return uiTransport;
                }
            }

            uiTransport.SetMenuStatus(MenuStatus.Enabled);
            return uiTransport;
        }

        /// <summary>Holds the visual style of this action item.</summary>
        [SecurityCritical]
        private ActionItemVisualStyle m_ActionItemVisualStyle;

        /// <summary>Holds the execute delegate.</summary>
        [SecurityCritical]
        private OnClickDelegate m_OnClickDelegate;

        /// <summary>Holds the update status delegate without a style.</summary>
        [SecurityCritical]
        private OnUpdateStatusDelegate m_OnUpdateStatusDelegateNoStyle;

        /// <summary>Holds the update status delegate with a style.</summary>
        [SecurityCritical]
        private OnUpdateStatusDelegate<ActionItemStyle> m_OnUpdateStatusDelegateWithStyle;
    }

    /// <summary>Defines the style of an action item on the menu.</summary>
    [SecuritySafeCritical]
    public abstract class ActionItemStyle
    {
        /// <summary>Default ctor.</summary>
        [SecurityCritical]
        internal ActionItemStyle()
        {
        }
    }

    /// <summary>Introduces a 'checkbox'-like menu element.</summary>
    [SecuritySafeCritical]
    public sealed class CheckBoxActionItemStyle : ActionItemStyle
    {
        /// <summary>Gets or sets the state of the checkbox.</summary>
        public CheckBoxState State
        {
            [SecuritySafeCritical]
            get
            {
                return m_State;
            }

            [SecuritySafeCritical]
            set
            {
                // Rejects integers cast to CheckBoxState that name no member, so the host never
                // gets an undefined checkbox state from the add-in.
                if (!Enum.IsDefined(typeof(CheckBoxState), value))
                {
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(CheckBoxState));
                }

                m_State = value;
            }
        }

        /// <summary>Default ctor.</summary>
        [SecurityCritical]
        internal CheckBoxActionItemStyle()
        {
            // Init with unchecked
            m_State = CheckBoxState.Unchecked;
        }

        /// <summary>Holds the state of this checkbox instance.</summary>
        [SecurityCritical]
        private CheckBoxState m_State;
    }
}
