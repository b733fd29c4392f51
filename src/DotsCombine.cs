/*
 * Stores one public percentage, VSFPercent, which defaults to one half.
 */
using UnityEngine;

public class DotsCombine : MonoBehaviour {

	public float VSFPercent = .5f;

}
