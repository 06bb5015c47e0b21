/*
 * Public state of a radio-button menu item: unselected or selected.
 */
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
	[SecuritySafeCritical]
	public enum RadioButtonState
	{
		[SecuritySafeCritical]
		Unselected,
		[SecuritySafeCritical]
		Selected
	}
}
