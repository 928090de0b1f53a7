// Stand-in of the engine's UI components and the TMPro add-on, written for this project: plain
// state (text, colour, fill amount, sprite) that the player's `dump` prints. Text bounds are a
// plain estimate from the text's lines and the font size, as no font is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public int sortingOrder { get; set; }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract partial class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        /// <summary>
        /// Gets the RectTransform through AddComponent, unlike Unity, which returns the object's
        /// own transform as a RectTransform.
        /// </summary>
        public RectTransform rectTransform { get { return (RectTransform)gameObject.AddComponent(typeof(RectTransform)); } }
    }
    public abstract partial class MaskableGraphic : Graphic { }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public Type type { get; set; }
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
    }
    public partial class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
    public partial class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }
    public partial class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
    public partial class Slider : Selectable
    {
        float v;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float value { get { return v; } set { v = Mathf.Clamp(value, minValue, maxValue); } }
        public float normalizedValue
        {
            get { return maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }
    public partial class AspectRatioFitter : Behaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }
}

namespace TMPro
{
    using UnityEngine;

    public abstract partial class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        string textValue = "";
        public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
        public float fontSize { get; set; } = 36f;
        public bool enableWordWrapping { get; set; } = true;
        /// <summary>An estimate: a line of fontSize * 1.2 per text line (lines wrap at the rect's width), half a font size per character.</summary>
        public Bounds textBounds
        {
            get
            {
                if (string.IsNullOrEmpty(textValue)) return new Bounds(Vector3.zero, Vector3.zero);
                float charWidth = fontSize * 0.5f;
                float width = transform is RectTransform rt ? rt.sizeDelta.x : 0f;
                int lines = 0; float widest = 0;
                foreach (string line in textValue.Split('\n'))
                {
                    float w = line.Length * charWidth;
                    int wraps = enableWordWrapping && width > charWidth ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
                    lines += wraps;
                    widest = Math.Max(widest, wraps > 1 ? width : w);
                }
                return new Bounds(Vector3.zero, new Vector3(widest, lines * fontSize * 1.2f, 0));
            }
        }
        /// <summary>
        /// An empty body, so no mesh is built; TextMeshPro regenerates the text geometry at once.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
        public void SetText(string value) { text = value; }
    }
    public partial class TextMeshProUGUI : TMP_Text { }
    public partial class TextMeshPro : TMP_Text { }

    public partial class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text { get; set; } = "";
        public int characterLimit { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
    }
}
