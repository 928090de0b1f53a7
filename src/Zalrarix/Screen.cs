using UnityEngine;

namespace Zalrarix
{
	public static class Screen
	{
		// Size in units that the layouts are made for
		public static Vector2 defaultSize = Vector2.zero;
		
		// Parts of the screen outside the safe area, in units
		public static float safeAreaOffsetTop = 0;
		public static float safeAreaOffsetLeft = 0;
		public static float safeAreaOffsetRight = 0;
		public static float safeAreaOffsetBottom = 0;
		
		public static int width { get { return UnityEngine.Screen.width; } }
		public static int height { get { return UnityEngine.Screen.height; } }
		
		public static void CalculateSafeAreaOffsetsInUnits()
		{
			Rect safeArea = UnityEngine.Screen.safeArea;
			float unitsPerPixel = GetUnitsPerPixel();
			
			safeAreaOffsetLeft = safeArea.xMin * unitsPerPixel;
			safeAreaOffsetBottom = safeArea.yMin * unitsPerPixel;
			safeAreaOffsetRight = (width - safeArea.xMax) * unitsPerPixel;
			safeAreaOffsetTop = (height - safeArea.yMax) * unitsPerPixel;
		}
		
		// Screen ratio (width / height) as a part of the default ratio, 1 when they match; bInverse compares height / width instead
		public static float GetScreenRatioPercentOfDefaultRatio(bool bInverse)
		{
			float ratio = ((float)width / height) / (defaultSize.x / defaultSize.y);
			
			return bInverse ? 1.0f / ratio : ratio;
		}
		
		// The shorter side of the screen shows the shorter side of defaultSize
		private static float GetUnitsPerPixel()
		{
			return UnityEngine.Mathf.Min(defaultSize.x, defaultSize.y) / UnityEngine.Mathf.Min(width, height);
		}
	}
}
