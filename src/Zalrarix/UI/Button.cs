/*
 * Tracks press, hover and selection on one object, shows them as a two-value look (0 up, 1 down),
 * and forwards each event to a chosen target object through SendMessage. Outside code drives
 * presses through the OnZalrarixPointer methods, and OnZalrarixPointerDown must come first, since
 * Enter, Exit, Up and UpAsButton all return unless pressing is set. Every state change ends in
 * Render, which works out the look and applies it according to type: darkening cached colors,
 * picking half of a two-frame texture, or swapping child objects. SetType fills the caches that
 * Render and SetAlpha use; it runs from Awake and forces a first redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Zalrarix.UI
{
	public class Button : MonoBehaviour
	{
		/// <summary>
		/// Chooses how Render shows the down look: Static changes nothing, Tint halves colors,
		/// Horizontal and Vertical pick one half of a two-frame texture, Object swaps the children
		/// named "Off" and "On", and each Reverse kind swaps which look means down.
		/// </summary>
		public enum Type
		{
			Static,
			Tint,
			Horizontal,
			Vertical,
			Object,
			ReverseTint,
			ReverseHorizontal,
			ReverseVertical,
		}

		/// <summary>
		/// Set in the inspector and applied in Awake; at runtime change it through SetType so the
		/// component caches are rebuilt.
		/// </summary>
		public Type type;
		public bool unselectOnPointerUp;
		public bool keepDownStateOnPointerOut;

		// tells us whether to change the button's display state when it is
		// selected or not
		public bool bShowDownStateOnSelected = true;

		public GameObject downTarget;
		public GameObject enterTarget;
		public GameObject exitTarget;
		public GameObject upTarget;
		public GameObject releaseTarget;
		public GameObject mouseEnterTarget;
		public GameObject mouseExitTarget;

		/// <summary>
		/// Each name is sent with SendMessage to its matching target. An empty name or a missing
		/// target skips the message, and an empty argument sends it with no parameter. No receiver
		/// is required.
		/// </summary>
		public string downFunction = "";
		public string downArgument = "";
		public string enterFunction = "";
		public string enterArgument = "";
		public string exitFunction = "";
		public string exitArgument = "";
		public string upFunction = "";
		public string upArgument = "";
		public string releaseFunction = "";
		public string releaseArgument = "";
		public string mouseEnterFunction = "";
		public string mouseEnterArgument = "";
		public string mouseExitFunction = "";
		public string mouseExitArgument = "";

		/// <summary>
		/// over is true only while a press is under way and the pointer is on the button. pressing
		/// is set only by OnZalrarixPointerDown. selected is latched by OnZalrarixPointerUpAsButton
		/// or SetSelected.
		/// </summary>
		protected bool over;
		protected bool pressing;
		protected bool selected;
		/// <summary>
		/// A press can begin only while both flags are true; clearing either one releases any press
		/// that is under way.
		/// </summary>
		protected bool bInteractive = true;
		protected bool bSubInteractive = true;
		protected bool bMouseOver;

		protected Renderer[] renderers;
		protected Image[] images;
		protected RawImage[] rawImages;
		protected TextMeshProUGUI[] textMeshProUguis;
		/// <summary>
		/// Each array matches the component array of the same index and holds that element's color
		/// as captured by SetType. Render scales from these originals, so repeated down looks never
		/// compound the darkening.
		/// </summary>
		protected Color[] colors;
		protected Color[] imageColors;
		protected Color[] rawImageColors;
		protected Color[] textMeshColors;

		protected GameObject objectOff;
		protected GameObject objectOn;

		/// <summary>
		/// The last look applied: 0 up, 1 down, or -1 to make the next Render redraw whatever it
		/// computes. When bForceState0 is true, Render shows state 0 whatever the flags.
		/// </summary>
		protected int state;
		protected bool bForceState0;

		public void Awake()
		{
			// Running SetType here fills the caches before any pointer call reaches Render.
			SetType(type);
		}

		public void OnDisable()
		{
			// Ends a press under way, so the release message is still sent and pressing does not
			// stay set while the object is inactive.
			OnZalrarixPointerUp();

			// This is needed because OnMouseExit isn't called unless the object
			// is active (so we need to call it manually here)
			if (bMouseOver)
				OnMouseExit();
		}

		/// <summary>
		/// Unity's mouse callback, separate from the press logic: it only records hover and sends
		/// the mouse-enter message.
		/// </summary>
		public void OnMouseEnter()
		{
			bMouseOver = true;

			if ( mouseEnterTarget && mouseEnterFunction.Length>0 ) {
                if( mouseEnterArgument.Length>0 ) {
                    mouseEnterTarget.SendMessage( mouseEnterFunction ,mouseEnterArgument ,SendMessageOptions.DontRequireReceiver );
                }
				else {
					mouseEnterTarget.SendMessage( mouseEnterFunction ,SendMessageOptions.DontRequireReceiver );
				}
			}
		}

		public void OnMouseExit()
		{
			bMouseOver = false;

			if ( mouseExitTarget && mouseExitFunction.Length>0 ) {
                if( mouseExitArgument.Length>0 ) {
                    mouseExitTarget.SendMessage( mouseExitFunction ,mouseExitArgument ,SendMessageOptions.DontRequireReceiver );
                }
				else {
					mouseExitTarget.SendMessage( mouseExitFunction ,SendMessageOptions.DontRequireReceiver );
				}
			}
		}

		public virtual void OnZalrarixPointerDown()
		{
			// A selected button ignores presses, so it sends no enter or down message until
			// SetSelected(false) is called.
			if( !bInteractive || !bSubInteractive ) { return; }
			if( selected ) { return; }

			pressing = true;

			// pressing must be set first, because OnZalrarixPointerEnter returns unless it is; the
			// enter message is therefore sent before the down message.
			OnZalrarixPointerEnter();

			if ( downTarget && downFunction.Length>0 ) {
                if( downArgument.Length>0 ) {
                    downTarget.SendMessage( downFunction ,downArgument ,SendMessageOptions.DontRequireReceiver );
                }
				else {
					downTarget.SendMessage( downFunction ,SendMessageOptions.DontRequireReceiver );
				}
			}
		}

		public virtual void OnZalrarixPointerEnter()
		{
			// Enter and exit count only during a press; plain hover is handled by OnMouseEnter and
			// OnMouseExit.
			if( !pressing ) { return; }

			over = true;
			Render();

			if ( enterTarget && enterFunction.Length>0 ) {
                if( enterArgument.Length>0 ) {
                    enterTarget.SendMessage( enterFunction ,enterArgument ,SendMessageOptions.DontRequireReceiver );
                }
				else {
					enterTarget.SendMessage( enterFunction ,SendMessageOptions.DontRequireReceiver );
				}
			}
		}

		public virtual void OnZalrarixPointerExit()
		{
			if( !pressing ) { return; }

			over = false;
			Render();

			if ( exitTarget && exitFunction.Length>0 ) {
                if( exitArgument.Length>0 ) {
                    exitTarget.SendMessage( exitFunction ,exitArgument ,SendMessageOptions.DontRequireReceiver );
                }
				else {
					exitTarget.SendMessage( exitFunction ,SendMessageOptions.DontRequireReceiver );
				}
			}
		}

		/// <summary>
		/// Ends a press without activating: it clears the flags, redraws and sends only the release
		/// message, never the up message. OnDisable, SetInteractive, SetSubInteractive and
		/// ReleaseAllUnselected all release through here.
		/// </summary>
		public virtual void OnZalrarixPointerUp()
		{
			if( !pressing ) { return; }

			pressing = false;
			over = false;
			Render();

			if ( releaseTarget && releaseFunction.Length>0 ) {
                if( releaseArgument.Length>0 ) {
                    releaseTarget.SendMessage( releaseFunction ,releaseArgument ,SendMessageOptions.DontRequireReceiver );
                }
				else {
					releaseTarget.SendMessage( releaseFunction ,SendMessageOptions.DontRequireReceiver );
				}
			}
		}

		/// <summary>
		/// Ends a press as an activation: it may latch selected, then sends the release message
		/// followed by the up message.
		/// </summary>
		public virtual void OnZalrarixPointerUpAsButton()
		{
			if( !pressing ) { return; }

			pressing = false;
			over = false;

			// With unselectOnPointerUp false, the button stays selected, keeps the down look if
			// bShowDownStateOnSelected is set, and ignores presses until it is unselected.
			if( !unselectOnPointerUp ) { selected = true; }
			Render();

			if ( releaseTarget && releaseFunction.Length>0 ) {
                if( releaseArgument.Length>0 ) {
                    releaseTarget.SendMessage( releaseFunction ,releaseArgument ,SendMessageOptions.DontRequireReceiver );
                }
				else {
					releaseTarget.SendMessage( releaseFunction ,SendMessageOptions.DontRequireReceiver );
				}
			}
			if ( upTarget && upFunction.Length>0 ) {
                if( upArgument.Length>0 ) {
                    upTarget.SendMessage( upFunction ,upArgument ,SendMessageOptions.DontRequireReceiver );
                }
				else {
					upTarget.SendMessage( upFunction ,SendMessageOptions.DontRequireReceiver );
				}
			}
		}

		/// <summary>
		/// State 1 means selected (when that is shown) or pressed. Example: pressing, pointer off,
		/// not selected gives 0, but with keepDownStateOnPointerOut it gives 1.
		/// </summary>
		protected void Render()
		{
			int _state = 0;
			if( ( selected && bShowDownStateOnSelected ) ||
				( pressing && ( over || keepDownStateOnPointerOut ) ) ) {
				_state = 1;
			}
			if( bForceState0 ) { _state = 0; }

			// Skips all work when nothing changed, which is why SetType first sets state to -1.
			if( state == _state ) { return; }
			state = _state;

			if( type == Type.Tint ) {
				if( renderers != null ) {
					for( int i=0; i<renderers.Length; i++ ) {
						Renderer r = renderers[i];
						Color c = colors[i];

						// Down halves the original RGB and keeps the current alpha, so a value set
						// by SetAlpha survives. Example: an original of (0.8, 0.6, 0.4) becomes
						// (0.4, 0.3, 0.2).
						if( state == 1 ) { r.SetMaterialColor( new Color( c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, r.GetMaterialColor().a ) ); }
						else             { r.SetMaterialColor( new Color( c.r, c.g, c.b, r.GetMaterialColor().a ) ); }
					}
				}

				if( images != null ) {
					for( int i=0; i<images.Length; i++ ) {
						Image g = images[i];
						Color c = imageColors[i];

						if( state == 1 ) { g.color = new Color( c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, g.color.a ); }
						else             { g.color = new Color( c.r, c.g, c.b, g.color.a ); }
					}
				}

				if( rawImages != null ) {
					for( int i=0; i<rawImages.Length; i++ ) {
						RawImage g = rawImages[i];
						Color c = rawImageColors[i];

						if( state == 1 ) { g.color = new Color( c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, g.color.a ); }
						else             { g.color = new Color( c.r, c.g, c.b, g.color.a ); }
					}
				}

				if( textMeshProUguis != null ) {
					for( int i=0; i<textMeshProUguis.Length; i++ ) {
						TextMeshProUGUI t = textMeshProUguis[i];
						Color c = textMeshColors[i];

						if( state == 1 ) { t.color = new Color( c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, t.color.a ); }
						else             { t.color = new Color( c.r, c.g, c.b, t.color.a ); }
					}
				}
			}
			else if( type == Type.Horizontal || type == Type.Vertical || type == Type.ReverseHorizontal || type == Type.ReverseVertical ) {
				// The texture holds two frames; tiling shows one half and the offset picks which.
				// Horizontal at state 1 gives tiling (0.5, 1) and offset (0.5, 0). Vertical at
				// state 0 gives offset y = 1 - 0.5 - 0 = 0.5, the top half; at state 1 it gives 0,
				// the bottom half.
				int xMax = 1;
				int xOffset = 0;
				int yMax = 1;
				int yOffset = 0;

				if     ( type == Type.Horizontal )        { xMax = 2; xOffset = state; }
				else if( type == Type.Vertical )          { yMax = 2; yOffset = state; }
				else if( type == Type.ReverseHorizontal ) { xMax = 2; xOffset = 1 - state; }
				else                                      { yMax = 2; yOffset = 1 - state; }

				Vector2 tiling = new Vector2( 1.0f / xMax ,1.0f / yMax );
				Vector2 offset = new Vector2( xOffset * tiling.x ,1.0f - tiling.y - yOffset * tiling.y );

				// Uses the Renderer on this object only, not its children, so these types need one
				// here.
				Renderer r = this.GetComponent<Renderer>();
				r.material.mainTextureOffset = offset;
				r.material.mainTextureScale = tiling;
			}
			else if( type == Type.Object ) {
				// objectOn always takes the opposite of objectOff, so only one of the two is
				// active.
				objectOff.SetActive( state==0 );
				objectOn.SetActive( !objectOff.activeSelf );
			}
			else if( type == Type.ReverseTint ) {
				// Same as Tint, but the halved colors belong to state 0 and the originals to state
				// 1.
				if( renderers != null ) {
					for( int i=0; i<renderers.Length; i++ ) {
						Renderer r = renderers[i];
						Color c = colors[i];

						if( state == 1 ) { r.SetMaterialColor( new Color( c.r, c.g, c.b, r.GetMaterialColor().a ) ); }
						else             { r.SetMaterialColor( new Color( c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, r.GetMaterialColor().a ) ); }
					}
				}

				if( images != null ) {
					for( int i=0; i<images.Length; i++ ) {
						Image g = images[i];
						Color c = imageColors[i];

						if( state == 1 ) { g.color = new Color( c.r, c.g, c.b, g.color.a ); }
						else             { g.color = new Color( c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, g.color.a ); }
					}
				}

				if( rawImages != null ) {
					for( int i=0; i<rawImages.Length; i++ ) {
						RawImage g = rawImages[i];
						Color c = rawImageColors[i];

						if( state == 1 ) { g.color = new Color( c.r, c.g, c.b, g.color.a ); }
						else             { g.color = new Color( c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, g.color.a ); }
					}
				}

				if( textMeshProUguis != null ) {
					for( int i=0; i<textMeshProUguis.Length; i++ ) {
						TextMeshProUGUI t = textMeshProUguis[i];
						Color c = textMeshColors[i];

						if( state == 1 ) { t.color = new Color( c.r, c.g, c.b, t.color.a ); }
						else             { t.color = new Color( c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, t.color.a ); }
					}
				}
			}
		}

		public void SetType( Type value )
		{
			type = value;

			renderers = null;
			images = null;
			rawImages = null;
			textMeshProUguis = null;

			if( type == Type.Tint || type == Type.ReverseTint ) {
				// When any child Renderer is found, only renderers are tinted and the UI arrays
				// stay null. When none is found, the empty array stays set, its loops do nothing,
				// and Image, RawImage and TextMeshProUGUI children are cached instead.
				renderers = this.GetComponentsInChildren<Renderer>();
				if( renderers.Length != 0 ) {
					colors = new Color[renderers.Length];
					for( int i=0; i<colors.Length; i++ ) {
						Renderer r = renderers[i];
						colors[i] = r.GetMaterialColor();
					}
				}
				else {
					images = this.GetComponentsInChildren<Image>();
					if( images.Length != 0 ) {
						imageColors = new Color[images.Length];
						for( int i=0; i<imageColors.Length; i++ ) {
							Image g = images[i];
							imageColors[i] = g.color;
						}
					}

					rawImages = this.GetComponentsInChildren<RawImage>();
					if( rawImages.Length != 0 ) {
						rawImageColors = new Color[rawImages.Length];
						for( int i=0; i<rawImageColors.Length; i++ ) {
							RawImage g = rawImages[i];
							rawImageColors[i] = g.color;
						}
					}

					textMeshProUguis = this.GetComponentsInChildren<TextMeshProUGUI>();
					if( textMeshProUguis.Length != 0 ) {
						textMeshColors = new Color[textMeshProUguis.Length];
						for( int i=0; i<textMeshColors.Length; i++ ) {
							TextMeshProUGUI t = textMeshProUguis[i];
							textMeshColors[i] = t.color;
						}
					}
				}
			}
			else if( type == Type.Object ) {
				// Object type needs direct children named "Off" and "On"; Find returns null for a
				// missing one and reading gameObject then throws.
				objectOff = transform.Find( "Off" ).gameObject;
				objectOn = transform.Find( "On" ).gameObject;
			}

			// -1 never equals a computed 0 or 1, so Render applies the new type's look even when
			// the state is unchanged.
			state = -1;
			Render();
		}

		public void SetInteractive( bool bValue )
		{
			bInteractive = bValue;
			// Disabling releases a press under way and sends its release message, but leaves
			// selected as it was.
			if( !bInteractive ) { OnZalrarixPointerUp(); }
		}

		public void SetSubInteractive( bool bValue )
		{
			bSubInteractive = bValue;
			if( !bSubInteractive ) { OnZalrarixPointerUp(); }
		}

		/// <summary>
		/// Selecting cancels a press under way without sending any release message; unselecting
		/// leaves the press flags alone.
		/// </summary>
		public virtual void SetSelected( bool bValue )
		{
			selected = bValue;
			if( selected ) {
				over = false;
				pressing = false;
			}

			Render();
		}

		// Param can be any variation of true/false
		public void SetSelectedByString( string value )
		{
			// Matching ignores case, so "True", "T" and "1" select. Any other text, including an
			// empty string, unselects, and a null value throws.
			value = value.ToLower();
			if( value == "true" || value == "t" || value == "1" ) {
				SetSelected( true );
			}
			else {
				SetSelected( false );
			}
		}

		public bool GetOver() { return over; }
		public bool GetPressing() { return pressing; }
		public bool GetPressingAndOver() { return pressing && over; }
		public bool GetSelected() { return selected; }
		public bool GetInteractive() { return bInteractive; }
		public bool GetSubInteractive() { return bSubInteractive; }
		public bool GetMouseOver() { return bMouseOver; }
		public Renderer[] GetRenderers() { return renderers; }
		public Image[] GetImages() { return images; }
		public RawImage[] GetRawImages() { return rawImages; }
		public TextMeshProUGUI[] GetTextMeshProUguis() { return textMeshProUguis; }

		/// <summary>
		/// Changes only the elements cached by SetType, so for types other than Tint and
		/// ReverseTint the arrays are null and nothing changes. Render keeps the current alpha, so
		/// the value lasts across state changes.
		/// </summary>
		public void SetAlpha( float value )
		{
			value = Mathf.Clamp( value ,0.0f ,1.0f );

			if( renderers != null ) {
				for( int i=0; i<renderers.Length; i++ ) {
					Renderer r = renderers[i];
					r.SetMaterialAlpha( value );
				}
			}

			if( images != null ) {
				for( int i=0; i<images.Length; i++ ) {
					Image g = images[i];
					Color c = g.color;
					c.a = value;
					g.color = c;
				}
			}

			if( rawImages != null ) {
				for( int i=0; i<rawImages.Length; i++ ) {
					RawImage g = rawImages[i];
					Color c = g.color;
					c.a = value;
					g.color = c;
				}
			}

			if( textMeshProUguis != null ) {
				for( int i=0; i<textMeshProUguis.Length; i++ ) {
					TextMeshProUGUI t = textMeshProUguis[i];
					Color c = t.color;
					c.a = value;
					t.color = c;
				}
			}
		}

		public Pointer GetCurrentPointer()
		{
			return Input.GetPointerByTargetTransform( transform );
		}

		/// <summary>
		/// Does nothing; a message sent to this name has no effect.
		/// </summary>
		public void OnNullBtnPressed() {}

		/// <summary>
		/// Releases a press on every active Button found in the scene except selected ones. Buttons
		/// that are not pressing return at once inside OnZalrarixPointerUp.
		/// </summary>
		public static void ReleaseAllUnselected()
		{
			Button[] buttons = FindObjectsOfType<Button>();
			foreach( Button b in buttons ) {
				if( !b.selected ) { b.OnZalrarixPointerUp(); }
			}
		}
	}
}
