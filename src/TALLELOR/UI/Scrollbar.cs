/*
 * Builds a scrollbar from child objects named Background and Slider. Init sizes the slider thumb
 * from the scrollpane's page size, limits its travel to the track and links it to the scrollpane.
 * Each LateUpdate steps the Slider by hand, so the thumb and the scrollpane stay in sync in that
 * order. It then shrinks and shifts the thumb's background while the scrollpane is pulled past its
 * ends. When the thumb has a BoxCollider, a tinting Button is added that sends OnPointerDown to
 * the Slider.
 */
using Zalrarix;
using Zalrarix.UI;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

namespace TALLELOR.UI
{
    public class Scrollbar : MonoBehaviour
    {
        public enum Type
        {
            Vertical,
            Horizontal
        }

        private Scrollpane scrollpane;
        private Slider slider;
        private Transform sliderBackground;

        private Vector3 sliderBackgroundDefaultScale = Vector3.zero;
        private Type type;

        public void Init(Camera camera, Scrollpane _scrollpane, Type _type)
        {
            scrollpane = _scrollpane;
            type = _type;

            var tBkg = transform.Find("Background");
            slider = transform.Find("Slider").gameObject.AddComponent<Slider>();

            float sliderSizePercent = 0;

            var col = slider.GetComponent<BoxCollider>();
           
            if (type == Type.Horizontal)
            {
                if (scrollpane.GetEnableDrag())
                {
                    // The thumb length is pageSize divided by pageSize plus smoothLength,
                    // multiplied by the track length. For example, 4, 12 and a track of 2 give
                    // 4/16*2 = 0.5. When drag is disabled the length stays 0.
                    sliderSizePercent = (scrollpane.pageSize / (scrollpane.pageSize + scrollpane.smoothLength)) * tBkg.localScale.x;
                }
                sliderBackground = slider.transform.Find("Background");
                sliderBackground.localScale = new Vector3(sliderSizePercent, sliderBackground.localScale.y, sliderBackground.localScale.z);
                // Kept as the full thumb size that LateUpdate shrinks from.
                sliderBackgroundDefaultScale = sliderBackground.localScale;

                
                if (col != null)
                {
                    // The collider's length along the axis matches the thumb, and its depth is
                    // zero.
                    col.size = new Vector3(sliderBackground.localScale.x, col.size.y, 0);
                }

                // The thumb can travel the track length minus its own length. For example, a track
                // of 2 and a thumb of 0.5 leave 1.5, centred on the Slider's start position.
                float sliderCanSlideLength = tBkg.localScale.x - sliderBackground.localScale.x;
                // Passing true makes the Slider skip its own LateUpdate, because this class calls
                // ManualUpdate instead.
                slider.Init(camera, Slider.Axis.Horizontal, sliderCanSlideLength, true);
                slider.SetScrollpane(scrollpane);
            }
            else
            {
                if (scrollpane.GetEnableDrag())
                {
                    sliderSizePercent = (scrollpane.pageSize / (scrollpane.pageSize + scrollpane.smoothLength)) * tBkg.localScale.y;
                }
                sliderBackground = slider.transform.Find("Background");
                sliderBackground.localScale = new Vector3(sliderBackground.localScale.x, sliderSizePercent, sliderBackground.localScale.z);
                sliderBackgroundDefaultScale = sliderBackground.localScale;
            
                if (col != null)
                {
                    col.size = new Vector3(col.size.x, sliderBackground.localScale.y, 0);
                }

                float sliderCanSlideLength = tBkg.localScale.y - sliderBackground.localScale.y;
                slider.Init(camera, Slider.Axis.Vertical, sliderCanSlideLength, true);
                slider.SetScrollpane(scrollpane);
            }
            
            if (col)
            {
                // Presses now arrive through this Button's down message. Because button is set,
                // Slider.OnZalrarixPointerDown ignores direct pointer events.
                Button btn = slider.gameObject.AddComponent<Button>();

                btn.unselectOnPointerUp = true;
                btn.SetType(Button.Type.Tint);
                btn.downTarget = slider.gameObject;
                btn.downFunction = "OnPointerDown";
                slider.button = btn;
            }
        }

        public void LateUpdate()
        {
            // While the thumb is hidden, all work is skipped, so the scrollpane is neither read
            // nor driven.
            if (!slider.gameObject.activeInHierarchy)
            {
                return;
            }

            slider.ManualUpdate();

            float bkgLength, overflow, sizeDelta, localPositionOffset;
            if (type == Type.Horizontal)
            {
                // The amount that can shrink is thumb length minus thumb thickness. For example, a
                // thumb of 0.5 by 0.1 with overflow -0.5 gives sizeDelta 0.2, a length of 0.3 and
                // an offset of -0.1.
                bkgLength = sliderBackgroundDefaultScale.x - sliderBackgroundDefaultScale.y;
                overflow = scrollpane.GetOverflowPercent();
                sizeDelta = Mathf.Abs(overflow) * bkgLength;
                sliderBackground.localScale =
                    new Vector3(sliderBackgroundDefaultScale.x - sizeDelta, sliderBackgroundDefaultScale.y, sliderBackgroundDefaultScale.z);

                localPositionOffset = (sliderBackgroundDefaultScale.x - sliderBackground.localScale.x) * 0.5f;
                // Shifting by half the lost length toward the overflow's sign keeps that end of a
                // unit-sized background where it was; in the example above, the end at -0.25 stays
                // put.
                sliderBackground.localPosition = new Vector3(localPositionOffset * Mathf.Sign(overflow), 0, 0);
            }
            else
            {
                bkgLength = sliderBackgroundDefaultScale.y - sliderBackgroundDefaultScale.x;
                overflow = scrollpane.GetOverflowPercent();
                sizeDelta = Mathf.Abs(overflow) * bkgLength;
                sliderBackground.localScale =
                    new Vector3(sliderBackgroundDefaultScale.x, sliderBackgroundDefaultScale.y - sizeDelta, sliderBackgroundDefaultScale.z);

                localPositionOffset = (sliderBackgroundDefaultScale.y - sliderBackground.localScale.y) * 0.5f;
                sliderBackground.localPosition = new Vector3(0, localPositionOffset * Mathf.Sign(overflow), 0);
            }
        }

        void OnDestroy()
        {
            // Only the Slider component is destroyed; its transform is kept and moved back to the
            // centre.
            Transform tSlider = slider.transform;
            Destroy(slider);
            tSlider.localPosition = Vector3.zero;
        }

        public void Reset()
        {
            // Disabling the component stops LateUpdate, and the thumb returns to local zero at
            // scale one.
            enabled = false;
            slider.transform.localPosition = Vector3.zero;
            slider.transform.localScale = Vector3.one;
        }

        public Slider GetSlider()
        {
            return slider;
        }
    }
}
