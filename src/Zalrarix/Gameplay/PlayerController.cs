/*
 * Base component for per-player input plus fixed joystick control names. PlayerController hooks
 * EarlyUpdate into PreScriptExecution's event for its lifetime, keeps the player's index, count
 * and maximum, and derives a name prefix from the index; its helpers reshape stick input around a
 * dead zone. JoystickInterface gives one player a set of axis and button controls, each a
 * JoystickInterfaceControl that builds its input name once and reads it on demand.
 */
using UnityEngine;

namespace Zalrarix.Gameplay
{
	public class PlayerController : MonoBehaviour
	{
		protected int localPlayerIndex = 0;
		protected int localPlayersCount = 1;
		protected int localPlayersMax = 1;
		protected string prefix = "";

		/// <summary>
		/// Stick readings below this magnitude count as no input; the dead-zone helpers also boost
		/// other readings by a factor of at most 1 + deadZone.
		/// </summary>
		protected float deadZone = 0.2f;

		/// <summary>
		/// Subclasses that override Awake or OnDestroy need to call the base so the EarlyUpdate
		/// subscription is added and removed in pairs.
		/// </summary>
		public virtual void Awake()
		{
			PreScriptExecution.EarlyUpdate += new PreScriptExecution.EarlyUpdateDelegate(EarlyUpdate);
		}

		public virtual void OnDestroy()
		{
			if (PreScriptExecution.EarlyUpdate != null)
			{
				// Removing a newly made delegate works because delegate removal matches on target
				// and method.
				PreScriptExecution.EarlyUpdate -= new PreScriptExecution.EarlyUpdateDelegate(EarlyUpdate);
			}
		}

		/// <summary>
		/// Empty hook for subclasses, invoked through the PreScriptExecution event.
		/// </summary>
		public virtual void EarlyUpdate()
		{
		}

		/// <summary>
		/// Zeroes values below deadZone and scales the rest up by at most deadZone, clamped to
		/// magnitude 1, keeping the sign. With deadZone 0.2: 0.1 gives 0; 0.6 gives ratio 0.4 / 0.8
		/// = 0.5, so 0.6 * 1.1 = 0.66; 1.0 gives ratio 1, so 1.2, clamped to 1.
		/// </summary>
		public float GetBufferedInputAxisFloat(float value)
		{
			float absValue = Mathf.Abs(value);

			//bring to center
			if (absValue >= deadZone)
			{
				//remove deadzone
				absValue -= deadZone;
				
				if (absValue > 0.0f)
				{
					//get ratio
					float ratio = absValue/(1.0f - deadZone);
					
					value *= 1.0f + (ratio * deadZone);
					
					absValue = Mathf.Abs(value);
					if (absValue > 1.0f)
					{
						value *= (1.0f/absValue);
					}
				}
				else
				{
					value = 0.0f;
				}
			}
			else
			{
				value = 0.0f;
			}

			return value;
		}

		/// <summary>
		/// The same rule applied to the vector's length, so direction is kept: (0.6, 0.8) has
		/// length 1, is scaled by 1.2, then brought back to length 1.
		/// </summary>
		public Vector2 GetBufferedInputAxisNormalized(Vector2 inputAxis)
		{
			float magnitude = inputAxis.magnitude;
			
			//bring to center
			if (magnitude >= deadZone)
			{
				//remove deadzone
				magnitude -= deadZone;
				
				if (magnitude > 0.0f)
				{
					//get ratio
					float ratio = magnitude/(1.0f - deadZone);
					
					inputAxis *= (1.0f + ratio*deadZone);
					
					magnitude = inputAxis.magnitude;
					if (magnitude > 1.0f)
					{
						inputAxis *= (1.0f/magnitude);
					}
				}
				else
				{
					inputAxis = Vector2.zero;
				}
			}
			else
			{
				inputAxis = Vector2.zero;
			}

			return inputAxis;
		}

		/// <summary>
		/// Uses the same threshold as the helpers, but at exactly deadZone this returns true while
		/// the helpers return zero.
		/// </summary>
		public bool IsValidInputAxis(Vector2 inputAxis)
		{
			return (inputAxis.magnitude >= deadZone);
		}

		public string GetPrefix()
		{
			return prefix;
		}
		
		public int GetLocalPlayerIndex()
		{
			return localPlayerIndex;
		}
		public int GetLocalPlayersCount()
		{
			return localPlayersCount;
		}
		public int GetLocalPlayersMax()
		{
			return localPlayersMax;
		}

		/// <summary>
		/// Clamps in order: count to at least 1, max to at least count, index into 0..count-1. For
		/// (5, 2, 1): count 2, max 2, index 1, prefix "Player1.", and the object is renamed
		/// "Player1.PlayerController".
		/// </summary>
		public virtual void SetLocalPlayerIndex(int _localPlayerIndex, int _localPlayersCount = 1, int _localPlayersMax = 1)
		{

			if (_localPlayersCount < 1)
			{
				_localPlayersCount = 1;
			}

			if (_localPlayersMax < _localPlayersCount)
			{
				_localPlayersMax = _localPlayersCount;
			}

			if (_localPlayerIndex < 0)
			{
				_localPlayerIndex = 0;
			}
			
			if (_localPlayerIndex > (_localPlayersCount-1))
			{
				_localPlayerIndex = (_localPlayersCount-1);
			}

			localPlayerIndex = _localPlayerIndex;
			localPlayersCount = _localPlayersCount;
			localPlayersMax = _localPlayersMax;

			prefix = "Player" + localPlayerIndex.ToString() + ".";
			gameObject.name = prefix + "PlayerController";
		}

		/// <summary>
		/// type must be PlayerController or a subclass; otherwise the cast yields null and the next
		/// call throws.
		/// </summary>
		public static PlayerController Instance(System.Type type, int _localPlayerIndex, int _totalPlayerControllers, int _maxPlayerControllers)
		{
			PlayerController pc = (new GameObject("PlayerController").AddComponent(type) as PlayerController);
			pc.SetLocalPlayerIndex(_localPlayerIndex, _totalPlayerControllers, _maxPlayerControllers);
			return pc;
		}

	}

	public class JoystickInterface
	{
		public int joystickIndex = 0;
		
		public JoystickInterfaceControl axisLeftStickHorizontal = new JoystickInterfaceControl();
		public JoystickInterfaceControl axisLeftStickVertical = new JoystickInterfaceControl();
		public JoystickInterfaceControl axisRightStickHorizontal = new JoystickInterfaceControl();
		public JoystickInterfaceControl axisRightStickVertical = new JoystickInterfaceControl();
		public JoystickInterfaceControl axisDpadHorizontal = new JoystickInterfaceControl();
		public JoystickInterfaceControl axisDpadVertical = new JoystickInterfaceControl();
		public JoystickInterfaceControl axisL2 = new JoystickInterfaceControl();
		public JoystickInterfaceControl axisR2 = new JoystickInterfaceControl();
		
		public JoystickInterfaceControl btnBottomFace = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnRightFace = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnLeftFace = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnTopFace = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnL1 = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnR1 = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnLeftSpecial = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnRightSpecial = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnLeftStick = new JoystickInterfaceControl();
		public JoystickInterfaceControl btnRightStick = new JoystickInterfaceControl();

		/// <summary>
		/// Joystick numbers start at 1, so player index 0 uses joystick 1; with one player or fewer
		/// the number is -1, which leaves it out of every control name.
		/// </summary>
		public JoystickInterface(int playerIndex, int totalPlayers, RuntimePlatform runtimePlatform)
		{
			this.joystickIndex = (playerIndex + 1);
			
			if (totalPlayers <= 1)
			{
				this.joystickIndex = -1;
			}
			
			this.axisLeftStickHorizontal.joystickIndex = this.joystickIndex;
			this.axisLeftStickVertical.joystickIndex = this.joystickIndex;
			this.axisRightStickHorizontal.joystickIndex = this.joystickIndex;
			this.axisRightStickVertical.joystickIndex = this.joystickIndex;
			this.axisDpadHorizontal.joystickIndex = this.joystickIndex;
			this.axisDpadVertical.joystickIndex = this.joystickIndex;
			this.axisL2.joystickIndex = this.joystickIndex;
			this.axisR2.joystickIndex = this.joystickIndex;
			
			this.btnBottomFace.joystickIndex = this.joystickIndex;
			this.btnRightFace.joystickIndex = this.joystickIndex;
			this.btnLeftFace.joystickIndex = this.joystickIndex;
			this.btnTopFace.joystickIndex = this.joystickIndex;
			this.btnL1.joystickIndex = this.joystickIndex;
			this.btnR1.joystickIndex = this.joystickIndex;
			this.btnLeftSpecial.joystickIndex = this.joystickIndex;
			this.btnRightSpecial.joystickIndex = this.joystickIndex;
			this.btnLeftStick.joystickIndex = this.joystickIndex;
			this.btnRightStick.joystickIndex = this.joystickIndex;
			
			// The same axis and button numbers are used for every player; player index 1 of 2
			// gives "joystick 2 axis 4" for axisRightStickHorizontal.
			this.axisLeftStickHorizontal.SetAxisIndex(0x1);
			this.axisLeftStickVertical.SetAxisIndex(0x2);
			this.axisRightStickHorizontal.SetAxisIndex(0x4);
			this.axisRightStickVertical.SetAxisIndex(0x5);
			this.axisDpadHorizontal.SetAxisIndex(0x6);
			this.axisDpadVertical.SetAxisIndex(0x7);
			this.axisL2.SetAxisIndex(0x9);
			this.axisR2.SetAxisIndex(0xa);

			this.btnBottomFace.SetButtonIndex(0x0);
			this.btnRightFace.SetButtonIndex(0x1);
			this.btnLeftFace.SetButtonIndex(0x2);
			this.btnTopFace.SetButtonIndex(0x3);
			this.btnL1.SetButtonIndex(0x4);
			this.btnR1.SetButtonIndex(0x5);
			this.btnLeftSpecial.SetButtonIndex(0x6);
			this.btnRightSpecial.SetButtonIndex(0x7);
			this.btnLeftStick.SetButtonIndex(0x8);
			this.btnRightStick.SetButtonIndex(0x9);
		}
	}

	/// <summary>
	/// Set joystickIndex before SetAxisIndex or SetButtonIndex, because the name is built at that
	/// moment and never rebuilt.
	/// </summary>
	public class JoystickInterfaceControl
	{
		public int joystickIndex = -1;
		private int axis = -1;
		private int button = -1;
		private string strAxis = "";
		private string strKey = "";
		
		/// <summary>
		/// A negative value gives no name. Otherwise the name is "joystick ", then the joystick
		/// number when it is not negative, then the type and value, as in "joystick 3 button 0" or
		/// "joystick button 0". Comparing the ints against -0.5 acts as a check for 0 or above.
		/// </summary>
		private string GetStr(string type, int value)
		{
			string strReturnValue = "";
			if (value > -0.5f)
			{
				strReturnValue = "joystick ";
				
				if (joystickIndex > -0.5f)
				{
					strReturnValue += joystickIndex.ToString() + " ";
				}
				
				strReturnValue += type + " " + value.ToString();
			}
			return strReturnValue;
		}
		public void SetAxisIndex(int value)
		{
			axis = value;
			strAxis = GetStr("axis", axis);
		}
		public void SetButtonIndex(int value)
		{
			button = value;
			strKey = GetStr("button", button);
		}
		
		/// <summary>
		/// Each control fills only one of its two names, so GetAxisRaw is meant for axis controls
		/// and GetButton for button controls.
		/// </summary>
		public float GetAxisRaw()
		{
			return Input.GetAxisRaw(strAxis);
		}
		public bool GetButton()
		{
			return Input.GetKey(strKey);
		}
	}
}
