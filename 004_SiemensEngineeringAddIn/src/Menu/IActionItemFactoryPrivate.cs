/*
 * Declares the internal factory calls that create action items for a menu, each returning the
 * created ActionItem to the caller. The twelve methods form four groups (radio button, checkbox,
 * plain with click only, and plain with a status update), and each group has overloads for one,
 * two and three selected-object type parameters. Every call takes a default label text and a click
 * delegate. The groups differ only in the update-status delegate they accept, if any.
 */
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
	internal interface IActionItemFactoryPrivate
	{
		/// <summary>
		/// The radio-button overloads take an update delegate whose type argument is
		/// RadioButtonActionItemStyle, so the status callback works on that style type. The
		/// returned ActionItem has the same type parameters as the method: for example, the
		/// two-parameter overload returns ActionItem&lt;TSelectedObject1, TSelectedObject2&gt;.
		/// </summary>
		[SecuritySafeCritical]
		ActionItem<TSelectedObject> AddActionItemWithRadioButton<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject>.OnUpdateStatusDelegate<RadioButtonActionItemStyle> updateStatusDelegate);

		[SecuritySafeCritical]
		ActionItem<TSelectedObject1, TSelectedObject2> AddActionItemWithRadioButton<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2>.OnUpdateStatusDelegate<RadioButtonActionItemStyle> updateStatusDelegate);

		[SecuritySafeCritical]
		ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> AddActionItemWithRadioButton<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnUpdateStatusDelegate<RadioButtonActionItemStyle> updateStatusDelegate);

		/// <summary>
		/// The checkbox overloads mirror the radio-button ones and differ only in passing
		/// CheckBoxActionItemStyle as the update delegate's type argument.
		/// </summary>
		[SecuritySafeCritical]
		ActionItem<TSelectedObject> AddActionItemWithCheckBox<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject>.OnUpdateStatusDelegate<CheckBoxActionItemStyle> updateStatusDelegate);

		[SecuritySafeCritical]
		ActionItem<TSelectedObject1, TSelectedObject2> AddActionItemWithCheckBox<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2>.OnUpdateStatusDelegate<CheckBoxActionItemStyle> updateStatusDelegate);

		[SecuritySafeCritical]
		ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> AddActionItemWithCheckBox<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnUpdateStatusDelegate<CheckBoxActionItemStyle> updateStatusDelegate);

		/// <summary>
		/// These plain overloads take only a label and a click delegate, with no update-status
		/// delegate parameter.
		/// </summary>
		[SecuritySafeCritical]
		ActionItem<TSelectedObject> AddActionItem<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate);

		[SecuritySafeCritical]
		ActionItem<TSelectedObject1, TSelectedObject2> AddActionItem<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate);

		[SecuritySafeCritical]
		ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> AddActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate);

		/// <summary>
		/// These plain overloads add the non-generic OnUpdateStatusDelegate, which takes no style
		/// type argument, unlike the checkbox and radio-button variants.
		/// </summary>
		[SecuritySafeCritical]
		ActionItem<TSelectedObject> AddActionItem<TSelectedObject>(string defaultLabelText, ActionItem<TSelectedObject>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject>.OnUpdateStatusDelegate updateStatusDelegate);

		[SecuritySafeCritical]
		ActionItem<TSelectedObject1, TSelectedObject2> AddActionItem<TSelectedObject1, TSelectedObject2>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2>.OnUpdateStatusDelegate updateStatusDelegate);

		[SecuritySafeCritical]
		ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3> AddActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>(string defaultLabelText, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnClickDelegate clickDelegate, ActionItem<TSelectedObject1, TSelectedObject2, TSelectedObject3>.OnUpdateStatusDelegate updateStatusDelegate);
	}
}
