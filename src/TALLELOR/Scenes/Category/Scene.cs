/*
 * Shows the product list for one category, taken from the static category field, or from the first
 * category when that field is null. Awake looks up the hierarchy, fills the preview texts, builds
 * one Item row per pump in a vertical scroll pane, prepares the fade and runs OnResize. OnResize
 * is also subscribed to screen resizes until OnDestroy. The back button and each row click store a
 * targetScene and start the fade, and OnTransitionOpen then loads Splash with that target.
 */
using System.Collections.Generic;
using TALLELOR.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

using Zalrarix;
using Zalrarix.UI;
using Screen = Zalrarix.Screen;
using Resources = UnityEngine.Resources;

namespace TALLELOR.Scenes.Category
{
	using SceneManager = UnityEngine.SceneManagement.SceneManager;

	public class Scene : MonoBehaviour
    {
		/// <summary>
		/// This static field is set by the landing scene before the scene change, so the choice
		/// survives the load.
		/// </summary>
		public static JSON.Category category;

		/// <summary>
		/// These are the row buttons. They are registered as scroll-pane pointer targets and
		/// rewidened on every resize.
		/// </summary>
		List<Button> partButtons = new List<Button>();

		Camera						camera;
		RectTransform				background;
		RectTransform				content;

		RectTransform				header;


		RectTransform				preview;
		Button						btnBack;
		TMPro.TextMeshProUGUI		txtProductName;
		TMPro.TextMeshProUGUI		txtProductDescription;


		RectTransform				scrollpaneVRect;
		Scrollpane					scrollpaneV;
		RectTransform				scrollpaneVContent;
		TALLELOR.UI.Scrollbar			scrollbar;
		Transform					scrollbarBackground;
		/// <summary>
		/// This is the total height of all rows. OnResize reuses it to reset the scroll length
		/// after the page size changes.
		/// </summary>
		float						itemsLength;

		Vector2						contentRectPosition				= Vector2.zero;

		/// <summary>
		/// OnTransitionOpen reads this field, so every navigation handler sets it before opening
		/// the transition.
		/// </summary>
		string						targetScene						= "";

		Transition					transition;

		#region MonoBehavior Methods

		void Awake()
        {
			if(category == null)
				category										= JSON.data.categories[0];

			camera													= transform.Find("Camera")															.GetComponent<Camera>();
			background												= transform.Find("Background")														as RectTransform;
			content													= transform.Find("Content")															.GetComponent<RectTransform>();
			preview													= content.Find("Preview")															.GetComponent<RectTransform>();
			btnBack													= GameInstance.SetupButton(	preview.Find("BtnBack")									.GetComponent<RectTransform>(),
																															"OnBtnBackClicked",
																															gameObject,
																															true);
			txtProductName											= preview.Find("TxtProductName")													.GetComponent<TMPro.TextMeshProUGUI>();
			// This measures the placeholder title height, so the description can be shifted by
			// half of the title's growth once the real name is set.
			txtProductName.ForceMeshUpdate();
			float textHeight										= txtProductName.textBounds.size.y;	
																	
			txtProductName.text										= category.previewName;
			txtProductName.ForceMeshUpdate();
			txtProductDescription									= preview.Find("TxtProductDescription")												.GetComponent<TMPro.TextMeshProUGUI>();
			txtProductDescription.text								= category.previewDescription;
			txtProductDescription.transform.localPosition			+= new Vector3(0.0f, -((txtProductName.textBounds.size.y - textHeight) * 0.5f), 0.0f);

			scrollpaneVRect											= content.Find("ScrollpaneV")														.GetComponent<RectTransform>();		
			scrollpaneV												= scrollpaneVRect																	.gameObject.AddComponent<Scrollpane>();
			scrollpaneVContent										= scrollpaneVRect.Find("Content")													.GetComponent<RectTransform>();
			scrollbar												= content.Find("Scrollbar")															.gameObject.AddComponent<TALLELOR.UI.Scrollbar>();
			scrollbarBackground										= scrollbar.transform.Find("Background");

			// Removed again in OnDestroy. Otherwise the static event would keep calling into a
			// destroyed scene.
			ScreenUtilities.OnResize								+= OnResize;

			InitializeScrollingList();

			transition												= Transitions.Fade.Transition.Instance();
			transition.callbackTarget								= gameObject;
			transition.Init(true);

			// This runs last, because it needs itemsLength, partButtons and the scrollbar that
			// were set up above.
			OnResize();
		}

		void InitializeScrollingList()
        {
			GameObject itemObject									= Resources.Load<GameObject>("TALLELOR/Scenes/Category/Item");

			// Destroy is deferred to the end of the frame, so childCount stays stable while this
			// loop removes the template children.
			for(int i = 0; i < scrollpaneVContent.childCount; i++)
				Destroy(scrollpaneVContent.GetChild(i).gameObject);

			// This local shadows the field of the same name and is copied into it after the loop.
			float itemsLength										= 0;

			for(int i = 0; i < category.pumps.Count; i++)
            {
				GameObject itemInstance								= Instantiate(itemObject, scrollpaneVContent);

				itemInstance.name									= "Items." + category.pumps[i].name;

				Item item											= itemInstance.AddComponent<Item>();
				item.Init(category.pumps[i], category.name);
				// Clicks from each row go to this scene, whose OnBtnItemClicked receives the row's
				// part number.
				item.button.upTarget								= gameObject;
				// Each row is placed at i times its own height. For example, rows 300 tall put row
				// 2 at y = -600.
				itemInstance.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, i * -item.GetHeight(), 0);
				itemsLength											+= item.GetHeight();
				partButtons.Add(item.button);
			}

			// The pane is created with its visible height, and SetLength then sets the full
			// scrollable height from the rows.
			scrollpaneV.Init(Scrollpane.Axis.Vertical, scrollpaneVContent.rect.size.y, new Transform[] { scrollpaneVContent.transform }, false, true, 0, camera);
			scrollbar.Init(camera, scrollpaneV, TALLELOR.UI.Scrollbar.Type.Vertical);
			scrollpaneV.SetLength(itemsLength, true);
			this.itemsLength										= itemsLength;
			scrollpaneV.SetPointerTargets(partButtons.ToArray(), true);

			// BtnScroll is added as an extra pointer target that unselects on release, alongside
			// the row buttons.
			Button button											= scrollpaneV.transform.Find("BtnScroll").gameObject.AddComponent<Button>();
			button.unselectOnPointerUp								= true;
			scrollpaneV.AddPointerTargets(new Button[] { button }, true);
		}

        void OnTransitionClose()
        {
			
        }

		void OnBtnBackClicked()
        {
			targetScene												= "TALLELOR.Scenes.Landing";
			transition.Open(false);
        }

		void OnBtnItemClicked(string partNumber)
        {
			// The part number is handed to the Part scene through its static field, because it
			// must survive the scene load.
			TALLELOR.Scenes.Part.Scene.partNumber						= partNumber;
			targetScene												= "TALLELOR.Scenes.Part";
			transition.Open(false);
        }

		void OnTransitionOpen()
        {
			// Splash is loaded first and is told which scene to open next.
			Splash.Scene.scene										= targetScene;
			SceneManager.LoadScene("TALLELOR.Scenes.Splash");
        }

		void OnResize()
        {
			Vector2 screenSize										= ScreenUtilities.screenSizeInUnits;

			float topOffset											= Screen.safeAreaOffsetTop;
			float leftOffset										= Screen.safeAreaOffsetLeft;
			float rightOffset										= Screen.safeAreaOffsetRight;
			float bottomOffset										= Screen.safeAreaOffsetBottom;

			float screenVal											= Screen.GetScreenRatioPercentOfDefaultRatio(false);

			camera.orthographicSize									= ScreenUtilities.screenSizeInUnits.y * 0.5f;

			// set background size
			background.sizeDelta										= screenSize;

			// set content
			content.localPosition									= new Vector3(leftOffset * 0.5f - rightOffset * 0.5f, bottomOffset * 0.5f - topOffset * 0.5f, 0.0f);
			content.sizeDelta										= new Vector2(ScreenUtilities.screenSizeInUnits.x - (leftOffset + rightOffset), ScreenUtilities.screenSizeInUnits.y - (topOffset + bottomOffset));
			
			Vector2 contentSize										= content.sizeDelta;

			// Widths scale with content width relative to Screen.defaultSize.x. When the content
			// width equals the default width, the preview is 1590 wide and the pane is 1290 wide.
			preview.sizeDelta										= new Vector2(contentSize.x * (1590.0f / Screen.defaultSize.x), contentSize.y - 230.0f);
			scrollpaneVRect.sizeDelta								= new Vector2(contentSize.x * (1290.0f / Screen.defaultSize.x), contentSize.y - 230.0f);
			scrollpaneVRect.anchoredPosition						= new Vector2(0.0f, 1930.0f - (topOffset + bottomOffset));
			
			// The page size changes here, so the length is applied again afterwards with the same
			// itemsLength.
			scrollpaneV.pageSize									= scrollpaneVRect.sizeDelta.y;
			scrollpaneV.SetPageSize(scrollpaneVRect.sizeDelta.y);
			scrollpaneV.SetLength(itemsLength, true);

			for(int i = 0; i < partButtons.Count; i++)
            {
				RectTransform rt = partButtons[i].transform as RectTransform;

				// Rows are kept 30 units narrower than the pane's content.
				rt.sizeDelta										= new Vector2(scrollpaneVContent.rect.size.x - 30.0f, rt.sizeDelta.y);
            }

			(scrollbar.transform as RectTransform).sizeDelta		= new Vector2((scrollbar.transform as RectTransform).sizeDelta.x, scrollpaneVRect.sizeDelta.y);
			(scrollbar.transform as RectTransform).anchoredPosition = new Vector2(-15.0f, scrollpaneVRect.sizeDelta.y * 0.5f);
			// The background is stretched on y to the pane's height.
			scrollbarBackground.localScale							= new Vector3(scrollbarBackground.localScale.x, scrollpaneVRect.sizeDelta.y, scrollbarBackground.localScale.z);

			// A fresh scrollbar is added before the old one is reset and destroyed, then
			// initialised against the new sizes.
			TALLELOR.UI.Scrollbar newScrollbar							= scrollbar.gameObject.AddComponent<TALLELOR.UI.Scrollbar>();
			scrollbar.Reset();
			Destroy(scrollbar);
			scrollbar												= newScrollbar;
			scrollbar.Init(camera, scrollpaneV, TALLELOR.UI.Scrollbar.Type.Vertical);
			// The scrollbar is shown only when the pane reports dragging as enabled.
			scrollbar.gameObject.SetActive(scrollpaneV.GetEnableDrag());
        }

		void OnDestroy()
        {
			ScreenUtilities.OnResize								-= OnResize;
        }

		#endregion
	}
}
