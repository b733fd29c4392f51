/// <summary>
/// Holds the asset paths of the game's sounds and a few audio timing constants. An array lists
/// variants of one cue that callers choose by index; AnimatedStarsView, for example, takes Stars by
/// the index of the last star shown. The string fields are static but not readonly, so they can be
/// reassigned at run time, while the const values are fixed at compile time.
/// </summary>
public class SoundConfig
{
    /// <summary>
    /// Entry i is played for the i-th star revealed. AnimatedStarsView clamps the index to the
    /// array length, so the fifth star (index 4) reuses the last entry (index 3).
    /// </summary>
    public static string[] Stars = {
        "UI/InCell_Star",
        "UI/InCell_Star_1",
        "UI/InCell_Star_2",
        "UI/InCell_Star_3"
    };

    public static string ObstacleBack = "UI/InCell_RedMiss";

    public static string[] Obstacle = {
        "UI/InCell_RedAttack_1",
        "UI/InCell_RedAttack_2"
    };

    public static string[] Bonus = {
        "UI/InCell_Resources_1",
        "UI/InCell_Resources_2",
        "UI/InCell_Resources_3"
    };

    public static string[] Speed = {
        "UI/InCell_GreenOK",
        "UI/InCell_GreenOK_1",
        "UI/InCell_GreenOK_2",
        "UI/InCell_GreenOK_3"
    };

    public static string SpeedBack = "UI/InCell_GreenMiss";

    public static string[] Countdown = {
        "UI/InCell_Count1",
        "UI/InCell_Count1_1",
        "UI/InCell_Count1_2",
        "UI/InCell_Count1_3"
    };

    public static string CountdownGo = "UI/InCell_CountGo";
    public static string Click = "UI/InCell_Click";
    public static string ShopWindowOpen = "UI/InCell_WindowPopup";
    public static string TooltipWindowOpen = "UI/InCell_Place";
    public static string Purchase = "UI/InCell_BuyButton";
    public static string ArrivingOnVirusOrgannelle = "UI/InCell_VirusOnObject";
    public static string FogDissapear = "UI/InCell_Fog";
    public static string MovingToOrgannelle = "UI/InCell_EngineMissionStart";
    public static string ArrivingToOrgannelle = "UI/InCell_EngineMissionEnd";
    public static string StatusProgress = "UI/InCell_CellProgress";
    public static string StartMenu = "UI/InCell_IntroAtmosphere";
    public static string MetaGame1 = "UI/InCell_MetagameAmbient";
    public static string MetaGame2 = "UI/InCell_MetagameHeart";
    public static string[] RacingSlide = { "UI/InCell_Slide", "UI/InCell_Slide_1", "UI/InCell_Slide_2", "UI/InCell_Slide_3" };
    public static string OrganelleHover = "UI/InCell_OrganellPoint";
    public static string Message = "UI/InCell_Message";
    public static string[] ProjectileLaunch = { "UI/InCell_Ball_Launch", "UI/InCell_Ball_Launch_1", "UI/InCell_Ball_Launch_2" };
    public static string[] ProjectileCollision = { "UI/InCell_Ball_Impact", "UI/InCell_Ball_Impact_1", "UI/InCell_Ball_Impact_2" };
    public static string CutSceneDefeat = "UI/InCell_Cutscene_Defeat";
    public static string CutSceneWin = "UI/InCell_Cutscene_Win";
    public static string CutSceneAttack = "UI/InCell_Cutscene_Virus_Attack";

    /// <summary>
    /// Times in seconds.
    /// </summary>
    public const float FadeIn = 0.8f;
    public const float FadeOut = 0.8f;
    public const float LongFadeOut = 3f;

    /// <summary>
    /// The trailing slash lets a dialog file name be appended directly.
    /// </summary>
    public const string DialogsFolder = "Dialogs/";

    public const string MetagameMusic = "menu";
    public const string RacingMusic = "racing";

    public const float EngineMinPitch = 0.5f;
    public const float EngineMaxPitch = 2.0f;
    public const float EngineWorkTime = 6.0f;

    public const string EngineSound = "UI/InCell_Engine";
}
