/*
 * Owner kinds: None (0, the default), Player and Enemy.
 */
using UnityEngine;
using App.Models;

namespace App.Models
{
	/// <summary>
	/// Тип владельца
	/// </summary>
	public enum OwnerType
	{
		None,
		Player,
		Enemy
    };
}
