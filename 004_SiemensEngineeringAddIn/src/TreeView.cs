/*
 * Internal list of three tree views; the library providers return ProjectLibrary or GlobalLibrary
 * from GetTreeView.
 */
using System.Security;

namespace Siemens.Engineering.AddIn
{
	[SecurityCritical]
	internal enum TreeView
	{
		[SecurityCritical]
		Project,
		[SecurityCritical]
		ProjectLibrary,
		[SecurityCritical]
		GlobalLibrary
	}
}
