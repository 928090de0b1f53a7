/*
 * Tests whether a 2D or 3D vector has moved by comparing each axis separately against one shared
 * cutoff.
 */
using UnityEngine;

namespace Lorvora.Mathf
{
	public class Vector : MonoBehaviour
	{
		public static float floatingPointCutoff = 0.0001f;
		public static bool Changed(UnityEngine.Vector3 previous, UnityEngine.Vector3 current)
		{
			return Changed (previous.x, current.x) || Changed (previous.y, current.y) || Changed (previous.z, current.z);
		}
		
		public static bool Changed(UnityEngine.Vector2 previous, UnityEngine.Vector2 current)
		{
			return Changed (previous.x, current.x) || Changed (previous.y, current.y);
		}
		
		private static bool Changed(float previous, float current)
		{
			// The comparison is strict, so a difference of 0.00005 counts as unchanged and 0.0002
			// counts as changed.
			return UnityEngine.Mathf.Abs(current - previous) > floatingPointCutoff;
		}
	}
}
