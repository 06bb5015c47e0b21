/*
 * Internal access to the list of MenuItem objects that a menu container holds.
 */
using System.Collections.Generic;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
	internal interface IMenuItemContainerPrivate
	{
		[SecurityCritical]
		IList<MenuItem> GetContainedItems();
	}
}
