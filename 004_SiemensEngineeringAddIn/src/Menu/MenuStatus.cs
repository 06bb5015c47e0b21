/*
 * Public status of a menu entry: enabled, disabled or hidden.
 */
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
	[SecuritySafeCritical]
	public enum MenuStatus
	{
		[SecuritySafeCritical]
		Enabled,
		[SecuritySafeCritical]
		Disabled,
		[SecuritySafeCritical]
		Hidden
	}
}
