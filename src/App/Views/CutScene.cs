/*
 * Cut scene identifiers; None is 0, the default, meaning no cut scene.
 */
namespace App.Views
{
	/// <summary>
	/// Катсцена
	/// </summary>
	public enum CutScene
	{
		None,
		Intro,
		Win,
		Defeat
	}
}
