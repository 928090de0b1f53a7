using UnityEngine;

namespace Zalrarix
{
	public class TimeAnimation : MonoBehaviour
	{
		public delegate void AnimationUpdateDelegate();
		public delegate void AnimationCompleteDelegate();
		public delegate void SetDirectionDelegate();
		
		public AnimationUpdateDelegate AnimationUpdateCallback;
		public AnimationCompleteDelegate AnimationCompleteCallback;
		public SetDirectionDelegate SetDirectionCallback;
		
		// Runs on unscaled time, so the animation goes on while time is scaled
		public bool bUseUnscaledDeltaTime = false;
		
		float lengthInSeconds = 1.0f;
		float time = 0.0f;
		int direction = 0;
		bool bAnimating = false;
		
		public void Update()
		{
			if (!bAnimating)
			{
				return;
			}
			
			time = Mathf.Clamp(time + direction * (bUseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime), 0.0f, lengthInSeconds);
			
			// Direction 0 holds the time where it is and completes at once
			bool bComplete = (direction > 0 && time >= lengthInSeconds) || (direction < 0 && time <= 0.0f) || direction == 0;
			if (bComplete)
			{
				bAnimating = false;
			}
			
			if (AnimationUpdateCallback != null)
			{
				AnimationUpdateCallback();
			}
			
			if (bComplete && AnimationCompleteCallback != null)
			{
				AnimationCompleteCallback();
			}
		}
		
		// Keeps the normalized time, so a new length does not make the animation jump
		public void SetLengthInSeconds(float value)
		{
			time = GetNormalizedTime() * value;
			lengthInSeconds = value;
		}
		
		// Positive runs toward the end, negative toward the start; bInstant jumps there and completes at once
		public void SetDirection(int value, bool bInstant = false)
		{
			// The direction it already runs in, with the time at that end, changes nothing
			if (!bInstant && value != 0 && value == direction && time == (value > 0 ? lengthInSeconds : 0.0f))
			{
				return;
			}
			
			direction = value;
			
			if (SetDirectionCallback != null)
			{
				SetDirectionCallback();
			}
			
			bAnimating = true;
			if (bInstant)
			{
				time = (direction > 0) ? lengthInSeconds : ((direction < 0) ? 0.0f : time);
				Update();
			}
		}
		
		public int GetDirection() { return direction; }
		public float GetTime() { return time; }
		public float GetNormalizedTime() { return time / lengthInSeconds; }
		public bool IsAnimating() { return bAnimating; }
		
		// Where time lies in the slice from start to start + length: 0 before it, 1 after it
		public static float GetNormalizedTimeInTimeSlice(float time, float start, float length)
		{
			return Mathf.Clamp((time - start) / length, 0.0f, 1.0f);
		}
	}
}
