/*
 * Moves a thumb along one local axis within a range of length distance, centred on its start
 * position, and maps its place to a percent from 0 to 1. While selected, Drag follows the pointer
 * by casting a ray onto a z-facing plane through the thumb and clamping at the ends. Otherwise the
 * thumb follows the scrollpane's smooth percent. Each frame OnUpdate runs before OnLateUpdate,
 * either from this LateUpdate or, when bManualUpdate is set, from an owner that calls
 * ManualUpdate.
 */
using Zalrarix;
using Zalrarix.UI;
using UnityEngine;

namespace TALLELOR.UI
{
    public class Slider : MonoBehaviour
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        private Vector3 startPosition = Vector3.zero;
        private Vector3 offsetFromPointerPosition = Vector3.zero;
        private Axis axis;
        private Camera cam;
        private float distance;
        private bool bManualUpdate;
        private bool bSelected;
        private Scrollpane scrollpane;

        [HideInInspector] public Button button;

        public void Init(Camera _cam, Axis _axis, float _distance, bool _bManualUpdate)
        {
            cam = _cam;
            axis = _axis;
            distance = _distance;
            bManualUpdate = _bManualUpdate;

            // The start position becomes the centre of travel. Init must therefore run while the
            // thumb sits at that centre, before SetPercent(0) moves it to the zero end.
            startPosition = transform.localPosition;

            SetPercent(0);
        }

        public void LateUpdate()
        {
            if (bManualUpdate)
            {
                return;
            }

            ManualUpdate();
        }

        public void ManualUpdate()
        {
            OnUpdate();
            OnLateUpdate();
        }

        public void OnUpdate()
        {
            if (cam == null)
            {
                return;
            }

            if (bSelected)
            {
                Drag();
                Render(GetPercent());
            }
        }

        public void OnLateUpdate()
        {
            if (scrollpane == null)
            {
                return;
            }

            // Data flows one way each frame: a selected thumb writes its percent into the
            // scrollpane, and an unselected one reads the scrollpane's smooth percent back.
            if (bSelected)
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
            // When a Button forwards presses through OnPointerDown, direct events are ignored here
            // so one press is not handled twice.
            if (button != null)
            {
                return;
            }

            OnPointerDown();
        }

        public void OnPointerDown()
        {
            if (cam == null)
            {
                return;
            }

            // A press is refused while the scrollpane itself is being dragged, so only one source
            // drives scrolling at a time.
            if (scrollpane != null)
            {
                if (scrollpane.GetDragging())
                {
                    return;
                }
            }

            bSelected = true;
            Drag(true);
        }

        private void Drag(bool bCalibrate = false)
        {
            Pointer pointer = Zalrarix.Input.GetPointerByTargetTransform(transform);

            // The drag ends when the pointer is gone or the linked button is no longer being
            // pressed.
            if (pointer == null || (button != null && !button.GetPressing()))
            {
                bSelected = false;
                return;
            }


            Vector3 planeNormal = Vector3.forward;
            Plane plane = new Plane(planeNormal, transform.localPosition);
            Ray ray;
            ray = cam.ScreenPointToRay(pointer.position);

            float hitDistance;

            if (!plane.Raycast(ray, out hitDistance))
            {
                return;
            }

            Vector3 pointInPlane = ray.GetPoint(hitDistance);

            // On first contact the offset between thumb and pointer is stored, so the thumb keeps
            // the point where it was grabbed instead of jumping its centre under the pointer.
            if (bCalibrate)
            {
                offsetFromPointerPosition = transform.localPosition - pointInPlane;
            }
            Vector3 pointWithOffset = pointInPlane + offsetFromPointerPosition;

            if (axis == Axis.Horizontal)
            {
                transform.localPosition = new Vector3(pointWithOffset.x, startPosition.y, startPosition.z);
            }
            else
            {
                transform.localPosition = new Vector3(startPosition.x, pointWithOffset.y, startPosition.z);
            }

            // A calibrating call only positions the thumb and returns; clamping happens on the
            // following calls.
            if (bCalibrate)
            {
                return;
            }

            pointInPlane = transform.localPosition;
            float min = GetMin();
            float max = GetMax();

            if (axis == Axis.Horizontal)
            {
                if (pointInPlane.x < min)
                {
                    pointInPlane.x = min;
                    // Reaching an end sets bCalibrate, so the call below measures the offset again
                    // at the clamped spot. Dragging back then moves the thumb at once instead of
                    // waiting for the pointer to come back past the overshoot.
                    bCalibrate = true;
                }

                if (pointInPlane.x > max)
                {
                    pointInPlane.x = max;
                    bCalibrate = true;
                }
            }
            else
            {
                if (pointInPlane.y < min)
                {
                    pointInPlane.y = min;
                    bCalibrate = true;
                }

                if (pointInPlane.y > max)
                {
                    pointInPlane.y = max;
                    bCalibrate = true;
                }
            }

            transform.localPosition = new Vector3(pointInPlane.x, pointInPlane.y, startPosition.z);

            if (bCalibrate)
            {
                Drag(bCalibrate);
            }
        }

        private void Render(float value)
        {
            if (value > 1)
            {
                value = 1;
            }
            else if (value < 0)
            {
                value = 0;
            }

            if (axis == Axis.Horizontal)
            {
                transform.localPosition = new Vector3(GetMin() + distance * value, startPosition.y, startPosition.z);
            }
            else
            {
                // Vertical percent counts from the top: 0 puts the thumb at max y and 1 at min y.
                // For example, start y 0, distance 1.5 and value 0.2 give 0.75 - 0.3 = 0.45.
                transform.localPosition = new Vector3(startPosition.x, GetMax() - distance * value, startPosition.z);
            }
        }

        private float GetMin()
        {
            if (axis == Axis.Horizontal)
            {
                // The ends lie half the distance on either side of the start. For example, start x
                // 0 and distance 1.5 give a range from -0.75 to 0.75.
                return startPosition.x - distance * 0.5f;
            }

            return startPosition.y - distance * 0.5f;
        }

        private float GetMax()
        {
            if (axis == Axis.Horizontal)
            {
                return startPosition.x + distance * 0.5f;
            }

            return startPosition.y + distance * 0.5f;
        }

        public float GetPercent()
        {
            float percent = 0;

            if (axis == Axis.Horizontal)
            {
                percent = transform.localPosition.x - GetMin();
            }
            else
            {
                percent = GetMax() - transform.localPosition.y;
            }

            // Values below 0.0001 snap to 0. This absorbs tiny negatives from float error and
            // avoids dividing 0 by a zero distance.
            if (percent < 0.0001f)
            {
                return 0;
            }

            return percent / distance;
        }

        public void SetPercent(float value)
        {
            if (value < 0)
            {
                value = 0;
            }
            else if (value > 1)
            {
                value = 1;
            }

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

        void OnDestroy()
        {
            // Destroys the linked Button together with the Slider.
            Destroy(button);
        }
    }
}
