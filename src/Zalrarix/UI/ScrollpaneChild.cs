/*
 * Keeps a child's x and y in scroll pane space, where y grows downward: setting y to 10 puts
 * localPosition.y at -10, and Awake seeds both values from the current local position.
 */
using UnityEngine;

namespace Zalrarix.UI
{
	public class ScrollpaneChild : MonoBehaviour
	{
		float _x;
		public float x
		{
			get
			{
				return _x;
			}
			set
			{
				_x = value;
				transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z);
			}
		}

		float _y;
		public float y
		{
			get
			{
				return _y;
			}
			set
			{
				_y = value;
				transform.localPosition = new Vector3(transform.localPosition.x, -value, transform.localPosition.z);
			}
		}
		
		public void Awake()
		{
			_x = transform.localPosition.x;
			_y = -transform.localPosition.y;
		}
	}
}
