using UnityEngine;

namespace App.Data
{
	/// <summary>
	/// Тип проигрывания последовательности диалога
	/// </summary>
	public enum DialogSequenceType
	{
		/// <summary>
		/// Всю последовательность
		/// </summary>
		PlayFull,
		
		/// <summary>
		/// Случайный из последовательности
		/// </summary>
		PlayRandomOne
	}
}
