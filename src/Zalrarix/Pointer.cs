/*
 * Holds one pointer's data (finger id, screen position, state, target collider, over flag) and
 * sends event messages to the target's GameObject. Input owns these objects, reuses them for
 * different fingers and writes all their fields. Each method sends one fixed message name with
 * DontRequireReceiver, so a GameObject without a matching method is not an error, and nothing is
 * sent while target is null.
 */
using UnityEngine;

namespace Zalrarix
{
    public class Pointer
    {
        #region Params
        /// <summary>
        /// Input passes -1 for the mouse and the touch's finger id otherwise; reset slots get 0.
        /// </summary>
        public int fingerId = -1;
        public Vector2 position = Vector2.zero;
        public bool bActAsMouse = false;
        //0 Down, 1 Active, 2 Up
        public int state = 0;
        /// <summary>
        /// Only Down has a name; Input writes Active as 1 and Up as 2 directly.
        /// </summary>
        public static class State { public const int Down = 0; }
        // Target raycasted collider
        public Collider target;
        // True when pointer is actively over target
        public bool bOver = false;
        // True if pointer is valid (in array)
        public bool bActive = false;
        //Store the collider that was raycasted on pointer down
        public Collider downRaycastHitCollider = null;

        /// <summary>
        /// Method names that SendMessage looks up on every MonoBehaviour of the target's
        /// GameObject.
        /// </summary>
        string strOnPointerEnter = "OnZalrarixPointerEnter";
        string strOnMouseEnter = "OnZalrarixMouseEnter";
        string strOnPointerExit = "OnZalrarixPointerExit";
        string strOnMouseExit = "OnZalrarixMouseExit";
        string strOnPointerDown = "OnZalrarixPointerDown";
        string strOnMouseDown = "OnZalrarixMouseDown";
        string strOnPointerUpAsButton = "OnZalrarixPointerUpAsButton";
        string strOnMouseUpAsButton = "OnZalrarixMouseUpAsButton";
        string strOnPointerUp = "OnZalrarixPointerUp";
        string strOnMouseUp = "OnZalrarixMouseUp";
        #endregion

        #region API
        public void OnPointerEnter()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnPointerEnter, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnMouseEnter()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnMouseEnter, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnPointerExit()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnPointerExit, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnMouseExit()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnMouseExit, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnPointerDown()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnPointerDown, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnMouseDown()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnMouseDown, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnPointerUpAsButton()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnPointerUpAsButton, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnMouseUpAsButton()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnMouseUpAsButton, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnPointerUp()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnPointerUp, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnMouseUp()
        {
            if (target != null)
            {
                target.gameObject.SendMessage(strOnMouseUp, SendMessageOptions.DontRequireReceiver);
            }
        }
        #endregion
    }
}
