/*
 * Loads popup prefabs from Unity resource paths and stacks them as children of a lazily created
 * manager object, so each popup has its own place in world space and its own camera depths.
 * LoadPopup puts each new popup one slot further along negative z, by list index. Each of its
 * cameras gets the next depth, so later popups render over earlier ones. UnloadPopup takes a popup
 * out, moves each later popup back one slot and lowers its camera depths by the number of cameras
 * removed. When the list empties, the manager object is destroyed, and OnDisable then clears the
 * static instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalrarix
{
	public class PopupManager : MonoBehaviour 
	{
		/// <summary>
		/// Runs when the manager is disabled, which includes its destruction. It withdraws every
		/// tracked popup from Time's pauseable registry and clears the instance, so the next load
		/// builds a fresh manager.
		/// </summary>
		public void OnDisable()
		{
			if (popups.Count > 0)
			{
				for (int i = 0; i < popups.Count; i++)
				{
					Time.RemovePauseableGameObject(popups[i]);
				}
				popups.Clear();
				camerasTotal = 0;
			}
			instance = null;
		}
		
		/// <summary>
		/// Untracked variant: no parent, no slot position, no camera depths, and UnloadPopup will
		/// not find it in the list.
		/// </summary>
		public static GameObject LoadPopupNoAdd(string path, bool bPauseable = false)
		{
			GameObject popup = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(path, typeof(GameObject)) as GameObject);		
			
			popup.transform.rotation = Quaternion.identity;
			popup.transform.localScale = Vector3.one;
			
			Input.bUpdateCameras = true;
			
			if (bPauseable == true)
			{
				Time.AddPauseableGameObject(popup);
			}
			
			return popup;
		}
		
		public static GameObject LoadPopup(string path, bool bPauseable = false)
		{
			if (instance == null)
			{
				Instance();
			}
			
			// Parented to the manager, so destroying the manager also destroys any popups still
			// left.
			GameObject popup = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(path, typeof(GameObject)) as GameObject, instance.transform);
			
			// Index equals the current count, so the new popup takes the next free slot.
			SetPopupLocalPositionByIndex(popup, instance.popups.Count);
			popup.transform.localRotation = Quaternion.identity;
			popup.transform.localScale = Vector3.one;
			
			Camera[] cameras = popup.GetComponentsInChildren<Camera>();
			for (int i = 0; i < cameras.Length; i++)
			{
				// Depths continue from every camera already assigned. With the default 10, a first
				// popup with two cameras gets 10 and 11, and the next popup's first camera gets
				// 12.
				cameras[i].depth = cameraDefaultDepth + instance.camerasTotal;
				// Limited to the same distance that separates popup slots.
				if (cameras[i].farClipPlane > cameraMaxFarClipPlane)
				{
					cameras[i].farClipPlane = cameraMaxFarClipPlane;
				}
				instance.camerasTotal++;
			}
			
			instance.popups.Add(popup);
			
			Input.bUpdateCameras = true;
			
			if (bPauseable == true)
			{
				Time.AddPauseableGameObject(popup);
			}
			
			return popup;
		}
		public static void UnloadPopup(GameObject popup)
		{
			if (instance == null)
			{
				Instance();
			}
			
			int cameraDepthToSubtract = 0;
			bool popupFound = false;
			for (int i = 0; i < instance.popups.Count; i++)
			{
				if (popupFound == false)
				{
					if (instance.popups[i] == popup)
					{
						instance.popups.RemoveAt(i);
						// Removing the popup shifts the list, so index i is visited again; it now
						// holds the popup that followed the removed one.
						i -= 1;
						popupFound = true;
						cameraDepthToSubtract = popup.GetComponentsInChildren<Camera>().Length;
					}
				}
				else
				{
					// Example: in [A,B,C], removing B (two cameras) moves C to slot 1 and lowers a
					// depth of 13 to 11.
					SetPopupLocalPositionByIndex(instance.popups[i], i);
					foreach (Camera camera in instance.popups[i].GetComponentsInChildren<Camera>())
					{
						camera.depth -= cameraDepthToSubtract;
					}
				}
			}
			instance.camerasTotal -= cameraDepthToSubtract;
			
			Input.bUpdateCameras = true;
			
			Time.RemovePauseableGameObject(popup);
			
			GameObject.Destroy(popup);
			
			if (instance.popups.Count == 0)
			{
				Zalrarix.Resources.DestroyObjectAndUnloadUnusedAssets(instance.gameObject);
			}
			else
			{
				Zalrarix.Resources.UnloadUnusedAssets();
			}
		}
		
		private static void SetPopupLocalPositionByIndex(GameObject popup, int value)
		{
			// Example with defaults: index 2 gives z = -10000 - 2×1000 = -12000.
			popup.transform.position = defaultTransformPosition + (Vector3.forward * -cameraMaxFarClipPlane * value);
		}
		
		/// <summary>
		/// These static settings affect only popups loaded, or slots recomputed, after the call.
		/// </summary>
		public static void SetCameraDefaultDepth(int value)
		{
			cameraDefaultDepth = value;
		}
		public static void SetCameraMaxFarClipPlane(float value)
		{
			cameraMaxFarClipPlane = value;
		}
		public static void SetDefaultTransformPosition(Vector3 value)
		{
			defaultTransformPosition = value;
		}
		public static Vector3 GetDefaultTransformPosition()
		{
			return defaultTransformPosition;
		}
		
		private List<GameObject> popups = new List<GameObject>();
		private int camerasTotal;
		
		private static int cameraDefaultDepth = 10;
		private static float cameraMaxFarClipPlane = 1000;
		private static Vector3 defaultTransformPosition = new Vector3(-10000, -10000, -10000);
		
		public static bool HasInstance() { return instance != null; }
		
		public static PopupManager Instance()
		{
			if (instance == null)
			{
				instance = new GameObject("Zalrarix.PopupManager").AddComponent<PopupManager>();
				instance.transform.position = defaultTransformPosition;
				instance.transform.rotation = Quaternion.identity;
				instance.transform.localScale = Vector3.one;
			}
			
			return instance;
		}
		private static PopupManager instance = null;
	}
}
