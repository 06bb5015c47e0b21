/*
 * Tests the add-in menu API with small local types: A and B serve as selection element types, and
 * Provider and AddIn count how often their build methods run. Two helpers reach an action item's
 * delegates by reflection. Call passes the selection as one array argument, and Status reads the
 * menu status through it. The tests cover several things: add-in lists and submenus are built
 * once, the item factory keeps order and checks its arguments, items decide which selections fit,
 * and status, style state and undefined enum values come back as checked here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Siemens.Engineering;
using Siemens.Engineering.AddIn;
using Siemens.Engineering.AddIn.Menu;
using Xunit;

public class AddInMenuTests
{
    /// <summary>
    /// Two unrelated element types, so a selection can fit one item type, both, or neither.
    /// </summary>
    class A : IEngineeringObject { }
    class B : IEngineeringObject { }

    class Provider : ProjectTreeAddInProvider
    {
        public int Runs;
        /// <summary>
        /// Because this is an iterator, Runs rises only when the sequence is enumerated, not when
        /// the method is called.
        /// </summary>
        protected override IEnumerable<ContextMenuAddIn> GetContextMenuAddIns() { Runs++; yield return new AddIn(); }
    }

    class AddIn : ContextMenuAddIn
    {
        /// <summary>
        /// Counts calls of BuildContextMenuItems; the submenu test expects exactly one after two
        /// GetSubmenu calls.
        /// </summary>
        public int Builds;
        public AddIn() : base("My add-in") { }
        protected override void BuildContextMenuItems(Submenu root) { Builds++; root.Items.AddSubmenu("Sub"); }
    }

    static object Call(MethodInfo method, ActionItem item, params IEngineeringObject[] selection)
    {
        // The selection array is wrapped as the single parameter, because a params array would
        // otherwise be spread over several arguments. TargetInvocationException is unwrapped so
        // that Assert.Throws sees the exception the item itself raised.
        try { return method.Invoke(item, new object[] { selection }); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    static UpdateUiTransport Status(ActionItem item, params IEngineeringObject[] selection) =>
        (UpdateUiTransport)Call(item.GetUpdateUiDelegate(), item, selection);

    [Fact]
    public void ProviderListsItsAddInsOnce()
    {
        var provider = new Provider();
        var first = provider.ContextMenuAddIns();
        // Assert.Single enumerates the list, so Runs = 1 afterwards shows that the sequence was
        // produced once and the same object is handed back each time.
        Assert.Same(first, provider.ContextMenuAddIns());
        Assert.Single(first);
        Assert.Equal(1, provider.Runs);
    }

    [Fact]
    public void AddInBuildsItsSubmenuOnceLabelledWithItsName()
    {
        var addIn = new AddIn();
        var submenu = addIn.GetSubmenu();
        Assert.Same(submenu, addIn.GetSubmenu());
        Assert.Equal(1, addIn.Builds);
        Assert.Equal("My add-in", submenu.DefaultLabelText);
        // GetContainedItems is reached through the IMenuItemContainerPrivate cast; the one child
        // is the "Sub" submenu that BuildContextMenuItems added.
        Assert.Equal("Sub", ((Submenu)((IMenuItemContainerPrivate)submenu).GetContainedItems().Single()).DefaultLabelText);
    }

    [Fact]
    public void FactoryAddsSubmenusAndActionItemsInOrder()
    {
        var root = new Submenu("root");
        var sub = root.Items.AddSubmenu("Sub");
        var item = root.Items.AddActionItem<A>("Do", p => { });
        // Children keep the order they were added in, with submenus and action items in the same
        // list.
        Assert.Equal(new MenuItem[] { sub, item }, ((IMenuItemContainerPrivate)root).GetContainedItems());
        // An item built without a status delegate reports Enabled for a selection that fits.
        Assert.Equal(MenuStatus.Enabled, Status(item, new A()).GetMenuStatus());
    }

    [Fact]
    public void FactoryChecksItsArgumentsInOrder()
    {
        var f = new Submenu("root").Items;
        // With both label and click null, the label is reported, so it is checked first.
        Assert.Equal("defaultLabelText", Assert.Throws<ArgumentNullException>(() => f.AddActionItem<A>(null, null, null)).ParamName);
        // A label of only whitespace is refused with ArgumentException, under the same parameter
        // name.
        Assert.Equal("defaultLabelText", Assert.Throws<ArgumentException>(() => f.AddSubmenu(" ")).ParamName);
        Assert.Equal("clickDelegate", Assert.Throws<ArgumentNullException>(() => f.AddActionItem<A>("x", null, null)).ParamName);
        // The check-box variant needs a status delegate; only the plain AddActionItem accepts a
        // missing one.
        Assert.Equal("updateStatusDelegate", Assert.Throws<ArgumentNullException>(() => f.AddActionItemWithCheckBox<A>("x", p => { }, null)).ParamName);
    }

    [Fact]
    public void StatusComesFromTheDelegateOnlyForASelectionThatFits()
    {
        int calls = 0;
        var item = new Submenu("root").Items.AddActionItem<A>("Do", p => { }, p => { calls++; return MenuStatus.Disabled; });
        Assert.Equal(MenuStatus.Disabled, Status(item, new A()).GetMenuStatus());
        // A B in the selection does not fit an A item, so the item is Hidden without asking the
        // delegate, which leaves calls at 1.
        Assert.Equal(MenuStatus.Hidden, Status(item, new A(), new B()).GetMenuStatus());
        Assert.Equal(1, calls);
    }

    [Fact]
    public void TwoTypeItemTakesAMixButNotAnElementOfNeither()
    {
        var item = new Submenu("root").Items.AddActionItem<A, B>("Do", p => { }, p => MenuStatus.Disabled);
        Assert.Equal(MenuStatus.Disabled, Status(item, new A(), new B()).GetMenuStatus());
        // A null element is neither A nor B, so the whole selection is refused.
        Assert.Equal(MenuStatus.Hidden, Status(item, new A(), null).GetMenuStatus());
    }

    [Fact]
    public void ClickRunsTheDelegateAndThrowsForASelectionThatDoesNotFit()
    {
        IEnumerable<A> clicked = null;
        var item = new Submenu("root").Items.AddActionItem<A>("Do", p => clicked = p.GetSelection<A>().ToList());
        var a = new A();
        Call(item.GetExecuteDelegate(), item, a);
        Assert.Equal(new[] { a }, clicked);
        // Clicking with a selection that does not fit throws instead of running the delegate.
        Assert.Throws<InvalidOperationException>(() => Call(item.GetExecuteDelegate(), item, new B()));
    }

    [Fact]
    public void StylesCarryTheStateTheDelegateSet()
    {
        var items = new Submenu("root").Items;
        var box = items.AddActionItemWithCheckBox<A>("Box", p => { }, (p, s) => { s.State = CheckBoxState.Checked; return MenuStatus.Disabled; });
        var radio = items.AddActionItemWithRadioButton<A>("Radio", p => { }, (p, s) => { s.State = RadioButtonState.Selected; return MenuStatus.Enabled; });
        var boxStatus = Status(box, new A());
        Assert.Equal(ActionItemVisualStyle.CheckBox, box.GetActionItemVisualStyle());
        Assert.Equal(MenuStatus.Disabled, boxStatus.GetMenuStatus());
        // The state the delegate set on the style object is returned with the status, alongside
        // the delegate's own MenuStatus.
        Assert.Equal(CheckBoxState.Checked, ((CheckBoxActionItemStyle)boxStatus.GetActionItemStyle()).State);
        Assert.Equal(ActionItemVisualStyle.RadioButton, radio.GetActionItemVisualStyle());
        Assert.Equal(RadioButtonState.Selected, ((RadioButtonActionItemStyle)Status(radio, new A()).GetActionItemStyle()).State);
    }

    [Fact]
    public void UndefinedEnumValuesAreRefused()
    {
        var items = new Submenu("root").Items;
        var plain = items.AddActionItem<A>("Do", p => { }, p => (MenuStatus)7);
        var box = items.AddActionItemWithCheckBox<A>("Box", p => { }, (p, s) => { s.State = (CheckBoxState)7; return MenuStatus.Enabled; });
        var radio = items.AddActionItemWithRadioButton<A>("Radio", p => { }, (p, s) => { s.State = (RadioButtonState)7; return MenuStatus.Enabled; });
        // The value 7 is defined in none of the three enums; each is refused when the status is
        // read, not when the item is added.
        Assert.Throws<InvalidEnumArgumentException>(() => Status(plain, new A()));
        Assert.Throws<InvalidEnumArgumentException>(() => Status(box, new A()));
        Assert.Throws<InvalidEnumArgumentException>(() => Status(radio, new A()));
    }
}
