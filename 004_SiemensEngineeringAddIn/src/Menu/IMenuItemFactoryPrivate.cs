namespace Siemens.Engineering.AddIn.Menu
{
	/// <summary>
	/// Joins the submenu and action item factories; the container access stays internal on the class.
	/// </summary>
	internal interface IMenuItemFactoryPrivate : ISubmenuFactoryPrivate, IActionItemFactoryPrivate
	{
	}
}
