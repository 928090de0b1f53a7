using UnityEngine;

namespace Lorvora.UI
{
	// Keeps the box collider the size of the rect; disable it to size the collider by hand
	[RequireComponent(typeof(BoxCollider))]
	public class BoxColliderHelper : MonoBehaviour
	{
		private void LateUpdate()
		{
			RectTransform rectTransform = transform as RectTransform;
			if (rectTransform != null)
			{
				GetComponent<BoxCollider>().size = new Vector3(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y, 0);
			}
		}
	}
}
