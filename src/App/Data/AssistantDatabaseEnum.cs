/*
 * Declares the assistant's enumerations: when an entry may run (never, always, tutorial only,
 * outside the tutorial, or once per user), which game moment triggers it, the carousel sets, and a
 * bit-flag set of racing object kinds. AssistantExecutionType has explicit values 0 to 4, so its
 * numbers survive reordering. AssistantEvent and CarouselType count from zero in declaration
 * order, so new members belong at the end wherever those numbers are saved.
 */
using UnityEngine;
using System;

namespace App.Data
{
    /// <summary>
    /// Explicit numbers keep each value independent of member order; 0 is None, the default for an
    /// unset field.
    /// </summary>
    public enum AssistantExecutionType
    {
        /// <summary>
        /// Никогда
        /// </summary>
        None = 0,

        /// <summary>
        /// Всегда
        /// </summary>
        Always = 1,

        /// <summary>
        /// Только в обучении
        /// </summary>
        Tutorial = 2,

        /// <summary>
        /// Не в обучении
        /// </summary>
        NotTutorial = 3,

        /// <summary>
        /// Показывать 1 раз для всех, кроме все еще не воспроизведеннных
        /// </summary>
        AlwaysMediumOncePerUserOther = 4,
    }

    /// <summary>
    /// Событие ассистента
    /// </summary>
    public enum AssistantEvent
    {
        /// <summary>
        /// Нет события
        /// </summary>
        None,

        /// <summary>
        /// Инструкция
        /// </summary>
        Introduction,

        /// <summary>
        /// Показать начинай забег
        /// </summary>
        BeginRacing,

        /// <summary>
        /// Покажи как пройти по туннелю
        /// </summary>
        ShopHowTo,

        /// <summary>
        /// Залети в туннель к ядру
        /// </summary>
        BeginRacingToNucleus,

        /// <summary>
        /// Финальный алерт летишь к ядру
        /// </summary>
        FinalRacingVirusAlert,

        /// <summary>
        /// Обучение выигрыша
        /// </summary>
        WinTutorial,

        /// <summary>
        /// Покажи как улучшать ячейку
        /// </summary>
        MetagameStart,

        /// <summary>
        /// Экран победы
        /// </summary>
        Win,

        /// <summary>
        /// Экран проигрыша
        /// </summary>
        Fail,

        /// <summary>
        /// Подлетаешь к органелле тумана
        /// </summary>
        ArrivingOnFog,

        /// <summary>
        /// Подлетаешь к органелле вируса
        /// </summary>
        ArrivingOnVirus,

        /// <summary>
        /// Подлетаешь к органелле митохондрии
        /// </summary>
        ArrivingOnMitochondrion,

        /// <summary>
        /// Подлетаешь к органелле рибосомы
        /// </summary>
        ArrivingOnRibosome,

        /// <summary>
        /// Подлетаешь к органелле везикулы
        /// </summary>
        ArrivingOnVesicle,

        /// <summary>
        /// Подлетаешь к органелле лизосомы
        /// </summary>
        ArrivingOnLysosome,

        /// <summary>
        /// Подлетаешь к органелле центриоли
        /// </summary>
        ArrivingOnCentrosome,

        /// <summary>
        /// Подлетаешь к органелле гольджи
        /// </summary>
        ArrivingOnGolgi,

        /// <summary>
        /// Завершаем прокачивание
        /// </summary>
        ShopClose,

        /// <summary>
        /// Завершаем прокачивание, когда ядро готово для открытия
        /// </summary>
        ShopCloseNucleusReady,

        /// <summary>
        /// Мало времени
        /// </summary>
        LowTime,

        /// <summary>
        /// Предупреждение при скорости, при которой все бонусы срываются или ничего уже не собрать
        /// </summary>
        MaximumSpeed,

        /// <summary>
        /// Обучение препятствию
        /// </summary>
        Obstacle,

        /// <summary>
        /// На старте забега
        /// </summary>
        Start,

        /// <summary>
        /// Финиш забега
        /// </summary>
        Finish,

        /// <summary>
        /// Финиш забега в случае броска через кольцо вируса
        /// </summary>
        FinalFinish,

        /// <summary>
        /// Обучение обходу кольца вируса
        /// </summary>
        VirusRingBypass,

        /// <summary>
        /// These members continue after VirusRingBypass (26), so Intro1 is 27 and Racing3 is 46.
        /// </summary>
        Intro1,
        Intro2,
        Intro3,
        Intro4,
        Intro5,
        StartFlight,
        Outro1,
        Outro2,
        /// <summary>
        /// The order is 3a, 4a, 3b, 4b, so each branch is a contiguous block: Outro3a and Outro4a
        /// are 35 and 36, Outro3b and Outro4b are 37 and 38.
        /// </summary>
        Outro3a,
        Outro4a,
        Outro3b,
        Outro4b,
        Metagame0,
        Metagame1,
        Metagame2,
        Racing0,
        /// <summary>
        /// Racing00 sits between Racing0 and Racing1, taking 43 and pushing Racing1 to 44.
        /// </summary>
        Racing00,
        Racing1,
        Racing2,
        Racing3
    }

    /// <summary>
    /// Counts from None = 0 up to Start = 8.
    /// </summary>
    public enum CarouselType
    {
        None,
        Intro,
        OutroNormal,
        OutroGood,
        MetaGameHowTo,
        RacingControlHowTo,
        RacingHowTo,
        ShootingHowTo,
        Start
    }

    /// <summary>
    /// Тип раннера
    /// </summary>
    [Flags]
    public enum RacingObjectType
    {
        /// <summary>
        /// Each kind is its own bit, so kinds combine with | and are tested with &amp;; None is 0,
        /// and HasFlag(None) is true for every value.
        /// </summary>
        None = 0,
        LinearBonus = 1 << 0,
        RadialBonus = 1 << 1,
        SpeedBonus = 1 << 2,
        /// <summary>
        /// The two gate kinds are separate bits (8 and 16), e.g. LinearBonus | VirusGates = 9 holds
        /// both a linear bonus and plain gates.
        /// </summary>
        VirusGates = 1 << 3,
        VirusShootableGates = 1 << 4,
        EmptySpace = 1 << 5,
        /// <summary>
        /// Bit 6, value 64; all seven kinds together give 127.
        /// </summary>
        Projectiles = 1 << 6
    }
}
