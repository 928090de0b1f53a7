/*
 * Destroys objects and unloads unused Unity assets through a coroutine on a persistent helper
 * object, then runs a garbage collection once the unload finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zalrarix
{
	public class Resources : MonoBehaviour
	{
		private static Resources instance;
		
		public static void DestroyObjectAndUnloadUnusedAssets(GameObject obj)
		{
			if (obj != null)
			{
				// Null is accepted and only skips the destroy; the unload still runs.
				GameObject.Destroy(obj);
			}
			
			UnloadUnusedAssets();
		}
		public static void UnloadUnusedAssets()
		{
			if (instance == null)
			{
				Instance();
			}
			instance.Unload();
		}
		private void Unload()
		{
			// Coroutines need a MonoBehaviour, which is why the lazily created instance exists.
			StartCoroutine(UnloadCoroutine());
		}
		private IEnumerator UnloadCoroutine()
		{
			// Waiting on the unload operation makes GC.Collect run after the assets are released.
			yield return UnityEngine.Resources.UnloadUnusedAssets();
			GC.Collect();
		}
		
		public static Resources Instance()
		{
			if (instance == null)
			{
				instance = new GameObject("Zalrarix.Resources").AddComponent<Resources>();
				DontDestroyOnLoad(instance);
			}
			
			return instance;
		}
	}
}
