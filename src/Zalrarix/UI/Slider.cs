/*
 * Drags a knob along one axis within a track of length distance, centred on where the knob stood
 * at Init, and turns its position into a 0 to 1 percent. Each frame OnUpdate moves a selected knob
 * with its pointer. OnLateUpdate then either pushes that percent to an attached Scrollpane or,
 * when the knob is idle, follows the pane's smooth percent. With bManualUpdate set, LateUpdate
 * does nothing and the owner calls ManualUpdate instead.
 */
using UnityEngine;

namespace Zalrarix.UI
{
	public class Slider : MonoBehaviour
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}
		Vector3 startPosition = Vector3.zero;
		Axis axis;
		Camera cam;
		float distance;
		Vector3 offsetFromPointerPosition = Vector3.zero;
		bool bManualUpdate;
		bool bSelected;
		Scrollpane scrollpane;
		[HideInInspector]
		public Button button;
		
		/// <summary>
		/// Init must run before any drag, since cam stays null until then and the pointer paths
		/// return early on a null camera; it also moves the knob to percent 0.
		/// </summary>
		public void Init(Camera _cam, Axis _axis, float _distance, bool _bManualUpdate)
		{
			cam = _cam;
			axis = _axis;
			distance = _distance;
			bManualUpdate = _bManualUpdate;
			startPosition = this.transform.position;
			SetPercent(0f);
		}

		public void LateUpdate()
		{
			if(bManualUpdate == true) {return ;}
			ManualUpdate();
		}

		public void ManualUpdate()
		{
			OnUpdate();
			OnLateUpdate();
		}

		public void OnUpdate()
		{
			if(cam == null) { return; }
			if(bSelected == false) {return ;}
			Drag(false);
			Render(GetPercent());
		}

		public void OnLateUpdate()
		{
			if(scrollpane == null) { return; }
			if(bSelected == true)
			{
				scrollpane.SetSmoothPercent(GetPercent());
			}
			else
			{
				SetPercent(scrollpane.GetSmoothPercent());
			}
		}

		public void OnZalrarixPointerDown()
		{
			// With a Button assigned this handler does nothing, so only a direct OnPointerDown
			// call starts a drag, and Drag ends that drag once the button stops pressing.
			if(button != null) { return; }
			OnPointerDown();
		}

		public void OnPointerDown()
		{
			if(cam == null) { return; }
			if(scrollpane != null)
			{
				if(scrollpane.GetDragging() == true) { return; }
			}
			bSelected = true;
			Drag(true);
		}

		void Drag(bool bCalibrate)
		{
			Pointer pointer = Input.GetPointerByTargetTransform(transform);
			if(pointer == null || (button != null && button.GetPressing() == false))
			{
				bSelected = false;
				return;
			}

			Vector3 normal = Vector3.forward;
			Plane plane = new Plane(normal, transform.position);
			Ray ray = cam.ScreenPointToRay(pointer.position);

			float t = 0f;
			if(plane.Raycast(ray, out t) == false)
			{
				return;
			}

			Vector3 worldPoint = ray.GetPoint(t);
			
			// Calibration stores the offset from the knob to the pointer, so the knob does not
			// jump onto the pointer on the first frame.
			if(bCalibrate == true)
			{
				offsetFromPointerPosition = transform.position - worldPoint;
			}

			Vector3 position = worldPoint + offsetFromPointerPosition;
			if(axis == Axis.Horizontal)
			{
				transform.position = new Vector3(position.x, startPosition.y, startPosition.z);
			}
			else
			{
				transform.position = new Vector3(startPosition.x, position.y, startPosition.z);
			}

			if(bCalibrate == true)
			{
				return;
			}

			position = transform.position;
			float min = GetMin();
			float max = GetMax();
			if(axis == Axis.Horizontal)
			{
				if(position.x < min)
				{
					position.x = min;
					bCalibrate = true;
				}
				if(position.x > max)
				{
					position.x = max;
					bCalibrate = true;
				}
			}
			else
			{
				if(position.y < min)
				{
					position.y = min;
					bCalibrate = true;
				}
				if(position.y > max)
				{
					position.y = max;
					bCalibrate = true;
				}
			}
			transform.position = new Vector3(position.x, position.y, startPosition.z);

			// After a clamp, recalibrating stores the offset from the clamped position, so the
			// knob moves as soon as the pointer turns back instead of first covering the
			// overshoot.
			if(bCalibrate == true)
			{
				Drag(bCalibrate);
			}
		}

		void Render(float value)
		{
			if(value > 1f) { value = 1f; }
			if(value < 0f) { value = 0f; }
			if(axis == Axis.Horizontal)
			{
				transform.position = new Vector3(GetMin() + (distance * value), startPosition.y, startPosition.z);
			}
			else
			{
				transform.position = new Vector3(startPosition.x, GetMax() - (distance * value), startPosition.z);
			}
		}

		float GetMin()
		{
			if(axis == Axis.Horizontal)
			{
				return startPosition.x - (distance * 0.5f);
			}
			else
			{
				return startPosition.y - (distance * 0.5f);
			}
		}

		float GetMax()
		{
			if(axis == Axis.Horizontal)
			{
				return startPosition.x + (distance * 0.5f);
			}
			else
			{
				return startPosition.y + (distance * 0.5f);
			}
		}

		/// <summary>
		/// Horizontal percent counts from the left end and vertical percent from the top end. Start
		/// y 0 and distance 4 give a track from -2 to 2, and a knob at y 1 yields (2 - 1) / 4 =
		/// 0.25. Offsets under 0.0001 return 0, and values above 1 are not clamped here.
		/// </summary>
		public float GetPercent()
		{
			float offset = 0f;
			if(axis == Axis.Horizontal)
			{
				offset = this.transform.position.x - GetMin();
			}
			else
			{
				offset = GetMax() - this.transform.position.y;
			}
			if(offset < 0.0001f) { return 0f; }
			return offset / distance;
		}

		public void SetPercent(float value)
		{
			if(value < 0f) { value = 0f; }
			else
			if(value > 1f) { value = 1f; }

			Render(value);
		}

		public bool GetSelected()
		{
			return bSelected;
		}

		public void SetScrollpane(Scrollpane value)
		{
			scrollpane = value;
		}

		public void Release()
		{
			bSelected = false;
		}
	}
}
