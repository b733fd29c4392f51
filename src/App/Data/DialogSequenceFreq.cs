using UnityEngine;

namespace App.Data
{
	/// <summary>
	/// Частота показа диалога
	/// </summary>
	public enum DialogSequenceFreq
	{
		/// <summary>
		/// Всегда
		/// </summary>
		Always,
		
		/// <summary>
		/// Вероятностно
		/// </summary>
		Probably,
		
		/// <summary>
		/// Перезарядка - как часто реплика будет показываться
		/// </summary>
		Cooldown,
		
		/// <summary>
		/// Один раз за сессию
		/// </summary>
		OncePerSession
	}
}
