/*
 * Overrides GetTreeView to return the fixed value GlobalLibrary, so every subclass of this
 * abstract provider targets the global library tree.
 */
using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn
{
	[DebuggerNonUserCode]
	public abstract class GlobalLibraryTreeAddInProvider : AddInProviderBase
	{
		[SecuritySafeCritical]
		protected GlobalLibraryTreeAddInProvider()
		{
		}

		[SecurityCritical]
		internal override TreeView GetTreeView()
		{
			return TreeView.GlobalLibrary;
		}
	}
}
