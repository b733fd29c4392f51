/*
 * An ActiveComponent subclass whose only members are seven private string constants; it declares
 * no methods, fields or behaviour of its own.
 */
using App.Data;
using UnityEngine;

namespace App.Controllers
{
    public class AchievementsController : ActiveComponent
    {
        private const string VISION = "vision";
        private const string TRACK = "track";
        private const string TUTORIAL = "tutorial";
        private const string LEVEL1 = "level1";
        private const string LEVEL2 = "level2";
        private const string LEVEL3 = "level3";
        private const string LEVEL3_2 = "level3_2";
    }
}
