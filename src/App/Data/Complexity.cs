/*
 * Difficulty levels ordered from Easy (0) to Extreme (3).
 */
using UnityEngine;

namespace App.Data
{
    /// <summary>
    /// Уровень сложности
    /// </summary>
    public enum Complexity
    {
        /// <summary>
        /// Простой
        /// </summary>
        Easy,
        /// <summary>
        /// Средний
        /// </summary>
        Medium,
        /// <summary>
        /// Сложный
        /// </summary>
        Hard,
        /// <summary>
        /// Экстремальный
        /// </summary>
        Extreme,

        /// <summary>
        /// None is 4, not 0, so an unset Complexity field reads as Easy, and numeric comparisons
        /// rank None above Extreme.
        /// </summary>
        None
    }

}
