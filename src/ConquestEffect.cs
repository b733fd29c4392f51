/*
 * Places each child of ChildBase in a random direction on a sphere of Radius around Target. Each
 * frame, every child moves inward along its own direction toward the point at RadiusInner, at
 * Speed scaled by its own factor. When a child reaches that point, an explosion spawns there and
 * the child jumps back to its starting position, so the effect loops for as long as the component
 * runs. Start must find a child for every entry, because the array size is set from childCount.
 */
using System;
using App.Controllers;
using UnityEngine;

public class ConquestEffect : MonoBehaviour
{
	public Transform Target;

	private Unit[] _units;

	public class Unit
	{
		public Transform Transform;
		public Vector3 Direction;
		public Vector3 Point;
		public float SpeedK;
	    public Vector3 OriginalPos;
	}

	public Transform ChildBase;

	public float Radius = 20;
	public float RadiusInner = 20;
	public float Speed = 2;
	public float SpeedExplosion = 2;
	
	private void Start()
	{
		_units = new Unit[ChildBase.childCount];
		var points = GetPointsOnSphere(_units.Length);
		
		int i = 0;
		foreach (Transform child in ChildBase)
		{
			_units[i] = new Unit();
			_units[i].Transform = child;
			_units[i].Point = points[i];
			i++;
		}

		foreach (var u in _units)
		{
			u.Direction = UnityEngine.Random.onUnitSphere;
			u.Transform.position = u.Direction * Radius + Target.position;
			// Per-unit speed factor from 0.5 to 1.0, so units arrive at different times.
			u.SpeedK = 0.5f + 0.5f * UnityEngine.Random.value;
		    u.OriginalPos = u.Transform.position;
		}
	}

	/// <summary>
	/// Golden-angle spiral: y steps evenly through (-1, 1) and each point turns by about 2.4 rad,
	/// e.g. 4 points give y = -0.75, -0.25, 0.25, 0.75; with 0 points the loop does not run and the
	/// result is empty.
	/// </summary>
	private Vector3[] GetPointsOnSphere(int nPoints)
	{
		Vector3[] points = new Vector3[nPoints];
		float inc = Mathf.PI * (3f - Mathf.Sqrt(5f));
		float off = 2f / nPoints;
		float x;
		float y;
		float z;
		float r;
		float phi;

		for(var k = 0; k < nPoints; k++){
			y = k * off - 1f + (off / 2f);
			r = Mathf.Sqrt(1f - y * y);
			phi = k * inc;
			x = Mathf.Cos(phi) * r;
			z = Mathf.Sin(phi) * r;
			points[k] = new Vector3(x,y,z);
		}
		return points;
	}

	private void Update()
	{
		foreach (var u in _units)
		{
			var inner = u.Direction * RadiusInner + Target.position;
			u.Transform.position = Vector3.MoveTowards(u.Transform.position, inner, Time.deltaTime * Speed * u.SpeedK);

			// MoveTowards lands exactly on the inner point once it is within one step, so this
			// check fires on the arrival frame.
			if (u.Transform.position == inner)
			{
				ShowExplosion(inner);
				u.Transform.position = u.OriginalPos;
			}
		}
	}

	/// <summary>
	/// Spawns a scaled-down explosion at a random rotation, plays its animation and removes it
	/// after 1 second.
	/// </summary>
	public void ShowExplosion(Vector3 pos)
	{
		var clone = SceneFactory.Instantiate("MetaGame/explosion");
		clone.transform.position = pos;
		clone.transform.rotation = UnityEngine.Random.rotation;
		clone.transform.localScale *= 0.1f;
		
		var anim = clone.GetComponent<Animator>();
		anim.Play("explosion");

		Destroy(clone, 1);
	}
}
