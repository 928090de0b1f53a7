/*
 * Adds a Button, or a ScrollpaneButton in its place, to this object and keeps its own selected
 * flag, shown by activating child "On" or "Off". Init must run before PostInit and SetSelected,
 * because both use the transforms and button it fills. The three manage flags must be set before
 * those calls, and bUseScrollpaneButton before Init.
 */
using UnityEngine;

namespace Zalrarix.UI
{
	[DisallowMultipleComponent]
	[RequireComponent( typeof( Collider ) )]
	public class CompoundButton : MonoBehaviour
	{
		protected Button button;
		protected ScrollpaneButton scrollpaneButton;
		protected Transform off;
		protected Transform on;
		[HideInInspector] public Collider collider;
		protected bool bSelected;

		[HideInInspector] public bool bManageButtonSelectedState;
		[HideInInspector] public bool bManageColliderSelectedState;
		[HideInInspector] public bool bUseScrollpaneButton;

		public virtual void Init()
		{
			off = transform.Find( "Off" );
			on = transform.Find( "On" );

			// "On" is activated before the button's SetType runs, so its graphics are also found
			// and have their colors cached for tinting.
			if( on!=null ) { on.gameObject.SetActive( true ); }
			collider = GetComponent<Collider>();

			if( bUseScrollpaneButton ) {
				scrollpaneButton = gameObject.AddComponent<ScrollpaneButton>();
				button = scrollpaneButton;
			}
			else {
				button = gameObject.AddComponent<Button>();
			}
			// The Button never latches selection itself; this class holds the selected state and
			// hands it on only when bManageButtonSelectedState is set.
			button.unselectOnPointerUp = true;
			button.SetType( Button.Type.Tint );
		}

		public void PostInit() { Render(); }

		protected virtual void Render()
		{
			if( off!=null ) { off.gameObject.SetActive( !bSelected ); }
			if( on!=null ) { on.gameObject.SetActive( bSelected ); }
		}

		public virtual void SetSelected( bool bValue )
		{
			// A repeated value returns early, so the button, collider and children are left as
			// they are.
			if( bSelected == bValue ) { return; }

			bSelected = bValue;

			if( bManageButtonSelectedState ) { button.SetSelected( bSelected ); }
			// While selected, the collider is disabled, so pointer input no longer reaches this
			// object.
			if( bManageColliderSelectedState && collider ) { collider.enabled = !bSelected; }

			Render();
		}

		public bool GetSelected() { return bSelected; }
		public Button GetButton() { return button; }
		public ScrollpaneButton GetScrollpaneButton() { return scrollpaneButton; }
		public Transform GetOffTransform() { return off; }
		public Transform GetOnTransform() { return on; }
	}
}
