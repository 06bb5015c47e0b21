/*
 * Overrides GetTreeView to return the fixed value ProjectLibrary, so every subclass of this
 * abstract provider targets the project library tree.
 */
using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn
{
	[DebuggerNonUserCode]
	public abstract class ProjectLibraryTreeAddInProvider : AddInProviderBase
	{
		[SecuritySafeCritical]
		protected ProjectLibraryTreeAddInProvider()
		{
		}

		[SecurityCritical]
		internal override TreeView GetTreeView()
		{
			return TreeView.ProjectLibrary;
		}
	}
}
