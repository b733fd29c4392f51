/*
 * Distinct complex effect kinds, numbered from zero in declaration order.
 */
using UnityEngine;

namespace App.Models
{
    public enum ComplexEffectType
    {
        Intro,
        RacingHowTo,
        RacingControlHowTo,
        ShootingHowTo,
        MetaGameGowTo,
        WinCutScene,
        DefeatCutScene,
        OutroComicsExtremeHard,
        OutroComics
    }
}
