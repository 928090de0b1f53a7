/*
 * Fades a part mesh hierarchy in or out by driving a panel opacity value on its transition
 * material through a half-second TimeAnimation. SetDirection starts the animation, and each update
 * maps progress to opacity. On completion a closing fade hides the object, and AnimationComplete
 * is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using Zalrarix;
using Mathf = UnityEngine.Mathf;

namespace TALLELOR.Scenes.Part
{
	public class TransitionPart : MonoBehaviour
	{
		public delegate void Event();
		public Event AnimationComplete;
		List<Material> transitionMaterials;
		Material transitionMaterial;

		string strPanelOpacity = "_Panel_Opacity";

		[HideInInspector]
		public TimeAnimation timeAnimation;

		private void Awake()
		{
			// Gets its own renderer plus those in its children.
			List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
			meshRenderers.Add(GetComponent<MeshRenderer>());
			meshRenderers.AddRange(GetComponentsInChildren<MeshRenderer>());

			for (var i = 0; i < meshRenderers.Count; i++)
			{
				if (meshRenderers[i] == null)
					continue;

				Material material = meshRenderers[i].sharedMaterial;
				// Only renderers using the material with this exact name are changed; the rest
				// keep their materials.
				if (material.name != "TALLELOR_Transition_Mat")
					continue;

				if (transitionMaterial == null)
				{
					// One copy is shared by all matching renderers, so they fade together and the
					// shared asset material is never changed.
					transitionMaterial = new Material(material);
				}

				meshRenderers[i].sharedMaterial = transitionMaterial;
			}
			timeAnimation = gameObject.AddComponent<TimeAnimation>();
			timeAnimation.AnimationUpdateCallback += OnAnimationRender;
			timeAnimation.AnimationCompleteCallback += OnTimeAnimationComplete;
			timeAnimation.SetLengthInSeconds(0.5f);
			// Starts closed at once.
			timeAnimation.SetDirection(-1, true);

		}

		public void SetDirection(int direction, bool bInstant = false)
		{
			// A close request with normalized time below zero finishes straight away, firing the
			// completion path without animating.
			if (direction == -1 && timeAnimation.GetNormalizedTime() < 0.0f)
			{
				OnTimeAnimationComplete();
				return;
			}

			gameObject.SetActive(true);

			timeAnimation.SetDirection(direction, bInstant);
		}

		private void OnAnimationRender()
		{
			float weight = timeAnimation.GetNormalizedTime();
			// Maps progress 0-1 to opacity -1 to 1; halfway gives 0.
			transitionMaterial.SetFloat(strPanelOpacity, Mathf.Lerp(-1.0f, 1.0f, weight));
		}
		private void OnTimeAnimationComplete()
		{
			// Only a finished close hides the object; SetDirection turns it back on before any
			// animation.
			if (timeAnimation.GetDirection() == -1)
				gameObject.SetActive(false);

			if (AnimationComplete != null)
				AnimationComplete();
		}
	}
}
