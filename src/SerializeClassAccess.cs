/*
 * Test components that hold object references in different ways: public fields, arrays, a nested
 * serializable class, and a private nested holder filled at Start.
 */
using System;
using UnityEngine;

public class ComponentAccessA : MonoBehaviour
{
	public Transform acceess;
}

public class ComponentAccessB : MonoBehaviour
{
	public ComponentAccessC[] accesses;
}

public class ComponentAccessC : MonoBehaviour
{
	public int hoge;
	public SerializedClass serializeClass;

	[Serializable]
	public class SerializedClass
	{
		public ComponentAccessB accessb;
		public GameObject[] objects;
	}
}

/// <summary>
/// ローカルオブジェクトへの参照を持ってるクラスの、シリアライズしましょうね
/// </summary>
public class ComponentAccessD : MonoBehaviour
{
	private Hoge h = new Hoge();

	void Start()
	{
		// FindObjectOfType returns null when no ParticleSystem is in the scene.
		h.p = FindObjectOfType<ParticleSystem>();
	}

	// メソッド外な
	public class Hoge
	{
		public ParticleSystem p;
	}
}
