using System.Collections.Generic;
using UnityEngine;

namespace Lorvora.Animation
{
	// Animation clips by name, like the legacy Animation component: each clip has a state that is
	// played, stopped, weighted and scrubbed. A clip is the AnimationClip asset of its name.
	public class QuickClips : MonoBehaviour
	{
		public class State
		{
			public AnimationClip clip;
			public bool isPlaying;
			public float weight;
			public float time;

			public float length
			{
				get { return clip.length; }
			}

			public float normalizedTime
			{
				get { return time / clip.length; }
				set { time = value * clip.length; }
			}
		}

		private Dictionary<string, State> states;

		private void Awake()
		{
			ForceAwake();
		}

		// Readies the clips before Awake has run, e.g. while the object is inactive
		public void ForceAwake()
		{
			if (states == null)
			{
				states = new Dictionary<string, State>();
			}
		}

		// The state of the clip, null when there is no clip of that name
		public State this[string name]
		{
			get
			{
				ForceAwake();

				State state;
				if (!states.TryGetValue(name, out state))
				{
					AnimationClip clip = UnityEngine.Resources.Load<AnimationClip>(name);
					if (clip == null)
					{
						return null;
					}

					state = new State();
					state.clip = clip;
					states.Add(name, state);
				}

				return state;
			}
		}

		// As the engine's clip player does after the scripts' Update: applies each playing clip at
		// its time, then moves the time on, wrapping at the clip's length
		private void LateUpdate()
		{
			foreach (State state in states.Values)
			{
				if (state.isPlaying)
				{
					state.clip.SampleAnimation(gameObject, state.time);
					state.time = (state.time + UnityEngine.Time.deltaTime) % state.length;
				}
			}
		}

		public void Play(string name)
		{
			State state = this[name];
			if (state != null)
			{
				state.isPlaying = true;
			}
		}

		public void Stop(string name)
		{
			State state = this[name];
			if (state != null)
			{
				state.isPlaying = false;
			}
		}
	}
}
