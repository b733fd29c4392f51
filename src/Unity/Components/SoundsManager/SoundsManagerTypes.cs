/*
 * Fade direction and audio source category; NotSetted is 0, the value of an unassigned source.
 */
namespace Unity.Components.SoundsManager
{
    /// <summary>
    /// Тип затухания
    /// </summary>
    public enum FadeType
    {
        In,
        Out
    }

    /// <summary>
    /// Тип источника звука
    /// </summary>
    public enum SourceType
    {
        NotSetted,
        Music,
        MusicAvoidingFade,
        UI,
        Voice
    }
}
