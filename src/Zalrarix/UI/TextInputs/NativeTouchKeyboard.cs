/*
 * Drives a text field whose child TextMesh holds either a world-space TextMeshPro or a UGUI
 * TextMeshProUGUI, with a Cursor child that may be a Renderer or an Image; each method checks
 * which one exists. A pointer release passes the field to the input manager's SetInput, and
 * OnFocusIn clears the text. Render masks, trims and colours the shown text. LateUpdate places and
 * blinks the cursor every frame, using widths measured through SetTextmeshText.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zalrarix.UI.TextInputs
{
	public class NativeTouchKeyboard : MonoBehaviour
	{
		public string defaultString = "";
		public Color defaultColor = new Color(1f, 1f, 1f, 1f);
		public int maxCharacters = 0;
		public bool password = false;
		public string fontTag = "";
		public TouchScreenKeyboardType touchScreenKeyboardType = TouchScreenKeyboardType.Default;
		/// <summary>
		/// Width of one space, measured in Awake and added for each trailing space by
		/// GetRealTextWidth.
		/// </summary>
		float _spaceWidth = 0f;
		/// <summary>
		/// Maximum shown text width; a value of 0 turns trimming off in Render.
		/// </summary>
		float _width = 0f;
		[HideInInspector]
		public Color mainColor;
		string _text = "";
		TextMeshPro _textMesh;
		TextMeshProUGUI _textMeshUGUI;
		Transform _cursor;
		Renderer _cursorRenderer;
		Image _cursorImage;
		float _cursorTime = 0f;
		Vector3 _cursorDefaultPosition = Vector3.zero;
		bool _focused;
		string strEmpty = "";
		string strStar = "*";
		string textMeshText = "";
        char charSpace;

		public TextMeshPro textMesh
		{
			get
			{
				return _textMesh;
			}
			
			set
			{
				
			}
		}

		public TextMeshProUGUI textMeshUGUI
		{
			get
			{
				return _textMeshUGUI;
			}
			
			set
			{
				
			}
		}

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
						_text = _text.Substring(0, maxCharacters);
					}
				}
				this.Render();
			}
		}

		public void Awake()
		{
			Transform textMeshTransform = transform.Find("TextMesh");
			_textMesh = textMeshTransform.GetComponent<TextMeshPro>();
			_textMeshUGUI = textMeshTransform.GetComponent<TextMeshProUGUI>();
			
			if(_textMesh)
			{
				_width = Mathf.Abs(textMesh.transform.localPosition.x);
			}
			else
			if(_textMeshUGUI)
			{
				_width = Mathf.Abs(_textMeshUGUI.transform.localPosition.x);
			}

			_width *= 2f;
			_cursor = transform.Find("Cursor");
			if(_cursor)
			{
				_cursorRenderer = _cursor.GetComponent<Renderer>();
				if(_cursorRenderer)
				{
					_cursorRenderer.enabled = false;
				}
				_cursorImage = _cursor.GetComponent<Image>();
				if(_cursorImage)
				{
					_cursorImage.enabled = false;
				}
				_cursorDefaultPosition = _cursor.transform.localPosition;
			}
			if(_textMesh)
			{
				mainColor = _textMesh.color;
			}
			else
			if(_textMeshUGUI)
			{
				mainColor = _textMeshUGUI.color;
			}
			
			// A space is measured as the width gained by putting one between two letters, minus
			// the width of a lone space. With aa at 2.0, a a at 2.5 and a lone space at 0, the
			// space counts 0.5. A negative result becomes 0.
			SetTextmeshText("aa");
			float _aWidth = GetTextMeshBoundsWidth();

			SetTextmeshText("a a");
			_spaceWidth = GetTextMeshBoundsWidth() - _aWidth;

			SetTextmeshText(" ");
			_spaceWidth = _spaceWidth - GetTextMeshBoundsWidth();
			if(_spaceWidth < 0f)
			{
				_spaceWidth = 0f;
			}

            charSpace = System.Convert.ToChar(" ");
			this.Render();
		}

		public void OnZalrarixPointerUpAsButton()
		{
			TextInputManagers.NativeTouchKeyboard.Instance().SetInput(this);
		}

		public void OnFocusIn()
		{
			_focused = true;
			text = this.strEmpty;
		}

		public void OnFocusOut()
		{
			_focused = false;
			Render();
		}

		public void LateUpdate()
		{
			if(_focused == false) { return; }
			if(_cursor != null)
			{
				float x = 0f;
				if(textMesh)
				{
					x = textMesh.transform.localPosition.x;
				}
				else
				if(textMeshUGUI)
				{
					x = textMeshUGUI.transform.localPosition.x;
				}
				
				if(_cursorRenderer)
				{
					x += _cursorRenderer.bounds.size.x * 0.5f;
				}
				if(_cursorImage)
				{
					x += _cursorImage.rectTransform.sizeDelta.x * 0.5f;
				}
				// A text mesh at local x 0 is taken as centred, so the cursor start moves left by
				// half the text width.
				if(IsTextMeshCentered() == true)
				{
					x = x - (GetTextMeshBoundsWidth() * 0.5f);
				}
				// With empty text the cursor stays at the start rather than after the default
				// string.
				if(this.text.Length > 0)
				{
					x += GetRealTextWidth();
				}
				_cursor.transform.localPosition = new Vector3(x,  _cursorDefaultPosition.y, _cursorDefaultPosition.z);
				_cursorTime += Time.deltaTime;
				if(_cursorTime > 0.3f)
				{
					_cursorTime = 0f;
					if(_cursorRenderer)
					{
						_cursorRenderer.enabled = !_cursorRenderer.enabled;
					}
					if(_cursorImage)
					{
						_cursorImage.enabled = !_cursorImage.enabled;
					}
				}
			}
		}

		public void Render ()
		{
			string text = this.text;
			// The text stays readable only when the field is unfocused and the text equals
			// defaultString; otherwise each character becomes a star.
			if(password == true && (_focused == true || text != this.defaultString))
			{
				text = strEmpty;
				while(text.Length < this.text.Length)
				{
					text = text + strStar;
				}
			}
			SetTextmeshText(text);

			// Each pass drops one character, the first while focused and the last otherwise, until
			// the width fits. A single remaining character is cleared to empty, and that ends the
			// loop.
			while(_width > 0.0001f && GetRealTextWidth() > _width)
			{
				int len = textMeshText.Length - 1;
				if(len > 0)
				{
					if(_focused == true)
					{
						SetTextmeshText(textMeshText.Substring(1, len));
					}
					else
					{
						SetTextmeshText(textMeshText.Substring(0, len));
					}
				}
				else
				{
					SetTextmeshText(strEmpty);
				}
			}

			// defaultString is placed after trimming, so it is never cut.
			if(this.text.Length == 0)
			{
				SetTextmeshText(this.defaultString);
			}

			if(this.text.Length > 0)
			{
				if(_textMesh)
				{
					_textMesh.color = mainColor;
				}
				else
				if(_textMeshUGUI)
				{
					_textMeshUGUI.color = mainColor;
				}
			}
			else
			{
				if(_textMesh)
				{
					_textMesh.color = defaultColor;
				}
				else
				if(_textMeshUGUI)
				{
					_textMeshUGUI.color = defaultColor;
				}
			}
			
			_cursorTime = 0f;
			if(_cursorRenderer)
			{
				_cursorRenderer.enabled = _focused;
			}
			if(_cursorImage)
			{
				_cursorImage.enabled = _focused;
			}
		}

		public void SetDefaultString(string value)
		{
			defaultString = value;
			Render();
		}

		void SetTextmeshText(string value)
		{
			// textMeshText keeps the text without fontTag, so trimming and the trailing-space
			// count see only the shown characters.
			textMeshText = value;
			if(fontTag.Length > 0)
			{
				if(_textMesh)
				{
					_textMesh.text = fontTag + textMeshText;
				}
				else
				if(_textMeshUGUI)
				{
					_textMeshUGUI.text = fontTag + textMeshText;
				}
			}
			else
			{
				if(_textMesh)
				{
					_textMesh.text = textMeshText;
				}
				else
				if(_textMeshUGUI)
				{
					_textMeshUGUI.text = textMeshText;
				}
			}
			// ForceMeshUpdate makes textBounds reflect the new text at once, which the measuring
			// in Awake and Render relies on.
			if(_textMesh)
			{
				_textMesh.ForceMeshUpdate();
			}
			else
			if(_textMeshUGUI)
			{
				_textMeshUGUI.ForceMeshUpdate();
			}
		}

		bool IsTextMeshCentered()
		{
			if(_textMesh)
			{
				return Mathf.Abs(_textMesh.transform.localPosition.x) <= 0.0001f;
			}
			else
			if(_textMeshUGUI)
			{
				return Mathf.Abs(_textMeshUGUI.transform.localPosition.x) <= 0.0001f;
			}
			// With neither text component present, the mesh counts as centred.
			return true;
		}

		float GetTextMeshBoundsWidth()
		{
			float f = 0f;
			if(_textMesh)
			{
				f = _textMesh.textBounds.size.x;
			}
			else
			if(_textMeshUGUI)
			{
				f = _textMeshUGUI.textBounds.size.x;
			}
			// Widths at or below 0.0001, negative bounds included, count as 0.
			if(f <= 0.0001f)
			{
				f = 0f;
			}
			return f;
		}

		float GetRealTextWidth()
		{
			float width = GetTextMeshBoundsWidth();
			if(textMeshText.Length > 0)
			{
				int i = textMeshText.Length - 1;
				float w = _spaceWidth;
				while(i >= 0)
				{
					if(textMeshText[i] != charSpace)
					{
						break;
					}
					width = width + w;
					i--;
				}
			}
			return width;
		}

		public void SetInputWidth(float value)
		{
			
			// Negative widths clamp to 0, which turns trimming off.
			if(value < 0f)
			{
				value = 0f;
			}
			this._width = value;
		}

		public float GetInputWidth()
		{
			return this._width;
		}
	}
}
