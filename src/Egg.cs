/*
 * Makes an object a collectible egg that is removed when clicked or when an AimTrigger on it
 * reports entry. Collecting the last remaining egg puts the Egg/egg resource texture on its
 * parent.
 */
using Unity.Components.Scene;
using UnityEngine;

public class Egg : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The trigger's entry event runs the same code as a mouse click.
        var trigger = Scene.GetOrCreate<AimTrigger>(gameObject);
        trigger.OnEnter.AddListener((s) => { OnMouseDown(); });
    }

    void OnMouseDown()
    {
        var eggs = FindObjectsOfType<Egg>();
        // Destroy takes effect at frame end, so this egg is still counted, and a length of 1 means
        // it is the last one.
        if (eggs.Length == 1 && transform.parent != null) {
            // last egg clicked
            var top = transform.parent.GetComponent<MeshRenderer>();
            if (top != null) {
                var texture = Resources.Load("Egg/egg") as Texture2D;
                if (texture != null && top.material != null) {
                    // Reading material gives the parent renderer its own material instance, so
                    // only that renderer changes.
                    top.material.mainTexture = texture;
                }
            }
        }

        Destroy(gameObject);
    }
}
