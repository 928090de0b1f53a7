/*
 * Runs the slide-out side menu popup. Awake finds the camera and content panel, wires the six menu
 * buttons to the handlers below, and stacks four of them under BtnFindDealer at fixed vertical
 * steps. Five buttons open a web page in the in-app webview. The QR button starts a fade, and
 * OnTransitionOpen then routes through the Splash scene to the Scan scene. OnAnimationUpdate
 * slides the panel in from the right, and OnResize fits the camera and root to the screen and
 * widens the panel for the right safe area.
 */
using TALLELOR.Data;
using TALLELOR.Scenes.Splash;
using UnityEngine;
using UnityEngine.SceneManagement;

using Zalrarix.UI;
using Screen = Zalrarix.Screen;
using Mathf = Zalrarix.Mathf;

namespace TALLELOR.Popups.SlideoutMenu
{
	using SceneManager = UnityEngine.SceneManagement.SceneManager;

	public class Popup : TALLELOR.Popup
	{
		/// <summary>
		/// `new` hides the inherited member of the same name, so this field is the popup's own
		/// child camera.
		/// </summary>
		new Camera						camera									= null;
		RectTransform					content									= null;

		Button							btnFindDealer							= null;
		Button							btnDocuments							= null;
		Button							btnChemicalCompatibilityGuide			= null;
		Button							btnPrivacyPolicy						= null;
		Button							btnContact								= null;
		Button							btnScanQR								= null;
		
		/// <summary>
		/// This is the vertical step between stacked buttons. With BtnFindDealer at y = 0,
		/// Documents lands at -175, Chemical at -350, Privacy at -525 and Contact at -700.
		/// </summary>
		float							buttonsSpacing							= 175.0f;

		/// <summary>
		/// This is the panel size captured in Awake. OnResize adds the safe-area offset to this
		/// value rather than to the current size, so repeated resizes do not keep widening the
		/// panel.
		/// </summary>
		Vector2							defaultSizeDelta						= Vector2.zero;

		protected override void Awake()
        {
			base.Awake();


			// Each method-name string passed to SetupButton below matches a handler in the Event
			// Methods region, so rename both together.
			camera											= transform.Find("Camera")							.GetComponent<Camera>();
			content											= transform.Find("Content")							.GetComponent<RectTransform>();
			btnFindDealer									= GameInstance.SetupButton(content.Find("BtnFindDealer"),						"OnClickBtnFindDealer",							gameObject,	true);

			// Positions are chained from BtnFindDealer's anchored position, so moving that button
			// in the prefab moves the whole stack.
			Vector2 anchPos									= (btnFindDealer.transform as RectTransform).anchoredPosition;
			anchPos.y										-= buttonsSpacing;
			btnDocuments									= GameInstance.SetupButton(content.Find("BtnDocuments"),						"OnClickBtnDocuments",							gameObject,	true);
			(btnDocuments.transform as RectTransform).anchoredPosition = anchPos;
			anchPos.y										-= buttonsSpacing;
			btnChemicalCompatibilityGuide					= GameInstance.SetupButton(content.Find("BtnChemicalCompatibilityGuide"),		"OnClickBtnChemicalCompatibilityGuide",			gameObject,	true);
			(btnChemicalCompatibilityGuide.transform as RectTransform).anchoredPosition = anchPos;
			anchPos.y										-= buttonsSpacing;
			btnPrivacyPolicy								= GameInstance.SetupButton(content.Find("BtnPrivacyPolicy"),					"OnClickBtnPrivacyPolicy",						gameObject,	true);
			(btnPrivacyPolicy.transform as RectTransform).anchoredPosition = anchPos;
			anchPos.y										-= buttonsSpacing;
			btnContact										= GameInstance.SetupButton(content.Find("BtnContact"),							"OnClickBtnContact",							gameObject,	true);
			(btnContact.transform as RectTransform).anchoredPosition = anchPos;
			anchPos.y										-= buttonsSpacing;
			btnScanQR										= GameInstance.SetupButton(content.Find("BtnQR"),								"OnClickBtnQR",									gameObject,	true);

			// This is read after the buttons are placed. It is the base that OnResize widens.
			defaultSizeDelta								= content.sizeDelta;
        }

		// Event Methods
		#region Event Methods

		void OnClickBtnFindDealer()
        {
			GameInstance.OpenWebview("https://partners.fluidvendor.example/English/directory/");
		}
		void OnClickBtnDocuments()
        {
			GameInstance.OpenWebview("https://www.fluidvendor.example/en-us/tools/document-library");
		}
		void OnClickBtnChemicalCompatibilityGuide()
        {
			GameInstance.OpenWebview("https://www.fluidvendor.example/en-us/tools/chemical-compatibility-guide");
		}
		void OnClickBtnPrivacyPolicy()
        {
			GameInstance.OpenWebview("https://www.vendorgroup.example/en-us/terms");
		}
		void OnClickBtnContact()
        {
			GameInstance.OpenWebview("https://www.fluidvendor.example/en-us/modals/contact");
		}
		void OnClickBtnQR()
        {
			// Setting callbackTarget to this popup's object pairs the fade with OnTransitionOpen
			// defined below.
			Transitions.Fade.Transition transition			= Transitions.Fade.Transition.Instance();
			transition.callbackTarget						= gameObject;
			transition.Init(false);
			transition.Open(false);
		}

		void OnTransitionOpen()
        {
			// Splash is loaded first and told that Scan follows. returnScene records the scene
			// active now, so Scan knows where to go back.
			TALLELOR.Scenes.Splash.Scene.scene					= "TALLELOR.Scenes.Scan";
			TALLELOR.Scenes.Scan.Scene.returnScene				= SceneManager.GetActiveScene().name;
			SceneManager.LoadScene("TALLELOR.Scenes.Splash");
		}
		#endregion

		protected override void OnAnimationUpdate()
		{
			// The eased time moves the panel from x = its own width (off to the right) to x = 0.
			// With a width of 600, an eased value of 0.25 gives x = 450.
			float time										= timeAnimation.GetNormalizedTime();
			time											= Mathf.EaseInOutAlphaByRadius(time);

			content.anchoredPosition						= Vector2.Lerp(new Vector2(content.sizeDelta.x, 0.0f), new Vector2(0.0f, 0.0f), time);
		}

		protected override void OnResize()
		{
			base.OnResize();

			// An orthographic size is half the visible height, so this makes the camera show
			// exactly the screen height.
			camera.orthographicSize							= ScreenUtilities.screenSizeInUnits.y * 0.5f;
			(transform as RectTransform).sizeDelta			= ScreenUtilities.screenSizeInUnits;

			// Widening by the right safe-area offset also pushes the slide's start point further
			// right, because the animation starts at content.sizeDelta.x. For example, 800 wide
			// plus an offset of 40 starts at x = 840.
			float rightOffset								= Screen.safeAreaOffsetRight;
			content.sizeDelta								= defaultSizeDelta + new Vector2(rightOffset, 0.0f);
		}
	}
}
