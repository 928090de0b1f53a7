/*
 * Handles pointer enter and leave for a button inside a scroll pane, and reacts only while the
 * button is being pressed. A fresh enter with bDelayPointerEnterRender set renders at once with
 * bForceState0 set. LateUpdate then adds up the elapsed time and, once more than 0.2 seconds pass,
 * clears the flag and renders again. Exit, release, release-as-button and SetSelected each cancel
 * any pending delay before handing over to the base Button.
 */
using UnityEngine;

namespace Zalrarix.UI
{
	public class ScrollpaneButton : Button
	{
		[HideInInspector]
		public bool bDelayPointerEnterRender = true;
		float pointerEnterRenderDelay = 0f;
		bool bProcessingPointerEnterRenderDelay = false;

		public void LateUpdate()
		{
			if(bProcessingPointerEnterRenderDelay == true)
			{
				pointerEnterRenderDelay += Time.deltaTime;
				if(pointerEnterRenderDelay > 0.2f)
				{
					pointerEnterRenderDelay = 0f;
					bProcessingPointerEnterRenderDelay = false;
					bForceState0 = false;
					Render();
				}
			}
		}

		public override void OnZalrarixPointerEnter()
		{
			if(pressing == false) { return; }
			bool bWasAlreadyOver = over;
			over = true;
			ResetPointerEnterDelay();
			
			// A second enter while already over cancels a pending delay, because the reset above
			// has cleared it and this branch is skipped.
			if(bDelayPointerEnterRender == true && bWasAlreadyOver == false)
			{
				pointerEnterRenderDelay = 0f;
				bProcessingPointerEnterRenderDelay = true;
				bForceState0 = true;
			}
			Render();
			if(enterTarget != null && enterFunction.Length > 0)
			{
				if(enterArgument.Length > 0)
				{
					enterTarget.SendMessage (enterFunction, enterArgument, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					enterTarget.SendMessage (enterFunction, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public override void OnZalrarixPointerExit()
		{
			if(pressing == false) { return; }
			ResetPointerEnterDelay();
			base.OnZalrarixPointerExit();
		}

		public override void OnZalrarixPointerUp()
		{
			if(pressing == false) { return; }
			ResetPointerEnterDelay();
			base.OnZalrarixPointerUp();
		}

		public override void OnZalrarixPointerUpAsButton()
		{
			if(pressing == false) { return; }
			ResetPointerEnterDelay();
			base.OnZalrarixPointerUpAsButton();
		}

		public override void SetSelected(bool bValue)
		{
			ResetPointerEnterDelay();
			base.SetSelected(bValue);
		}

		void ResetPointerEnterDelay()
		{
			pointerEnterRenderDelay = 0f;
			bProcessingPointerEnterRenderDelay = false;
			bForceState0 = false;
		}
	}
}
