/*
 * Extension methods that read or set a renderer's colour through the first of three shader colour
 * properties that its material exposes.
 */
using UnityEngine;

namespace Zalrarix
{
	public static class RendererExtensions
	{
		private static string[] properties = new string[] { "_Color", "_FaceColor", "_TintColor" };
		
		/// <summary>
		/// Unlike the other two methods, this changes alpha on every matching property, not just
		/// the first match.
		/// </summary>
		public static void SetMaterialAlpha(this Renderer renderer, float value)
		{
			for (int i = 0; i < properties.Length; i++)
			{
				// Renderer.material gives this renderer its own material instance, so shared
				// materials are left as they are.
				if (renderer.material.HasProperty(properties[i]))
				{
					Color color = renderer.material.GetColor(properties[i]);
					color.a = value;
					renderer.material.SetColor(properties[i], color);
				}
			}
		}
		
		public static void SetMaterialColor(this Renderer renderer, Color color)
		{
			for (int i = 0; i < properties.Length; i++)
			{
				if (renderer.material.HasProperty(properties[i]))
				{
					renderer.material.SetColor(properties[i], color);
					break;
				}
			}
		}
		
		public static Color GetMaterialColor(this Renderer renderer)
		{
			for (int i = 0; i < properties.Length; i++)
			{
				if (renderer.material.HasProperty(properties[i]))
				{
					return renderer.material.GetColor(properties[i]);
				}
			}
			// White, fully opaque, returned when the material has none of the properties.
			return new Color(1, 1, 1, 1);
		}
	}
}
