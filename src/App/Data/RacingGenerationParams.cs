/*
 * Holds the tuning values for one racing track: the player speed model, fail object timing, object
 * placement angles and spacing, final-race difficulty swaps, score constants and projectile
 * settings. RacingGenerationParams is a plain serializable data class with defaults and no logic,
 * so every rule it describes is applied by whatever code reads these fields. The two MonoBehaviour
 * holders at the end let a scene object carry an instance, one next to a DynamicParams object and
 * the other for an object distribution.
 */
using UnityEngine;
using App.Models;

// Содержит все настроечные данные для создания ситуации генерации трассы.
namespace App.Data
{
    /// <summary>
    /// Needed so Unity serializes the public fields inline when this class is a field of a
    /// component, such as RacingGenerationParamsHolder.Params, which makes them editable in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class RacingGenerationParams
    {
        /// <summary>
        /// A length value of 2.5 multiplied by this becomes 2500, which matches the metre units of
        /// the distance fields below.
        /// </summary>
        public const float LENGTH_SCALE = 1000; // Scale the length value so that 1 = 1km    
        public const int GATES_SAFETY_OBJECTS = 2;

        #region Original props
        public string Name;
        [Tooltip("Кольцевая скорость - скорость, с которой игрок стрейфится вправо/влево по трубе. Настраивается.")]
        public float RotationSpeed = 1.25f;
        [Tooltip("Средняя скорость передвижения - дефалтовая скорость, с которой едет игрок, если он не собирает ништяков и не встречает препятствий. Настраивается.")]
        public float AverageSpeed = 14f;
        [Tooltip("Максимальная скорость передвижения - максимальная скорость, быстрее которой игрок не может передвигаться, даже если собирает ништяки.")]
        public float MaxSpeed = 30f;
        [Tooltip("На сколько в секунду меняется скорость при увеличении к средней (состояние Averaging).")]
        public float AveragingChangePerSecondOnIncrease = 4f;
        [Tooltip("На сколько в секунду меняется скорость при уменьшении к средней (состояние Averaging).")]
        public float AveragingChangePerSecondOnDecrease = 1.5f;
        [Tooltip("Изменение скорости при столконовении с препятствием.")]
        public float ObstacleSpeedDelta = -12f;
        [Tooltip("Изменение скорости при получении спид бонуса.")]
        public float SpeedBonusDelta = 7.5f;
        [Tooltip("Время удержания постоянной скорости в секундах после увеличения (состояние HoldOnValue).")]
        public float HoldOnTimeOnIncrease = 4f;
        [Tooltip("Время удержания постоянной скорости в секундах после уменьшения (состояние HoldOnValue).")]
        public float HoldOnTimeOnDecrease = 1f;
        [Tooltip("Время удержания постоянной скорости в секундах после увеличения скорости на белке (!не на спидпаде) (состояние HoldOnValue).")]
        public float HoldOnTimeOnIncreaseByPointsBonus = 0.5f;
        [Tooltip("Стартовая скорость - скорость, которая мгновенно прикладывается к игроку на старте движения.")]
        public float StartSpeed;
		[Tooltip("Скорость движения фейл объект.")]
        public float FailObjectSpeed = 22.5f;
		[Tooltip("На сколько (+) меняется скорость фейл объекта в зависимости от этапа {Скорость = FailObjectSpeed + НомерЭтапа * FailObjectSpeedIncreasePerStep}")]
        public float FailObjectSpeedIncreasePerStep;
        [Tooltip("X секунд через которые начнет отсчитываться фейл-объект (т.е. влиять на OutRunTime).")]
		public float FailObjectOffsetTime = 4;
		[Tooltip("При этом перед объектом разрушения едет \"объект предупреждения\". Их скорость одинакова, объект предупреждения обгоняет объект разрушения на M (=5) секунд.")]
		public float FailAlertOffsetTime = 15;
		[Tooltip("Минимальная скорость варщения вирусных ворот (градусы в секунду).")]
        public float MinGatesRotationSpeed = 20;
		[Tooltip("Максимальная скорость варщения вирусных ворот (градусы в секунду).")]
        public float MaxGatesRotationSpeed = 30;
        [Tooltip("Сколько прибавить к скорости вращения ворот на финальном рейсинге (градусы в секунду).")]
        public float GatesRotationSpeedBonusOnFinal = 0;
        [Tooltip("Допустимое кол-во ошибок на трассе, совершая которые нельзя проиграть.")]
        public int SafeFailuresCount = 2;
		[Tooltip("На каком расстоянии(время Outrun) находится объект-гейм-овер если игрок еще не совершил критическое кол-во ошибок на трассе.")]
		public float SafeDistance = 3f;
		[Tooltip("Максимальное количество препятствий подряд.")]
        public int MaxObstacleInRow = 2;
		[Tooltip("Первое препятствие на трассе должно появиться не раньше N объекта. N зависит от уровня сложности.")]
        public int MaxObjectsBeforeObstacle = 3;
        [Tooltip("Фиксированное количество белка за рейсинг (константа)")]
        public int PointsPerSession;
        [Tooltip("Количество белка в пикап-объекте (цепочка белка)")]
        public int PointsPerObjectLinear;
        [Tooltip("Количество белка в пикап-объекте (кольцо белка)")]
        public int PointsPerObjectRadial;
        [Tooltip("Потеря белка от попадания в ворота.")]
        public int PointsDecreasePerCollision;
        [Tooltip("Спаунятся ли на трассе шарики - снаряды для подрыва ворот")]
        public bool SpawnProjectiles;
        [Tooltip("Засчитывается ли фейл если игрок успешно оплатил его с использованием итема FinalShield")]
        public bool IncreaseFailsPaidByFinalShield;

        #region Distribution
        [Tooltip("Итервал из которого берется случайный угол поворота объекта на трубе.")]
        [Range(0, 360)]
        public float AngleRange = 45f;
        [Tooltip("Минимальный диапазон угла для цепочки белков (цепочка будет вытянута от 0 до значения этого параметра равномерно).")]
        public float MinLinearPointsAngleRange = 70f;
        [Tooltip("Максимальный диапазон угла для цепочки белков (цепочка будет вытянута от 0 до значения этого параметра равномерно).")]
        public float MaxLinearPointsAngleRange = 90f;
        [Tooltip("Если объект был таким же то поворот второго объект находится в пределах +25 (min)...+45 (max) градусов относительно предыдущего объекта.")]
        [Range(0, 360)]
        public float AngleMinForSecondObject = 25f;
        [Tooltip("Если объект был таким же то поворот второго объект находится в пределах +25 (min)...+45 (max) градусов относительно предыдущего объекта.")]
        [Range(0, 360)]
        public float AngleMaxForSecondObject = 45f;	
        [Tooltip("Если же объект был другим (препятствие+белок или белок+препятствие или препятствие+спидпад и т.п.), то поворот изменяется в пределах +5(min)...+25(max) градусов. ")]
        [Range(0, 360)]
        public float AngleMinForFirstObject = 5f;
        [Tooltip("Если же объект был другим (препятствие+белок или белок+препятствие или препятствие+спидпад и т.п.), то поворот изменяется в пределах +5(min)...+25(max) градусов. ")]
        [Range(0, 360)]
        public float AngleMaxForFirstObject = 25f;
		[Tooltip("Минимальное расстояние между объектами. В метрах.")]
		[Range(0, 1000)]
        public float DistanceMin = 55f;
        [Tooltip("Максимальное расстояние между объектами. В метрах.")]
        [Range(0, 1000)]
        public float DistanceMax = 75f;
        [Tooltip("После старта есть задаваемое расстояние, на котором ничего не спавнится (для комфортного разгона и привыкания к ситуации). В метрах.")]
        [Range(0, 1000)]
        public float StartZoneLength = 65f;
        [Tooltip("Зона в конце трассы, на которой ничего нет. В метрах.")]
        [Range(0, 1000)]
        public float EndZoneLength = 65f;
        #endregion

        #region Final racing only settings
        [Tooltip("Средняя трасса меняет N рандомных белков (кольцевых или цепочечных) и N пустот на ворота. (N = 1)")]
        public int BonusesPermutationsMedium = 1;
		[Tooltip("Сложная трасса меняет M рандомных белков (кольцевых или цепочечных) и M пустот на ворота. (M = 2)")]
		public int BonusesPermutationsHard = 2;
		[Tooltip("Сколько сегментов убирать из спидпада (по умолчанию у него столько, сколько в префабе, сейчас это 4) для Hard дороги.")]
		public int SpeedBonusRemovedSegmentsCountHard = 2;
		[Tooltip("Сколько сегментов убирать из спидпада (по умолчанию у него столько, сколько в префабе, сейчас это 4) для Medium дороги.")]
		public int SpeedBonusRemovedSegmentsCountMedium = 1;

		#region Racing score params

		[Tooltip("K множитель для количества фейлов при рассчете скора на трассе")]
		public float RacingScoreFailsK = 10;
		[Tooltip("S1 для рассчета скора на трассе")]
		public float RacingScoreS1 = 30;
		[Tooltip("S2 для рассчета скора на трассе")]
		public float RacingScoreS2 = 60;

		#endregion

		[Tooltip("Какой процент кольцевых и линейных белков меняем на ворота в финальном рейсинге (=знач*(кол-во кольцевых + кол-во линейных)). Остальное меняем на спидпады.")]
		public float FinalBonuses2VirusGatesPercent = 0.75f;

		[Tooltip("Кол-во объектов предупреждений перед вирусом в рейсинге")]
		public int FailAlertsCount = 3;

        #endregion
        [Tooltip("Нижняя граница диапазона Retard. Когда наш Outrun больше чем MaxOutrunForRetardZone то скорость fail объекта меняется на SpeedDecreaseInRetardZone. Скорость fail объекта восстаналивается когда наш Outrun достигнет MinOutrunForRetardZone")]
        public float MinOutrunForRetardZone = 40;
        [Tooltip("Нижняя граница диапазона Retard. Когда наш Outrun больше чем MaxOutrunForRetardZone то скорость fail объекта меняется на SpeedDecreaseInRetardZone. Скорость fail объекта восстаналивается когда наш Outrun достигнет MinOutrunForRetardZone")]
        public float MaxOutrunForRetardZone = 60;
        [Tooltip("Насколько вирус изменяет скорость в Retard зоне (если указать -2 = замедлится на 2, если указать 4 = ускорится на 4)")]
        public float SpeedDecreaseInRetardZone = 20;
        [Tooltip("Какой процент ворот в рейсинге без кольцевых белков сделать Shootable")]
        public float GatesToShootableGatesPercent = 0.2f;

        #region Gun/Projectile
        [Tooltip("Время жизни (в секундах) шарика - снаряда")]
        public float ProjectileLifetime = 7;
        [Tooltip("Скорость шарика - снаряда. Рассчитывается как скорость игрока + ProjectileSpeedAdd")]
        public float ProjectileSpeedAdd = 10;
        [Tooltip("Сглаживание вращения по трубе шарика по сравнению с честным физическим рассчетом. Если 2, то угол будет в 2 раза меньше чем при честном рассчете.")]
        public float ProjectileAngleDecrease = 1;

        #endregion
        #endregion
    }

	/// <summary>
	/// Scene component carrying one RacingGenerationParams instance so its values can be set in the
	/// inspector.
	/// </summary>
	public class RacingGenerationParamsHolder : MonoBehaviour
	{
		public RacingGenerationParams Params;
        /// <summary>
        /// Kept on the same component as the generation settings.
        /// </summary>
        public RacingParams DynamicParams;
    }

    public class RacingObjectDistributionHolder : MonoBehaviour
    {
        public RacingObjectDistribution Params;
    }
}
