/*
 * Public two-value state of a checkbox menu item: unchecked or checked.
 */
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
	[SecuritySafeCritical]
	public enum CheckBoxState
	{
		[SecuritySafeCritical]
		Unchecked,
		[SecuritySafeCritical]
		Checked
	}
}
