/*
 * Destroys its own GameObject at Start whenever FindGameObjectsWithTag reports more than one
 * active object with the same tag.
 */
using UnityEngine;

namespace Unity.Components
{
    public class SingletonByTag : MonoBehaviour
    {
        void Start()
        {
            Check();
        }

        void Check()
        {
            var total = GameObject.FindGameObjectsWithTag(this.gameObject.tag);

            if (total.Length > 1)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
