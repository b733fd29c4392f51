/*
 * Turns this object after the head-driven RotationInitiator only once the view leaves a window set
 * by two markers. Start measures a horizontal and a vertical angle limit from the initiator's
 * original forward. Each frame, Update compares the current forward with the original on each
 * axis: beyond a limit the object's yaw or pitch follows, either snapped (Keyhole) or lerped
 * (Elastic), and inside the window it eases back to its original rotation.
 */
using Unity.Components.Logs;
using UnityEngine;

public class DelayedRotation : MonoBehaviour
{
	// Use this script to circle rotation by head

	public RotationType VerticalRotation = RotationType.Keyhole;
	public RotationType HorizontalRotation = RotationType.Keyhole;

	public Transform RotationInitiator;
	public Transform LLMarker;
	public Transform RTMarker;

	private Vector3 _originalForward;
	private Quaternion _originalRotation;

	private bool _inRotationHZone;
	private bool _inRotationVZone;
	private float _hAngleLimit;
	private float _vAngleLimit;

	public float ElasticK = 50f;
	/// <summary>
	/// Rate of the ease back to the original rotation.
	/// </summary>
	private float _backCorrectionK = 10f;

	/// <summary>
	/// Turn direction recorded on the frame the zone is entered and kept while inside it.
	/// </summary>
	private float _hEnterSign = 1f;
	private float _vEnterSign = 1f;


	void Start()
	{
		if (RotationInitiator == null)
		{
			Log.Debug("RotationInitiator not found, DelayedRotation disabled.");
			// Without an initiator, this component removes itself.
			Destroy(this);
			return;
		}
		_originalForward = RotationInitiator.forward;
		_originalRotation = transform.rotation;

		var core = RotationInitiator;
		var pLL = LLMarker.position;
		var pTR = RTMarker.position;

		var v = _originalForward;

		// The horizontal limit is the angle to the LL marker, moved to the initiator's height.
		var forwardLL = Vector3.Normalize(new Vector3(pLL.x, core.position.y, pLL.z) - core.position);
		_hAngleLimit = Vector3.Angle(v, forwardLL);

		// The vertical limit is the angle to the RT marker, moved onto the initiator's x.
		var forwardTR = Vector3.Normalize(new Vector3(core.position.x, pTR.y, pTR.z) - core.position);
		_vAngleLimit = Vector3.Angle(v, forwardTR);
	}

	float GetHAngle()
	{
		// Unsigned yaw difference from 0 to 180, taken in the XZ plane.
		return Vector2.Angle(
			new Vector2(_originalForward.x, _originalForward.z),
			new Vector2(RotationInitiator.forward.x, RotationInitiator.forward.z)
			);
	}

	float GetHTrend()
	{
		// The Vector2 values widen to Vector3 with z = 0, so the cross's z, a.x*b.y - a.y*b.x,
		// gives the side of the turn.
		return Vector3.Cross(
			new Vector2(_originalForward.x, _originalForward.z),
			new Vector2(RotationInitiator.forward.x, RotationInitiator.forward.z)
			).z;
	}

	float GetVAngle()
	{
		// Pitch difference taken in the YZ plane.
		return Vector2.Angle(
			new Vector2(_originalForward.y, _originalForward.z),
			new Vector2(RotationInitiator.forward.y, RotationInitiator.forward.z)
			);
	}

	float GetVTrend()
	{
		return Vector3.Cross(
			new Vector2(_originalForward.y, _originalForward.z),
			new Vector2(RotationInitiator.forward.y, RotationInitiator.forward.z)
			).z;
	}

	void Update()
	{
		var vAngle = GetVAngle();
		var hAngle = GetHAngle();

		bool inH = hAngle > _hAngleLimit;
		bool inV = vAngle > _vAngleLimit;

		if (inH && !_inRotationHZone)
		{
			// The sign is taken only when crossing into the zone, so it cannot flip while the
			// object is inside.
			_hEnterSign = GetHTrend() > 0 ? 1 : -1;
		}
		_inRotationHZone = inH;

		if (inV && !_inRotationVZone)
		{
			// The sign mapping here is opposite to the horizontal one.
			_vEnterSign = GetVTrend() > 0 ? -1 : 1;
		}
		_inRotationVZone = inV;
		

		if (HorizontalRotation != RotationType.None)
		{
			if (_inRotationHZone)
			{
				// Example: initiator yaw 40, limit 30 and sign +1 give 180 + 40 + 30 = 250.
				var ny = 180 + RotationInitiator.rotation.eulerAngles.y + _hEnterSign * _hAngleLimit;
				var t = transform.rotation.eulerAngles;
				var newRot = new Vector3(t.x, ny, t.z);
				if (HorizontalRotation == RotationType.Elastic)
				{
					var timeK = ElasticK * Time.smoothDeltaTime;
					// Lerp clamps t to 1, so with ElasticK 50 a frame of 0.02 s or more snaps
					// fully, and 0.01 s moves halfway.
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(newRot), timeK);
				}
				else if (HorizontalRotation == RotationType.Keyhole)
				{
					transform.rotation = Quaternion.Euler(newRot);
				}
			}
			else
			{
				// Keeps the current pitch and eases only yaw and roll back to the original.
				var rot = _originalRotation.eulerAngles;
				rot.x = transform.rotation.eulerAngles.x;
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(rot), Time.smoothDeltaTime * _backCorrectionK);
			}
		}

		if (VerticalRotation != RotationType.None)
		{
			if (_inRotationVZone)
			{
				// Example: initiator pitch 20, limit 15 and sign 1 give 360 - 35 = 325.
				var nx = 360 - (RotationInitiator.rotation.eulerAngles.x + _vEnterSign * _vAngleLimit);
				var t = transform.rotation.eulerAngles;
				var newRot = new Vector3(nx, t.y, t.z);
				if (VerticalRotation == RotationType.Elastic)
				{
					var timeK = ElasticK * Time.smoothDeltaTime;
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(newRot), timeK);
				}
				else if (VerticalRotation == RotationType.Keyhole)
				{
					transform.rotation = Quaternion.Euler(newRot);
				}
			}
			else
			{
				var rot = _originalRotation.eulerAngles;
				// Keeps the current yaw and eases only pitch and roll back.
				rot.y = transform.rotation.eulerAngles.y;
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(rot), Time.smoothDeltaTime * _backCorrectionK);
			}
		}
	}

	void OnDrawGizmos()
	{

		// Draws the initiator's view lines and the window frame built from the two markers.
		var pLL = LLMarker.position;
		var pTR = RTMarker.position;
		var pRR = new Vector3(pLL.x, pTR.y, pLL.z);
		var pLL1 = new Vector3(pTR.x, pLL.y, pTR.z);
		var b = RotationInitiator;
		var pLLcore = new Vector3(pLL.x, b.position.y, pLL.z);

		// camera
		Gizmos.DrawLine(b.position, b.position + 10 * b.forward);
		Gizmos.DrawLine(b.position, b.position + 10 * Vector3.Normalize(pLLcore - b.position));
		Gizmos.DrawLine(b.position, b.position + 10 * Vector3.Normalize(pRR - b.position));

		// frame
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(pLL, pLL1);
		Gizmos.DrawLine(pTR, pRR);
		Gizmos.DrawLine(pLL, pRR);
		Gizmos.DrawLine(pLL1, pTR);

		// points
		Gizmos.DrawWireSphere(pLL, 0.1f);
		Gizmos.DrawWireSphere(pTR, 0.1f);
	}

	/// <summary>
	/// None leaves an axis alone, Keyhole snaps to the target angle and Elastic lerps toward it.
	/// </summary>
	public enum RotationType
	{
		None,
		Keyhole,
		Elastic
	}
}
