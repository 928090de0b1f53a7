/*
 * Stretches a list item to 95% of its container's width and stacks it downward by index below a
 * top gap.
 */
using UnityEngine;

namespace TALLELOR.Data
{
  public static class Layout
  {
    //Padding between items
    public static float         spacing       = 50;

    public static void SetAlignedPosition(RectTransform content, RectTransform item, float spacing, int index, float divisor)
    {
      float width                   = content.sizeDelta.x * 0.95f;

      RectTransform offsetItem      = item.transform as RectTransform;
      offsetItem.sizeDelta          = new Vector2(width, offsetItem.sizeDelta.y);

      // The spacing parameter hides the static field of the same name. Example: item height 100,
      // divisor 2, index 3, spacing 50 gives y = -(100/2)*3 - 50 = -200.
      offsetItem.anchoredPosition   = new Vector2(0, -(offsetItem.rect.size.y / divisor) * index - spacing);
    }
  }
}
