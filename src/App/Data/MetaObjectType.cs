/*
 * Kinds of objects on the meta-game field: organelles, the virus and the nucleus.
 */
using UnityEngine;

namespace App.Data
{
	/// <summary>
	/// Тип объекта на метаигровом поле
	/// </summary>
	public enum MetaObjectType
	{
		/// <summary>
		/// None is 0, so an unset field means no object; the rest follow from 1 in declaration
		/// order.
		/// </summary>
		None,
		/// <summary>
		/// Рибосома
		/// </summary>
		Ribosome,
		/// <summary>
		/// Митохондрии
		/// </summary>
		Mitochondrion,
		/// <summary>
		/// Лизосома
		/// </summary>
		Lysosome,
		/// <summary>
		/// Везикула
		/// </summary>
		Vesicle,
		/// <summary>
		/// Комплекс Гольджи
		/// </summary>
		Golgi,
		/// <summary>
		/// Центриоль
		/// </summary>
		Centrosome,
		/// <summary>
		/// Вирус
		/// </summary>
		Virus,
		/// <summary>
		/// Ядро
		/// </summary>
		Nucleus
	}
}
