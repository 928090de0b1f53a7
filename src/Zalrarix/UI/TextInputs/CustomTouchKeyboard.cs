/*
 * Drives a text field drawn by a child TextMeshPro, with optional Cursor and Label children found
 * in Awake. A pointer down passes the field to the input manager's SetInput, and OnFocusIn clears
 * the text. Every text change runs Render, which masks passwords, shows defaultString when the
 * text is empty, trims the shown text to maxTextWidth and places the cursor after it. LateUpdate
 * blinks the cursor while the field is focused.
 */
using UnityEngine;
using TMPro;

namespace Zalrarix.UI.TextInputs
{
	public class CustomTouchKeyboard : MonoBehaviour
	{
		public string defaultString = "";
		public int maxCharacters = 100;
		public Color defaultColor = new Color(1f, 1f, 1f, 1f);
		Color mainColor = new Color(1f, 1f, 1f, 1f);
		string _text = "";
		[HideInInspector]
		public bool bShowLabel = true;
		public bool bPassword;
		string strEmpty = "";
		string strStar = "*";
		string strSpace = " ";
		[HideInInspector]
		public float maxTextWidth;
		[HideInInspector]
		public TextMeshPro textMesh;
		[HideInInspector]
		public Renderer textMeshRenderer;
		[HideInInspector]
		public Renderer cursor;
		float cursorTime;
		float cursorWidth;
		[HideInInspector]
		public Renderer label;
		[HideInInspector]
		public bool bFocused;
		[HideInInspector]
		public float spaceMultiplier = -1f;
		public bool bFocusOnPointerDown = true;
        char charSpace;

		public string text
		{
			get
			{
				return _text;
			}
			
			set
			{
				_text = value;
				if(maxCharacters > 0)
				{
					if(_text.Length > maxCharacters)
					{
						// A maxCharacters of 0 or less means no limit; longer text is cut from the
						// end.
						_text = _text.Substring(0, maxCharacters);
					}
				}
				Render();						
			}
		}

		public void Awake()
		{
			textMesh = transform.Find("TextMeshPro").GetComponent<TextMeshPro>();
			textMeshRenderer = textMesh.GetComponent<Renderer>();
            charSpace = System.Convert.ToChar(this.strSpace);
			// The usable width is twice the text mesh's local x distance from the origin: a local
			// x of -1.5 gives 3.
			maxTextWidth = Mathf.Abs(textMesh.transform.localPosition.x) * 2f;
			Transform _cursor = transform.Find("Cursor");
			if(_cursor != null)
			{
				cursor = _cursor.GetComponent<Renderer>();
				if(cursor != null)
				{
					cursorWidth = cursor.bounds.size.x;
					cursor.SetMaterialColor(textMesh.color);
					cursor.enabled = false;
				}
			}
			Transform _label = transform.Find("Label");
			if(_label != null)
			{
				label = _label.GetComponent<Renderer>();
				label.enabled = false;
			}
			mainColor = textMesh.color;
			this.Render();
		}
		
		public void OnZalrarixPointerDown()
		{
			if(bFocusOnPointerDown == true)
			{
				Zalrarix.TextInputManagers.CustomTouchKeyboard.Instance().SetInput(this);
			}
		}

		public void OnFocusIn()
		{
			bFocused = true;
			text = this.strEmpty;
		}

		public void OnFocusOut()
		{
			bFocused = false;
			Render();
		}

		public void LateUpdate()
		{
			if(bFocused == false) { return; }
			if(cursor != null)
			{
				cursorTime += Time.deltaTime;
				// Render resets cursorTime and shows the cursor, so each change restarts the 0.3
				// second blink.
				if(cursorTime > 0.3f)
				{
					cursorTime = 0f;
					cursor.enabled = !cursor.enabled;
				}
			}
		}

		public void Render ()
		{
			string _text = this.text;
			// An unfocused field whose text equals defaultString is shown unmasked; otherwise
			// every character becomes a star.
			if(bPassword == true && (bFocused == true || _text != this.defaultString))
			{
				_text = strEmpty;
				while(_text.Length < this.text.Length)
				{
					_text = _text + strStar;
				}
			}

			textMesh.text = _text;
			if(_text.Length == 0)
			{
				textMesh.text = this.defaultString;
			}
			else
			{
				textMesh.text = _text;
			}
			
			if(label != null)
			{
				label.enabled = ((_text.Length == 0) && (bShowLabel == true));
			}

			float width = GetRealTextWidth();

			// Each pass removes one character: the first while focused, so the end near the cursor
			// stays visible, and the last otherwise. With focus, abcd becomes bcd. The loop ends
			// once the width fits or the text is empty, whose width is 0.
			while(width > maxTextWidth)
			{
				int i = 0;
				if(bFocused == true)
				{
					i = 1;
				}

				int j = textMesh.text.Length - 1;
				if(j < 0) { j = 0; }
				if(j <= i) { j = i; }
				textMesh.text = textMesh.text.Substring(i, j);
				
				width = GetRealTextWidth();
			}

			if(_text.Length > 0)
			{
				textMesh.color = mainColor;
			}
			else
			{
				textMesh.color = defaultColor;
			}
			
			if(cursor != null)
			{
				cursorTime = 0f;
				cursor.enabled = bFocused;
				float x = textMesh.transform.position.x;

                // The left edge of the rendered glyphs anchors the cursor only when the shown text
                // has a non-space character; otherwise the text mesh position is used.
                if (textMesh.text.Length > 0)
                {
                    bool bNonSpace = false;
                    for (int i = 0; i < textMesh.text.Length; i++)
                    {
                        if (textMesh.text[i] != charSpace)
                        {
                            bNonSpace = true;
                            break;
                        }
                    }
                    if (bNonSpace == true)
                    {
                        x = textMeshRenderer.bounds.min.x;
                    }
                }

				x = x + (cursorWidth * 0.5f);
				// While the text is empty the default string is shown, but the cursor stays at the
				// start rather than after it.
				if(this.text.Length > 0)
				{
					x += width;
				}
				cursor.transform.position = new Vector3(x, cursor.transform.position.y, cursor.transform.position.z);
			}
		}

		float GetRealTextWidth()
		{
			float width = 0f;
			if(this.textMesh.text.Length > 0)
			{
				this.textMesh.ForceMeshUpdate();
				width = textMeshRenderer.bounds.size.x;
				// Trailing spaces are added by hand at spaceMultiplier each, scaled by the mesh's
				// world x scale.
				if(textMesh.text[textMesh.text.Length - 1] == charSpace)
				{
					int count = 0;
					for(int i = textMesh.text.Length - 1; i >= 0; i--)
					{
						if(textMesh.text[i] != charSpace)
						{
							break;
						}
						count++;
					}
                    // A negative spaceMultiplier is computed once from the font size: a size of 36
                    // gives 20 * 36 / 1024 ≈ 0.70.
                    if (spaceMultiplier < 0f)
                    {
                        spaceMultiplier = 20f * (textMesh.fontSize / 1024f);
                    }
					width = width + (count *  spaceMultiplier * textMesh.transform.lossyScale.x);
				}
			}
			return width;
		}
	}
}
