/*
 * Combinable clip playback flags; Loop | FromRandomPoint gives 6, None is 0.
 */
using System;

namespace Unity.Components.SoundsManager.Core
{
    /// <summary>
    /// Режим проигрывания клипа
    /// </summary>
    [Flags]
    public enum ClipPlayMode
    {
        None = 0,
        Loop = 2,
        FromRandomPoint = 4
    }
}
