/*
 * Stores one path string on a scene object.
 */
using UnityEngine;

namespace Unity.Components.Scene
{
    public class CopyTool : MonoBehaviour
    {
        public string Path;
    }

}
