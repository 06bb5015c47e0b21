// Example: an add-in author's provider offers one add-in; Main plays the host's part.
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Engineering;
using Siemens.Engineering.AddIn;
using Siemens.Engineering.AddIn.Menu;

/// <summary>
/// Minimal engineering object whose Name the action item prints.
/// </summary>
class Device : IEngineeringObject { public string Name = "PLC_1"; }

class ExampleProvider : ProjectTreeAddInProvider
{
    /// <summary>
    /// Iterator, so each enumeration yields one newly built add-in.
    /// </summary>
    protected override IEnumerable<ContextMenuAddIn> GetContextMenuAddIns() { yield return new ExampleAddIn(); }
}

class ExampleAddIn : ContextMenuAddIn
{
    public ExampleAddIn() : base("Example add-in") { }

    protected override void BuildContextMenuItems(Submenu root)
    {
        // Tools > Show name: the first lambda prints the selected Devices' names, and the second
        // enables the item only while something is selected.
        root.Items.AddSubmenu("Tools").Items.AddActionItem<Device>("Show name",
            p => Console.WriteLine("Clicked: " + string.Join(", ", p.GetSelection<Device>().Select(d => d.Name))),
            p => p.GetSelection().Any() ? MenuStatus.Enabled : MenuStatus.Disabled);
    }
}

static class Program
{
    static void Main()
    {
        var provider = new ExampleProvider();
        var selection = new IEngineeringObject[] { new Device() };
        foreach (var addIn in provider.ContextMenuAddIns())
        {
            Console.WriteLine(provider.GetTreeView() + " tree, add-in: " + addIn.GetDisplayName());
            Walk(addIn.GetSubmenu(), "  ", selection);
        }
    }

    static void Walk(Submenu menu, string indent, IEnumerable<IEngineeringObject> selection)
    {
        Console.WriteLine(indent + "Submenu: " + menu.DefaultLabelText);
        foreach (var child in ((IMenuItemContainerPrivate)menu).GetContainedItems())
        {
            var item = child as ActionItem;
            // Anything that is not an ActionItem is cast to Submenu and walked one level deeper,
            // so any other item type makes the cast throw.
            if (item == null) { Walk((Submenu)child, indent + "  ", selection); continue; }
            // Calls the update delegate with the selection as its only argument and reads back a
            // status.
            var status = (UpdateUiTransport)item.GetUpdateUiDelegate().Invoke(item, new object[] { selection });
            Console.WriteLine(indent + "  Action item: " + item.DefaultLabelText + ", status " + status.GetMenuStatus());
            // Only an enabled item runs; here the selection holds one Device, PLC_1.
            if (status.GetMenuStatus() == MenuStatus.Enabled) item.GetExecuteDelegate().Invoke(item, new object[] { selection });
        }
    }
}
