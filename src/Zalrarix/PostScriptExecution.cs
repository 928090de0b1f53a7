/*
 * Persistent component whose LateUpdate first invokes the static LastUpdate delegate. It then
 * forces a garbage collection every garbageCollectionInterval seconds, but only while that
 * interval is positive.
 */
using System;
using UnityEngine;

namespace Zalrarix
{
	public class PostScriptExecution : MonoBehaviour 
	{
		public delegate void LastUpdateDelegate();
		public static LastUpdateDelegate LastUpdate;
		public void Update() { }
		public void LateUpdate()
		{
			if (LastUpdate != null)
			{
				LastUpdate();
			}
			
			// The default of -1 disables collection entirely.
			if (garbageCollectionInterval > 0)
			{
				// Unscaled time keeps the timer running while timeScale is zero.
				garbageCollectionTime += UnityEngine.Time.unscaledDeltaTime;
				
				if (garbageCollectionTime >= garbageCollectionInterval)
				{
					// The timer resets to zero, so any overshoot is dropped. With an interval of
					// 5, collections happen every 5 real seconds or slightly more.
					garbageCollectionTime = 0;
					GC.Collect();
				}
			}
		}
		public static float garbageCollectionInterval = -1;
		private static float garbageCollectionTime = 0;
		
		public static PostScriptExecution Instance()
		{
			if (instance == null)
			{
				instance = new GameObject("Zalrarix.PostScriptExecution").AddComponent<PostScriptExecution>();
				DontDestroyOnLoad(instance);
			}
			
			return instance;
		}
		private static PostScriptExecution instance = null;
	}
}
