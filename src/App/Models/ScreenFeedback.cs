using UnityEngine;
using Newtonsoft.Json;

namespace App.Models
{
	/// <summary>
	/// Тип обратной связи на экран
	/// </summary>
	public enum ScreenFeedback {
		/// <summary>
		/// Позитивный
		/// </summary>
		Positive,
		/// <summary>
		/// Негативный
		/// </summary>
		Negative,
		/// <summary>
		/// Нейтральный
		/// </summary>
		Neutral
	}
}
