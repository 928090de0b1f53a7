/*
 * Routes keyboard text into one focused text field at a time, through two singletons.
 * CustomTouchKeyboard drives an in-game keyboard component and reads hardware keys itself.
 * NativeTouchKeyboard uses the platform touch-screen keyboard when it is supported and falls back
 * to IMGUI key events otherwise. Each keeps a cached text string as the working copy: every frame
 * it is merged from the keyboard or key input, trimmed to the field's character limit, then pushed
 * to the field and the keyboard. Callers register fields with SetInputs for Tab cycling and focus
 * one with SetInput, where null drops focus.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace Zalrarix.TextInputManagers
{
	/// <summary>
	/// Update handles Tab; LateUpdate handles typing, backspace, the limit and closing, in that
	/// order within a frame.
	/// </summary>
	public class CustomTouchKeyboard : MonoBehaviour
	{
		private string text = "";
		
		/// <summary>
		/// Fields visited by Tab, in list order; replaced as a whole by SetInputs.
		/// </summary>
		private List<Zalrarix.UI.TextInputs.CustomTouchKeyboard> inputs = new List<Zalrarix.UI.TextInputs.CustomTouchKeyboard>();
		private Zalrarix.UI.TextInputs.CustomTouchKeyboard input = null;

		/// <summary>
		/// When true, focus changes open and close the keyboard component, and a closing keyboard
		/// drops focus; when false, the keyboard is only kept in sync with the text.
		/// </summary>
		[HideInInspector]
		public bool bControlKeyboardState = true;

		private string strEmpty = "";

		[HideInInspector]
		public Zalrarix.UI.TouchKeyboard keyboard = null;

		[HideInInspector]
		public bool bFocusOutOnEnter = true;

		private bool bCapsLock = false;

		/// <summary>
		/// Return key-down flags for this and the previous LateUpdate, compared by
		/// GetReturnJustPressed.
		/// </summary>
		[HideInInspector]
		public bool bReturn = false;
		public bool bReturnPrevious = false;

		/// <summary>
		/// Backspace and carriage-return characters are stripped from typed and keyboard text so
		/// they never land in a field; backspace is applied as a deletion instead, and Return as a
		/// close signal.
		/// </summary>
		private string[] filters = new string[] { "\b", "\r" };

		public void Awake()
		{
		}

		/// <summary>
		/// Re-focusing the current field is a no-op, so the keyboard is not reopened and the text
		/// is not reloaded. Otherwise the old field gets OnFocusOut before the new one gets
		/// OnFocusIn, and the cache is loaded from the new field so editing continues from its
		/// contents.
		/// </summary>
		public void SetInput(Zalrarix.UI.TextInputs.CustomTouchKeyboard target)
		{
			if (target == null)
			{
				OnFocusOut();
				return;
			}

			//smart input focus enable
			if (input == target)
			{
				//already applied return
				return;
			}
			
			if (input)
			{
				input.OnFocusOut();
			}

			input = target;
			input.OnFocusIn();

			text = input.text;

			if (keyboard)
			{
				if (bControlKeyboardState)
				{
					keyboard.Open();
				}

				keyboard.text = text;
			}
		}
		
		public void SetInputs(List<Zalrarix.UI.TextInputs.CustomTouchKeyboard> value)
		{
			inputs.Clear();
			if (value != null)
			{
				inputs.AddRange(value);
			}
		}

		/// <summary>
		/// Tab moves focus to the next field, wrapping to the first. With fields [A, B, C] and B
		/// focused, index goes from 1 to 2 and C is focused; from C it goes to 3, wraps to 0, and A
		/// is focused. With nothing focused, the first field is chosen. A focused field that is not
		/// in the list leaves index at 0, which then steps to 1.
		/// </summary>
		public void Update()
		{
			if (inputs == null)
			{
				return;
			}

			if (inputs.Count == 0)
			{
				return;
			}

			if (UnityEngine.Input.GetKeyDown(KeyCode.Tab))
			{
				int index = 0;
				for (int i = 0; i < inputs.Count; i++)
				{
					if (inputs[i] == input)
					{
						index = i;
						break;
					}
				}

				if (input != null)
				{
					index++;
					
					if (index >= inputs.Count)
					{
						index = 0;
					}
					
					// One field in the list, or the next slot holds the same field: focus stays as
					// it is.
					if (inputs[index] == input)
					{
						return;
					}
					
					//turn focus off
					this.SetInput(null);
				}

				Zalrarix.UI.TextInputs.CustomTouchKeyboard newInput = inputs[index];
				
				// A null slot stops here, after focus has already been dropped.
				if (newInput == null)
				{
					return;
				}

				this.SetInput(newInput);
			}
		}

		public void LateUpdate()
		{
			// Recorded before the early return so the Return flags update every frame, even with
			// no field focused.
			bReturnPrevious = bReturn;
			bReturn = UnityEngine.Input.GetKeyDown(KeyCode.Return);

			if (input == null)
			{
				return;
			}

			bool bReceiveInput = true;
			bool bCapitalizeInput = false;
			bool bBackspace = false;

			if (UnityEngine.Input.GetKeyDown(KeyCode.Backspace))
			{
				bBackspace = true;
			}

			// Arrow keys and Tab suppress this frame's typed characters so they add no text.
			if (UnityEngine.Input.GetKeyDown(KeyCode.UpArrow) || UnityEngine.Input.GetKeyDown(KeyCode.DownArrow) || UnityEngine.Input.GetKeyDown(KeyCode.RightArrow) || UnityEngine.Input.GetKeyDown(KeyCode.LeftArrow) || UnityEngine.Input.GetKeyDown(KeyCode.Tab))
			{
				bReceiveInput = false;
			}

			if (UnityEngine.Input.GetKeyDown(KeyCode.CapsLock))
			{
				bCapsLock = !bCapsLock;
			}

			// Shift inverts Caps Lock: with Caps Lock off, Shift gives upper case; with Caps Lock
			// on, Shift gives lower case.
			if (UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift))
			{
				bCapitalizeInput = !bCapsLock;
			}
			else
			{
				bCapitalizeInput = bCapsLock;
			}

			//if keyboard text has changed then set input text
			if (keyboard)
			{
				// Keyboard edits are taken into the cache first, so keys typed below are appended
				// to what the keyboard shows.
				if (keyboard.text != text)
				{
					text = FilterText(keyboard.text);
				}
			}

			if (bReceiveInput && UnityEngine.Input.inputString.Length > 0)
			{
				string strNewChar = FilterText(UnityEngine.Input.inputString);

				// The whole input string is case-forced, so letters follow the caps state while
				// digits and symbols are unchanged.
				if (bCapitalizeInput)
				{
					strNewChar = strNewChar.ToUpper();
				}
				else
				{
					strNewChar = strNewChar.ToLower();
				}

				text += strNewChar;
			}

			// One trailing character is removed per Backspace press; on empty text nothing
			// happens.
			if (bBackspace)
			{
				if (text.Length > 0)
				{
					text = text.Substring(0, text.Length - 1);
				}
			}

			//max chars
			if (input.maxCharacters > 0)
			{
				// A limit of zero or less means no limit; otherwise extra characters are cut from
				// the end, so a limit of 5 turns "abcdefg" into "abcde".
				if (text.Length > input.maxCharacters)
				{
					text = text.Substring(0, input.maxCharacters);
				}
			}

			if (input != null)
			{
				// Written only on change, so the field is not reassigned every frame.
				if (input.text != text)
				{
					input.text = text;
				}
			}

			//if text has changed then set the keyboard text
			if (keyboard)
			{
				if (keyboard.text != text)
				{
					keyboard.text = text;
				}
			} 

			// Focus is dropped on Return when bFocusOutOnEnter is set, when a managed keyboard is
			// closing or closed, or when the keyboard reports its own Enter press.
			bool bClose = false;

			if (bReturn && bFocusOutOnEnter)
			{
				bClose = true;
			}

			if (keyboard)
			{
				//close
				if (bControlKeyboardState && keyboard.IsClosingOrClosed())
				{
					bClose = true;
				}
				else if (keyboard.bPressedEnter && bFocusOutOnEnter)
				{
					bClose = true;
				}
			}

			if (bClose)
			{
				Instance().SetInput(null);
			}
		}

		/// <summary>
		/// Notifies the field, closes the keyboard only when this manager controls its state, then
		/// clears focus; the cache is left as is and reloaded by the next SetInput.
		/// </summary>
		private void OnFocusOut()
		{
			if (input)
			{
				input.OnFocusOut();
			}

			if (keyboard != null)
			{
				if (bControlKeyboardState)
				{
					keyboard.Close();
				}
			}

			input = null;
		}

		private string FilterText(string value)
		{
			for (int i = 0; i < filters.Length; i++)
			{
				value = value.Replace(filters[i], strEmpty);
			}
			return value;
		}

		/// <summary>
		/// True for a hardware Return press that was not already flagged in the previous
		/// LateUpdate, or whenever the keyboard component reports Enter.
		/// </summary>
		public bool GetReturnJustPressed()
		{
			if (bReturn && !bReturnPrevious)
			{
				return true;
			}
			if (keyboard!=null)
				if (keyboard.bPressedEnter)
				{
					return true;
				}
			return false;
		}

		private static CustomTouchKeyboard instance;
		/// <summary>
		/// Created on first use as a new GameObject carrying this component; later calls return the
		/// same object.
		/// </summary>
		public static CustomTouchKeyboard Instance()
		{
			if (instance == null)
			{
				instance = new GameObject ("Zalrarix.TextInputManagers.CustomTouchKeyboard").AddComponent<CustomTouchKeyboard>();
			}
			return instance;
		}

	}


	/// <summary>
	/// Focus and text flow through the same working copy as in CustomTouchKeyboard, but desktop
	/// typing is collected from OnGUI key events and applied in LateUpdate.
	/// </summary>
	public class NativeTouchKeyboard : MonoBehaviour
	{
		private string text = "";

		/// <summary>
		/// Receives a SendMessage naming focusChangeCallbackFunction each time focus is set or
		/// dropped; an empty function name sends nothing.
		/// </summary>
		[HideInInspector]
		public GameObject focusChangeCallbackTarget = null;

		[HideInInspector]
		public string focusChangeCallbackFunction = "";

		private List<Zalrarix.UI.TextInputs.NativeTouchKeyboard> inputs = new List<Zalrarix.UI.TextInputs.NativeTouchKeyboard>();
		private Zalrarix.UI.TextInputs.NativeTouchKeyboard input = null;
		private bool clickOffFocusOutOnTouchKeyboard = false;
		
		/// <summary>
		/// True from focusing until the keyboard reports done or Return is pressed; OnGUI drops
		/// focus once it turns false.
		/// </summary>
		private bool showingKeyboard = false;

		/// <summary>
		/// Set by OnGUI on a character key event and consumed by the next LateUpdate, which appends
		/// Input.inputString and clears the flag.
		/// </summary>
		private bool receiveInputString = false;
		private bool capitalizeInputString = false;
		private bool capsLock = false;

		[HideInInspector]
		public bool bHideInput = false;

		private TouchScreenKeyboard keyboard = null;

		/// <summary>
		/// When set, pointer input is disabled while a field is focused, a pointer press drops
		/// focus, and SetInput(null) always unfocuses.
		/// </summary>
		[HideInInspector]
		public bool bAutoTogglePointersEnabled = false;

		public void Awake()
		{
			TouchScreenKeyboard.hideInput = false;
		}

		/// <summary>
		/// On touch devices SetInput(null) leaves focus alone unless one of the checked flags is
		/// set, so the native keyboard keeps the field until it closes itself.
		/// </summary>
		public void SetInput(Zalrarix.UI.TextInputs.NativeTouchKeyboard target)
		{
			if (target == null)
			{
				if (bAutoTogglePointersEnabled || (clickOffFocusOutOnTouchKeyboard == true) || (TouchScreenKeyboardSupported() == false))
				{
					OnFocusOut();
				}
				return;
			}
			
			//smart input focus enable
			if (input == target)
			{
				//already applied return
				return;
			}

			// Defaulting to the target's own type means a first focus never counts as a type
			// change. The keyboard is reopened if there is none, if it is inactive or done, or if
			// the type differs; otherwise the open keyboard is reused and only its text is
			// replaced.
			TouchScreenKeyboardType lastTouchScreenKeyboardType = target.touchScreenKeyboardType;
			if (input)
			{
				lastTouchScreenKeyboardType = input.touchScreenKeyboardType;
				input.OnFocusOut();
			}

			input = target;
			input.OnFocusIn();

			text = input.text;

			showingKeyboard = true;
			
			if (TouchScreenKeyboardSupported())
			{
				if (keyboard == null || keyboard.active == false || keyboard.status == TouchScreenKeyboard.Status.Done || lastTouchScreenKeyboardType != input.touchScreenKeyboardType)
				{
					OpenKeyboard();
				}
				keyboard.text = text;
			}

			FocusChangeCallback();
		}

		/// <summary>
		/// Opens with autocorrection, multiline, secure and alert all off, no placeholder, and the
		/// field's limit as the character limit, where a negative limit becomes 0. The input line
		/// is hidden only for Default-type fields when bHideInput is set.
		/// </summary>
		private void OpenKeyboard()
		{
			int maxChars = input.maxCharacters;
			if (maxChars < 0)
			{
				maxChars = 0;
			}

			bool bHide = false;
			if (bHideInput)
			{
				if (input.touchScreenKeyboardType == TouchScreenKeyboardType.Default)
				{
					bHide = true;
				}
			}
			TouchScreenKeyboard.hideInput = bHide;

			keyboard = TouchScreenKeyboard.Open(text, input.touchScreenKeyboardType, false, false, false, false, "", maxChars);
		}

		/// <summary>
		/// Drops focus on the first pointer found in the Down state, but never while the touch
		/// keyboard is showing, so no pointer press unfocuses while it is up.
		/// </summary>
		public void NullInputIfPointerDown()
		{
			if (input == null)
			{
				return;
			}

			if (Input.pointerCount == 0)
			{
				return;
			}

			//scroll stuff, run options, won't select unless pressed
			if (GetShowingTouchKeyboard())
			{
				return;
			}

			for (int i = 0; i < Input.pointerCount; i++)
			{
				var touch = Input.GetPointerByIndex(i);
				if (touch.state == Pointer.State.Down)
				{
					Instance().SetInput(null);
					return;
				}
			}
		}
		
		public Zalrarix.UI.TextInputs.NativeTouchKeyboard GetInput()
		{
			return input;
		}

		public void SetInputs(List<Zalrarix.UI.TextInputs.NativeTouchKeyboard> value)
		{
			inputs.Clear();
			if (value != null)
			{
				inputs.AddRange(value);
			}
		}

		/// <summary>
		/// Tab cycling works as in CustomTouchKeyboard.Update, but runs only where no touch-screen
		/// keyboard is supported.
		/// </summary>
		public void Update()
		{
			if (UnityEngine.Input.GetKeyDown(KeyCode.Tab))
			{
				if (TouchScreenKeyboardSupported() == false)
				{
					if (inputs == null)
					{
						return;
					}

					if (inputs.Count == 0)
					{
						return;
					}

					int index = 0;
					for (int i = 0; i < inputs.Count; i++)
					{
						if (inputs[i] == input)
						{
							index = i;
							break;
						}
					}
					
					if (input != null)
					{
						index++;
						
						if (index >= inputs.Count)
						{
							index = 0;
						}
						
						if (inputs[index] == input)
						{
							return;
						}
						
						//turn focus off
						this.SetInput(null);
					}
					
					Zalrarix.UI.TextInputs.NativeTouchKeyboard newInput = inputs[index];
					
					if (newInput == null)
					{
						return;
					}
					
					this.SetInput(newInput);
				}

			}
		}
		
		/// <summary>
		/// Characters are appended only when OnGUI flagged a character key since the last
		/// LateUpdate; the flag is cleared every frame, whether or not text was added.
		/// </summary>
		public void LateUpdate()
		{
			if (receiveInputString)
			{
				if (UnityEngine.Input.inputString.Length > 0)
				{
					string strNewChar = UnityEngine.Input.inputString;

					if (capitalizeInputString)
					{
						strNewChar = strNewChar.ToUpper();
					}
					else
					{
						strNewChar = strNewChar.ToLower();
					}
					
					text += strNewChar;
				}
			}

			receiveInputString = false;

			if (bAutoTogglePointersEnabled)
			{
				Instance().NullInputIfPointerDown();
			}
		}

		/// <summary>
		/// OnGUI runs once per event, so this body can run several times a frame. With a touch
		/// keyboard, its text is copied in and trimmed to the limit, and the trimmed text is
		/// written back so the keyboard also stops there; the keyboard becoming inactive or Done
		/// ends editing. Without one, key events edit the text directly: Return ends editing,
		/// Backspace deletes, arrows and Tab cancel pending characters, and Caps Lock toggles.
		/// </summary>
		public void OnGUI()
		{
			if (input == null)
			{
				return;
			}

			if (showingKeyboard)
			{
				if (TouchScreenKeyboardSupported())
				{
					//if null then reopen keyboard
					if (keyboard == null)
					{
						// Reopened if focus was kept while the keyboard reference was cleared.
						OpenKeyboard();
					}

					if (keyboard.text != text)
					{
						text = keyboard.text;

						if (input.maxCharacters > 0)
						{
							if (text.Length > input.maxCharacters)
							{
								text = text.Substring(0, input.maxCharacters);
								keyboard.text = text;
							}
						}
					}
					
					//check keyboard has closed based on enter
					if (keyboard.active == false)
					{
						showingKeyboard = false;
					}
					else if (keyboard.status == TouchScreenKeyboard.Status.Done)
					{
						showingKeyboard = false;
					}
				}
				else
				{
					if (Event.current.type == EventType.KeyDown)
					{
						if (Event.current.keyCode == KeyCode.Return)
						{
							showingKeyboard = false;
						}
						else if (Event.current.keyCode == KeyCode.Backspace)
						{
							if (text.Length > 0)
							{
								text = text.Substring(0, text.Length - 1);
							}
						}
						else if (Event.current.keyCode == KeyCode.UpArrow || Event.current.keyCode == KeyCode.DownArrow || Event.current.keyCode == KeyCode.RightArrow || Event.current.keyCode == KeyCode.LeftArrow || Event.current.keyCode == KeyCode.Tab)
						{
							receiveInputString = false;
						}
						//caps lock
						else if (Event.current.keyCode == KeyCode.CapsLock)
						{
							capsLock = !capsLock;
						}
						else
						{
							// Case is chosen by the first character key since the last LateUpdate:
							// Shift with Caps Lock gives lower case, and either one alone gives
							// upper case.
							if (!receiveInputString)
							{
								if (Event.current.shift && capsLock)
								{
									capitalizeInputString = false;
								}
								else
								{
									capitalizeInputString = (Event.current.shift || capsLock);
								}
							}
							receiveInputString = true;
						}
					}

					//max chars
					if (input.maxCharacters > 0)
					{
						if (text.Length > input.maxCharacters)
						{
							text = text.Substring(0, input.maxCharacters);
						}
					}
				}
				
				if (input != null)
				{
					if (input.text != text)
					{
						input.text = text;
					}
				}
			}

			//check keyboard has been closed on desktop
			if (showingKeyboard == false)
			{
				// When editing ends in either branch, focus is dropped here within the same event.
				if (input != null)
				{
					OnFocusOut();
				}
			}
		}

		/// <summary>
		/// Notifies the field, releases the keyboard only when clickOffFocusOutOnTouchKeyboard is
		/// set, clears focus, then fires the callback so listeners see IsFocused as false.
		/// </summary>
		private void OnFocusOut()
		{
			if (input)
			{
				input.OnFocusOut();
			}
			
			if (keyboard != null)
			{
				if (clickOffFocusOutOnTouchKeyboard)
				{
					keyboard.active = false;
					keyboard = null;
				}
			}

			showingKeyboard = false;
			input = null;

			FocusChangeCallback();
		}

		public bool TouchScreenKeyboardSupported()
		{
			return TouchScreenKeyboard.isSupported;
		}

		public bool GetShowingTouchKeyboard()
		{
			if (TouchScreenKeyboard.isSupported)
			{
				if (keyboard != null)
				{
					return keyboard.active;
				}
			}
			return false;
		}

		public bool IsFocused()
		{
			if (input != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Ignored when no field is focused. The cache is read back from the field after assignment
		/// so both hold the same text; the native keyboard is updated only while it is active.
		/// </summary>
		public void SetText(string value)
		{
			if (!input)
			{
				return;
			}

			input.text = value;
			text = input.text;

			if (keyboard != null)
			{
				if (keyboard.active)
				{
					keyboard.text = text;
				}
			}
		}

		/// <summary>
		/// With bAutoTogglePointersEnabled, pointers are enabled exactly when no field is focused.
		/// </summary>
		private void FocusChangeCallback()
		{
			if (bAutoTogglePointersEnabled)
			{
				Input.EnablePointers(!Instance().IsFocused());
			}

			if (focusChangeCallbackTarget == null)
			{
				return;
			}

			if (focusChangeCallbackFunction.Length > 0)
			{
				focusChangeCallbackTarget.SendMessage(focusChangeCallbackFunction, SendMessageOptions.DontRequireReceiver);
			}
		}

		private static NativeTouchKeyboard instance;
		/// <summary>
		/// Lazily created on a GameObject kept across scene loads, so focus state survives scene
		/// changes.
		/// </summary>
		public static NativeTouchKeyboard Instance()
		{
			
			if (instance == null)
			{
				instance = new GameObject ("TextInputs").AddComponent<NativeTouchKeyboard>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}


	}
}
