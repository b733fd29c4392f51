/*
 * Compares two copies of one hierarchy, A's stereo layout against B's single-camera layout. It
 * pairs their objects by name path and, for each pair that differs, records both placements on a
 * TransformsAdapter added to the A-side object. GetFullPath builds the keys and Difference matches
 * them. GetDifference stores A's values as the OVR placement and B's values as the PC placement.
 */
using UnityEngine;
using System.Collections.Generic;
using Unity.Components.Logs;

namespace Unity.Components.Transforms
{
    /// <summary>
    /// Used to collect difference between two same transforms
    /// </summary>
    public class TransformsCollecter : MonoBehaviour
	{
		public Transform A;
		public Transform B;

        // Collects difference
        public void Difference(Transform transform1, Transform transform2)
		{
			// Both lists include the root object itself, and by default only active descendants.
			var list1 = transform1.GetComponentsInChildren<Transform> ();
			var list2 = transform2.GetComponentsInChildren<Transform> ();

			var dict1 = new Dictionary<string, Transform>();
			var dict2 = new Dictionary<string, Transform>();

			foreach (var item in list1) 
			{
				var itemPath = string.Empty;
				GetFullPath (item, ref itemPath);
				// Objects that share a path, for example two sibling children with the same name,
				// get one "#" more per earlier one, so the n-th of them in A pairs with the n-th in B.
				while (dict1.ContainsKey (itemPath)) itemPath += "#";
				dict1.Add (itemPath, item);
			}

			foreach (var item in list2) 
			{
				var itemPath = string.Empty;
				GetFullPath (item, ref itemPath);
				while (dict2.ContainsKey (itemPath)) itemPath += "#";
				dict2.Add (itemPath, item);
			}				

			// Only paths present in both hierarchies are compared. Objects found on one side only
			// are skipped.
			foreach (var item in dict1) 
			{
				Transform t2;
				string path = item.Key;
				var t1 = item.Value;
				if (dict2.TryGetValue(path, out t2))
				{
					GetDifference (t1, t2);
				}
			}
		}

        // Check transform
		void GetDifference(Transform transform1, Transform transform2)
		{
			// These flags are true when the values differ.
			bool posDiffers = false;
			bool rotDiffers = false;
			bool scaleDiffers = false;

			// Unity's == and != on Vector3 and Quaternion compare with a small tolerance, so tiny
			// float drift does not count as a difference.
			if (transform1.localPosition != transform2.localPosition) posDiffers = true;
			if (transform1.localRotation != transform2.localRotation) rotDiffers = true;
			if (transform1.localScale != transform2.localScale) scaleDiffers = true;

			if (posDiffers || rotDiffers || scaleDiffers) 
			{
					Log.Debug (
					"{0} <-> {1}: pos={2} rot={3} scale={4}",
						transform1.name, transform2.name, posDiffers, rotDiffers, scaleDiffers);

				var o = transform1.gameObject;
				var adapter = o.GetComponent<TransformsAdapter> ();
				if (adapter == null) {
					adapter = o.AddComponent<TransformsAdapter> ();
				}

				// The adapter lives on the A-side object only. A's current transform becomes its
				// OVR placement and B's becomes its PC placement.
				adapter.Save (transform1, adapter.OVR);
				adapter.Save (transform2, adapter.PC);
			}
		}

        // Get full path of transform
		void GetFullPath(Transform node, ref string result)
		{
			// The path drops the name of the topmost scene root. For top-level roots SetVR and
			// SetPC, each child Table/Lamp maps to "Table/Lamp", so the copies match even though
			// their roots have different names.
			if (node.parent != null && node.parent.parent != null) {
				string tmp = string.Empty;
				GetFullPath (node.parent, ref tmp);
				result = tmp + "/" + node.name;
			} else {
				result = node.name;
			}
		}
	}
}
