/*
 * Declares an ActiveComponent with empty Start and Update methods.
 */
using UnityEngine;

public class Player : ActiveComponent
{
	void Start()
	{
	}

	private void Update()
	{

	}


}
