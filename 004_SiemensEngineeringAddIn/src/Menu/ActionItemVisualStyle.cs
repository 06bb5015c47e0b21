/*
 * Internal list of three visual styles for an action item: plain, checkbox or radio button.
 */
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
	[SecurityCritical]
	internal enum ActionItemVisualStyle
	{
		[SecurityCritical]
		None,
		[SecurityCritical]
		CheckBox,
		[SecurityCritical]
		RadioButton
	}
}
