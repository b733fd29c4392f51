/*
 * Game scenario states; None is 0, the default for an unset value.
 */
namespace App.Data
{
	/// <summary>
	/// Состояние сценария игры
	/// </summary>
	public enum ScenarioState
	{
		None,
		Loading,
		StartMenu,
		MetaStrategy,
		Racing,
		SceneSwitchScreen
	}
}
