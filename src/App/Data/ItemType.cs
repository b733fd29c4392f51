/*
 * Item kinds a bonus can have: points, acceleration, fog reveal, speed, time, shields, random and
 * penalty-free variants, an easier final and extra time.
 */
using UnityEngine;
using Newtonsoft.Json;
using App.Models;

namespace App.Data
{
	public enum ItemType
	{
		/// <summary>
		/// None is 0, so an unset item reads as no item; the others number on in declaration order,
		/// so inserting a member shifts every later value wherever the numbers are stored or
		/// serialized.
		/// </summary>
		None,

		/// <summary>
		/// Бонус очков
		/// </summary>
		Points,
		
		/// <summary>
		/// Ускорение
		/// </summary>
		Acceleration,
		
		/// <summary>
		/// Открывает туман
		/// </summary>
		FogReveal,
		
		/// <summary>
		/// Увеличает ср.скорость
		/// </summary>
		IncreaseAverageSpeed,
		
		/// <summary>
		/// Бонус времени
		/// </summary>
		Time,
		
		/// <summary>
		/// Щит
		/// </summary>
		Shield,
		
		/// <summary>
		/// Вероятностный бонус очков
		/// </summary>
		FreeRandomPoints,
		
		/// <summary>
		/// Вероятностный бонус времени
		/// </summary>
		FreeRandomTime,
		
		/// <summary>
		/// Финальный щит (защита от метагеймовых)
		/// </summary>
		FinalShield,

		/// <summary>
		/// Бонус очков без штрафа
		/// </summary>
		FreePoints,

		/// <summary>
		/// Облегченный финал (открывает ядро)
		/// </summary>
		EasyFinal,
		
		/// <summary>
		/// Открывает доп.врем.
		/// </summary>
		FreeTime
	}
}
