/*
 * A test component that creates its nested holder in Start and points it at the main camera's
 * GameObject through an auto-property.
 */
using UnityEngine;

/// <summary>
/// メソッドの内部でインスタンス化するのは参照として検出されません。
/// デバッグ使いならインスタンス化もセリアライズしちまえば良いんでないの？
/// </summary>
public class ComponnetAccessF : MonoBehaviour
{
    public Hoge h { get; set; }

	public void Start () {
        h = new Hoge();
        h.oh = Camera.main.gameObject;
	}

    [System.Serializable]
    public class Hoge
    {
        public GameObject oh;
    }
}
