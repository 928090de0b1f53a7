/*
 * Each frame, runs the pre-script update of Zalrarix.Time and Zalrarix.Input and then invokes the
 * EarlyUpdate delegate.
 */
using UnityEngine;

namespace Zalrarix
{
	public class PreScriptExecution : MonoBehaviour 
	{
		
		public delegate void EarlyUpdateDelegate();
		public static EarlyUpdateDelegate EarlyUpdate;
		
		public void Update()
		{
			// HasInstance checks mean this update only drives instances that already exist; it
			// never creates them.
			if (Zalrarix.Time.HasInstance()) { Zalrarix.Time.Instance().ZalrarixPreScriptExecutionUpdate(); }
			if (Zalrarix.Input.HasInstance()) { Zalrarix.Input.Instance().ZalrarixPreScriptExecutionUpdate(); }
			
			if (EarlyUpdate != null)
			{
				EarlyUpdate();
			}
		}
		
		public static PreScriptExecution Instance()
		{
			if (instance == null)
			{
				instance = new GameObject("Zalrarix.PreScriptExecution").AddComponent<PreScriptExecution>();
				DontDestroyOnLoad(instance);
			}
			
			return instance;
		}
		private static PreScriptExecution instance;
	}
}
