/*
 * Detects a short swipe by one pointer and reports its direction through SendMessage. Buttons
 * passed to SetPointerTargets route their down callback to OnPointerTargetDown, which claims that
 * pointer's finger id. Update then tracks the pointer from its Down state until it disappears.
 * When the drag ends within 0.5 seconds and has moved far enough along the chosen axis, the
 * direction string goes to the general callback and to the X or Y callback for that axis.
 */
using UnityEngine;

namespace Zalrarix.UI
{
	public class Swiper : MonoBehaviour
	{
		public enum Axis
		{
			Horizontal,
			Vertical,
			Both
		}
		Axis axis;
		bool bDragging = false;
		/// <summary>
		/// -1 means no swipe is waiting to be judged; 0 or more is the running drag time, which
		/// stops growing near 2 seconds.
		/// </summary>
		float dragTime = -1f;
		Vector2 pointerPosition = Vector2.zero;
		Vector2 pointerPositionStart = Vector2.zero;
		Button[] pointerTargets = new Button[]{};
		/// <summary>
		/// -2 means no pointer is claimed; HasPointer and Drag both test against it.
		/// </summary>
		int pointerId = -2;

		GameObject dragUnlockCallbackTarget;
		GameObject dragUnlockCallbackTargetX;
		GameObject dragUnlockCallbackTargetY;
		string dragUnlockCallbackFunction = "";
		string dragUnlockCallbackFunctionX = "";
		string dragUnlockCallbackFunctionY = "";
		
		public void Init(Axis _axis)
		{
			axis = _axis;
		}
		
		public void Update()
		{
			Drag();
		}

		void Drag()
		{
			Pointer pointer = null;
			if(pointerId > -2)
			{
				pointer = Input.GetPointerByFingerId(pointerId);
			}
			if(pointer != null)
			{
				if(bDragging == false)
				{
					if(pointer.state == Pointer.State.Down)
					{
						bDragging = true;
						pointerPosition.x = pointer.position.x;
						pointerPosition.y = pointer.position.y;
						pointerPositionStart.x = pointerPosition.x;
						pointerPositionStart.y = pointerPosition.y;
						dragTime = 0f;
					}
				}
			}
			else
			{
				if(bDragging == true)
				{
					Release();
				}
			}

			if(bDragging == true)
			{
				// pointer is not null here, because a null pointer has already released the drag
				// above.
				pointerPosition = pointer.position;
				if(dragTime < 2f)
				{
					dragTime += Time.deltaTime;
				}
			}
			else
			{
				// Release clears only the pointer, so dragTime still holds the drag's length and
				// the swipe is judged on the first Drag after release.
				if(dragTime >= 0f)
				{
					if(dragTime <= 0.5f)
					{
						float valueX = pointerPosition.x - pointerPositionStart.x;
						float valueY = pointerPosition.y - pointerPositionStart.y;
						float value = valueX;
						Axis dragAxis = Axis.Horizontal;
						if(axis == Axis.Vertical)
						{
							value = valueY;
							dragAxis = Axis.Vertical;
						}
						else
						if(axis == Axis.Both)
						{
							// With Both, the larger movement wins and a tie stays horizontal.
							if(Mathf.Abs(value) < Mathf.Abs(valueY))
							{
								value = valueY;
								dragAxis = Axis.Vertical;
							}
						}

						// The threshold is 1/45 of half the shorter screen side: on a 1080 by 1920
						// screen that is 540 / 45 = 12 pixels.
						float size = 0f;
						if(Screen.width >= Screen.height)
						{
							size = Screen.height * 0.5f;
						}
						else
						{
							size = Screen.width * 0.5f;
						}
						float factor = 1f / 45f;
						float dragDistance = factor * size;

						if(Mathf.Abs(value) > dragDistance)
						{
							int direction = 1;
							// Movement toward positive screen coordinates reports -1, and movement
							// the other way reports 1.
							if(value > 0f)
							{
								direction = -1;
							}

							if(axis == Axis.Both || axis == dragAxis)
							{
								if(dragUnlockCallbackTarget != null && dragUnlockCallbackFunction.Length > 0)
								{
									dragUnlockCallbackTarget.SendMessage(dragUnlockCallbackFunction, direction.ToString(), SendMessageOptions.DontRequireReceiver);
								}
								if(dragAxis == Axis.Horizontal)
								{
									if(dragUnlockCallbackTargetX != null && dragUnlockCallbackFunctionX.Length > 0)
									{
										dragUnlockCallbackTargetX.SendMessage(dragUnlockCallbackFunctionX, direction.ToString(), SendMessageOptions.DontRequireReceiver);
									}
								}
								if(dragAxis == Axis.Vertical)
								{
									if(dragUnlockCallbackTargetY != null && dragUnlockCallbackFunctionY.Length > 0)
									{
										dragUnlockCallbackTargetY.SendMessage(dragUnlockCallbackFunctionY, direction.ToString(), SendMessageOptions.DontRequireReceiver);
									}
								}
							}
						}
					}

					dragTime = -1f;
				}
			}
		}

		void SetPointerId(int value)
		{
			pointerId = value;
		}

		public bool HasPointer()
		{
			return pointerId > -2;
		}

		public void OnPointerTargetDown(string value)
		{
			// A target pressed while a pointer is already claimed is ignored; value is the index
			// string set by SetPointerTargets.
			if(HasPointer() == true) { return; }
			int index = int.Parse(value);
			Pointer pointer = Input.GetPointerByTargetTransform(pointerTargets[index].transform);
			if(pointer == null) { return; }
			SetPointerId(pointer.fingerId);
		}

		public void Release()
		{
			pointerId = -2;
			bDragging = false;
		}

		public void SetPointerTargets(Button[] _pointerTargets)
		{
			pointerTargets = _pointerTargets;
			for(int i = 0; i < pointerTargets.Length; i++)
			{
				pointerTargets[i].downTarget = this.gameObject;
				pointerTargets[i].downFunction = "OnPointerTargetDown";
				pointerTargets[i].downArgument = i.ToString();
			}
		}

		public void SetDragUnlockCallback(GameObject target, string f)
		{
			dragUnlockCallbackTarget = target;
			dragUnlockCallbackFunction = f;
		}

		public void SetDragUnlockCallbackX(GameObject target, string f)
		{
			dragUnlockCallbackTargetX = target;
			dragUnlockCallbackFunctionX = f;
		}

		public void SetDragUnlockCallbackY(GameObject target, string f)
		{
			dragUnlockCallbackTargetY = target;
			dragUnlockCallbackFunctionY = f;
		}
	}
}
