/*
 * Base for on-screen keyboards with a fade state: 0 closed, 1 fading in, 2 ready, 3 fading out.
 * Open starts state 1, and Update moves alpha by 2 per second, so each fade takes 0.5 seconds and
 * calls Render every frame. The fade-out ends in Enable(false), which resets state and alpha.
 * Subclasses override Render and EnableKeys.
 */
using UnityEngine;

namespace Zalrarix.UI
{
	public class TouchKeyboard : MonoBehaviour
	{
		[HideInInspector]
		public string text = "";
		protected float alpha;
		protected int state;
		protected bool bEnabled = true;
		[HideInInspector]
		public bool bPressedEnter = false;

		bool bPressedEnterPrevious = false;

		public virtual void Enable(bool bValue, int index = -1)
		{
			bEnabled = bValue;
			if(bEnabled == false)
			{
				state = 0;
				alpha = 0f;
			}
		}

		public virtual void OnInitComplete()
		{
			Render();
			Enable(false);
		}

		public virtual void Update()
		{
			// bPressedEnter lasts one frame: once an Update has seen it true, the next Update
			// clears it.
			if(bPressedEnterPrevious == true)
			{
				bPressedEnter = false;
			}
			bPressedEnterPrevious = bPressedEnter;

			if(bEnabled == false) { return; }
			
			if(state == 1)
			{
				alpha += Time.deltaTime * 2f;
				if(alpha >= 1f)
				{
					alpha = 1f;
					state++;
				}
				Render();
			}
			if(state == 3)
			{
				alpha -= Time.deltaTime * 2f;
				if(alpha <= 0f)
				{
					alpha = 0f;
					Enable(false);
				}
				Render();
			}
		}

		protected virtual void Render()
		{

		}

		public virtual void Open()
		{
			state = 1;
			Enable(true, 0);
		}

		public virtual void Close()
		{
			if(bEnabled == false) { return; }
			state = 3;
		}

		public virtual bool IsReady()
		{
			return state == 2;
		}

		public virtual bool IsClosingOrClosed()
		{
			return state == 0 || state == 3;
		}

		public bool GetEnabled()
		{
			return bEnabled;
		}

		public virtual void EnableKeys(bool bValue)
		{

		}
	}
}
