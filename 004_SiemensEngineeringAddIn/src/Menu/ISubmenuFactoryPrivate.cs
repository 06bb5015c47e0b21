/*
 * Internal factory call that adds a submenu from its default label text.
 */
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
	internal interface ISubmenuFactoryPrivate
	{
		[SecuritySafeCritical]
		Submenu AddSubmenu(string defaultLabelText);
	}
}
