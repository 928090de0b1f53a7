/*
 * Holds the frame times that TimeAnimation reads, plus a list of objects marked pauseable, in one
 * persistent object made by Instance(). Both times stay 0 until ZalrarixPreScriptExecutionUpdate
 * copies the engine's values. Adding creates the instance when needed and ignores duplicates.
 * Removing does nothing without an instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalrarix
{
	public class Time : MonoBehaviour
	{
		// Frame times, read once a frame by PreScriptExecution before the scripts' Update
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		
		private List<GameObject> pauseableGameObjects = new List<GameObject>();
		
		public void ZalrarixPreScriptExecutionUpdate()
		{
			deltaTime = UnityEngine.Time.deltaTime;
			unscaledDeltaTime = UnityEngine.Time.unscaledDeltaTime;
		}
		
		public static void AddPauseableGameObject(GameObject obj)
		{
			if (!Instance().pauseableGameObjects.Contains(obj))
			{
				instance.pauseableGameObjects.Add(obj);
			}
		}
		
		public static void RemovePauseableGameObject(GameObject obj)
		{
			if (instance != null)
			{
				instance.pauseableGameObjects.Remove(obj);
			}
		}
		
		public static bool HasInstance() { return instance != null; }
		
		public static Time Instance()
		{
			if (instance == null)
			{
				instance = new GameObject("Zalrarix.Time").AddComponent<Time>();
				DontDestroyOnLoad(instance);
			}
			
			return instance;
		}
		private static Time instance = null;
	}
}
