/*
 * Branch limits: None (0, the default) or MoreThanOneRequired.
 */
namespace App.Models
{
	/// <summary>
	/// Ограничение ветки
	/// </summary>
	public enum BranchLimit
	{
		None,
		MoreThanOneRequired
	}
}
