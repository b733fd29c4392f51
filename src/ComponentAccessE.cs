/*
 * Test components: one stores the main camera through a private property at Start, and G2
 * subscribes a callback that does nothing to G1's event.
 */
using UnityEngine;

public class ComponentAccessE : MonoBehaviour
{
    private Camera c;
    private Camera cam {
        get {
            return c;
        }
        set {
            c = value;
        }
    }

	void Start () {
        cam = Camera.main;
	}
}

public class ComponentAccessG1 : MonoBehaviour {
    public delegate void Test();

    public event Test act;
}

/// <summary>
/// イベントをSubscribeしてる
/// </summary>
public class ComponentAccessG2 : MonoBehaviour {

	public void Start () {
        // Throws if no ComponentAccessG1 exists in the scene, because FindObjectOfType then
        // returns null.
        FindObjectOfType<ComponentAccessG1>().act += Callback;
	}

    public void Callback()
    {
    }
}
