/*
 * Runs the landing screen. It lists the categories in the order set by categoriesOrder as Item
 * rows in a vertical scroll pane, each 990 units tall, and offers QR and learn-more buttons in the
 * preview panel. Every navigation sets targetScene plus any static field the destination reads,
 * then starts the fade, and OnTransitionOpen loads Splash with that target. OnResize fits the
 * layout to the safe area, resizes each row and rebuilds the scrollbar. It runs at the end of
 * Awake and on each ScreenUtilities.OnResize until OnDestroy.
 */
using System.Collections.Generic;
using TALLELOR.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

using Zalrarix;
using Zalrarix.UI;
using Screen = Zalrarix.Screen;
using Resources = UnityEngine.Resources;

namespace TALLELOR.Scenes.Landing
{
	using SceneManager = UnityEngine.SceneManagement.SceneManager;

	public class Scene : MonoBehaviour
    {
		List<Item>					items									= new List<Item>();

		Camera						camera;
		RectTransform				background;
		RectTransform				content;
		RectTransform				preview;
		RectTransform				imgProductRect;
		Button						btnQR;
		RectTransform				productNameRect;
		TMPro.TextMeshProUGUI		txtProductName;
		RectTransform				productDescriptionRect;
		TMPro.TextMeshProUGUI		txtProductDescription;
		Button						btnLearnMore;
		Scrollpane					scrollpaneV;
		RectTransform				scrollpaneVRect;
		RectTransform				scrollpaneVContent;
		TALLELOR.UI.Scrollbar			scrollbar;
		Transform					scrollbarBackground;
		/// <summary>
		/// This holds the category index of the row being built in InitializeCategories.
		/// </summary>
		int							index									= 0;
		string						targetScene								= "";

		[HideInInspector]
		public JSON					categories;
		Transition					transition;

        #region MonoBehavior Methods

		void Awake()
        {
            categories = JSON.data;

			camera					= transform.Find("Camera")															.GetComponent<Camera>();
			background				= transform.Find("Background")														as RectTransform;
			content					= transform.Find("Content")															.GetComponent<RectTransform>();
			preview					= content.Find("Preview")															.GetComponent<RectTransform>();
			imgProductRect			= preview.Find("ImgProduct")														.GetComponent<RectTransform>();

			productNameRect			= preview.Find("ProductName")														.GetComponent<RectTransform>();
			productDescriptionRect	= preview.Find("ProductDescription")												.GetComponent<RectTransform>();
			txtProductName			= productNameRect																	.GetComponent<TMPro.TextMeshProUGUI>();
			txtProductDescription	= productDescriptionRect															.GetComponent<TMPro.TextMeshProUGUI>();
			
			btnLearnMore			= GameInstance.SetupButton(preview.Find("BtnLearnMore"),		"OnClickBtnLearnMore",		gameObject,	true);
			btnQR					= GameInstance.SetupButton(preview.Find("BtnQR"),					"OnClickBtnQR",				gameObject,	true);

            scrollpaneVRect			= content.Find("ScrollpaneV")														.GetComponent<RectTransform>();
            scrollpaneV				= scrollpaneVRect																	.gameObject.AddComponent<Scrollpane>();
			scrollpaneVContent		= scrollpaneVRect.Find("Content")													.GetComponent<RectTransform>();
			scrollbar				= content.Find("Scrollbar")															.gameObject.AddComponent<TALLELOR.UI.Scrollbar>();
			scrollbarBackground		= scrollbar.transform.Find("Background");

            InitializeCategories();

			transition				= Transitions.Fade.Transition.Instance();
			transition.callbackTarget										= gameObject;
			transition.Init(true);

			ScreenUtilities.OnResize										+= OnResize;
			OnResize();
        }

		void InitializeCategories()
        {
			GameObject itemObject						= Resources.Load<GameObject>("TALLELOR/Scenes/Landing/Item");

			for(int i = 0; i < scrollpaneVContent.childCount; i++)
				Destroy(scrollpaneVContent.GetChild(i).gameObject);

			// Entry i of categoriesOrder is an index into the categories list. For example, an
			// order of {2,0,1} shows categories[2] first.
			int itemCount								= categories.categoriesOrder.Length;
			List<Button> itemButtons					= new List<Button>();

			// The list is replaced, so OnResize only ever walks the rows built here.
			items										= new List<Item>();

            for(int i = 0; i < itemCount; i++)
            {
				index									= categories.categoriesOrder[i];
				GameObject itemInstance					= Instantiate(itemObject, scrollpaneVContent);

				itemInstance.name						= "Item." + categories.categories[index].previewName;

				Item item								= itemInstance.AddComponent<Item>();
				item.Init(categories.categories[index]);
				// Clicks from each row are sent to this scene object.
				item.button.upTarget					= gameObject;
				items.Add(item);
				// Row i sits at y = -990·i, so the third row is at -1980. The same 990 sets the
				// scroll length here and in OnResize, so change all three together.
				itemInstance.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 990 * -i, 0);
				itemButtons.Add(item.button);
				
            }

			scrollpaneV.Init(Scrollpane.Axis.Vertical, scrollpaneVContent.rect.size.y, new Transform[] { scrollpaneVContent.transform }, false, true, 0, camera);
			scrollbar.Init(camera, scrollpaneV, TALLELOR.UI.Scrollbar.Type.Vertical);
			scrollpaneV.SetLength(itemCount * 990, true);
			scrollpaneV.SetPointerTargets(itemButtons.ToArray(), true);

			// BtnScroll becomes an extra pointer target that unselects on release.
			Button button = scrollpaneV.transform.Find("BtnScroll").gameObject.AddComponent<Button>();
			button.unselectOnPointerUp = true;
			scrollpaneV.AddPointerTargets(new Button[] { button }, true);
        }

		void OnTransitionClose()
        {
			
        }

		void OnClickBtnQR()
        {			
			targetScene							= "TALLELOR.Scenes.Scan";
			transition.Open(false);
			// The Scan scene reads this field to know that it should return to Landing.
			TALLELOR.Scenes.Scan.Scene.returnScene	= "TALLELOR.Scenes.Landing";
        }

		void OnClickBtnLearnMore()
        {
			// This fixed part number is what the Part scene opens from the learn-more button.
			TALLELOR.Scenes.Part.Scene.partNumber	= "EP20X";
			targetScene							= "TALLELOR.Scenes.Part";
			transition.Open(false);
        }

		void OnLearnBtnClicked(string cat)
        {
			// If no category has that name, nothing happens. With duplicate names, each match
			// reassigns the static category and calls Open again, so the last match is the one
			// that is kept.
			for(int i = 0; i < categories.categories.Count; i++)
            {
				if(categories.categories[i].name == cat)
                {
					TALLELOR.Scenes.Category.Scene.category	= categories.categories[i];
					targetScene							= "TALLELOR.Scenes.Category";
					transition.Open(false);
				}
            }
        }
        void OnTransitionOpen()
        {
			Splash.Scene.scene									= targetScene;
			SceneManager.LoadScene("TALLELOR.Scenes.Splash");
        }

		void OnResize()
        {
			Vector2 screenSize									= ScreenUtilities.screenSizeInUnits;

			float topOffset										= Screen.safeAreaOffsetTop;
			float leftOffset									= Screen.safeAreaOffsetLeft;
			float rightOffset									= Screen.safeAreaOffsetRight;
			float bottomOffset									= Screen.safeAreaOffsetBottom;

			Screen.GetScreenRatioPercentOfDefaultRatio(false);

			camera.orthographicSize								= ScreenUtilities.screenSizeInUnits.y * 0.5f;

			// set background size
			background.sizeDelta								= screenSize;

			// set content
			content.localPosition								= new Vector3(leftOffset * 0.5f - rightOffset * 0.5f, bottomOffset * 0.5f - topOffset * 0.5f, 0.0f);
			content.sizeDelta									= new Vector2(ScreenUtilities.screenSizeInUnits.x - (leftOffset + rightOffset), ScreenUtilities.screenSizeInUnits.y - (topOffset + bottomOffset));
			
			Vector2 contentSize									= content.sizeDelta;

			// Widths scale with content width relative to Screen.defaultSize.x. Heights leave 230
			// units below the content height.
			preview.sizeDelta									= new Vector2(contentSize.x * (1551.0f / Screen.defaultSize.x), contentSize.y - 230);
			scrollpaneVRect.sizeDelta							= new Vector2(contentSize.x * (1329.0f / Screen.defaultSize.x), contentSize.y - 230);
			scrollpaneVRect.anchoredPosition					= new Vector2(0, 1930 - (topOffset + bottomOffset));

			scrollpaneV.SetPageSize(scrollpaneVRect.sizeDelta.y);
			// The length is recomputed from the row count after the page size changes, so 4 rows
			// give 3960.
			scrollpaneV.SetLength(items.Count * 990, true);

			for(int i = 0; i < items.Count; i++)
            {
				RectTransform rt									= items[i].transform as RectTransform;

				rt.sizeDelta										= new Vector2(scrollpaneVContent.rect.size.x - 30.0f, rt.sizeDelta.y);
				// The row's width is set first, and then each row redoes its own layout for that
				// width.
				items[i].OnResize();
            }

			(scrollbar.transform as RectTransform).sizeDelta		= new Vector2((scrollbar.transform as RectTransform).sizeDelta.x, scrollpaneVRect.sizeDelta.y);
			(scrollbar.transform as RectTransform).anchoredPosition = new Vector2(-15.0f, scrollpaneVRect.sizeDelta.y * 0.5f);
			scrollbarBackground.localScale						= new Vector3(scrollbarBackground.localScale.x, scrollpaneVRect.sizeDelta.y, scrollbarBackground.localScale.z);

			// A fresh scrollbar is added before the old one is reset and destroyed, then
			// initialised against the new sizes. It is shown only when the pane allows dragging.
			TALLELOR.UI.Scrollbar newScrollbar						= scrollbar.gameObject.AddComponent<TALLELOR.UI.Scrollbar>();
			scrollbar.Reset();
			Destroy(scrollbar);
			scrollbar											= newScrollbar;
			scrollbar.Init(camera, scrollpaneV, TALLELOR.UI.Scrollbar.Type.Vertical);
			scrollbar.gameObject.SetActive(scrollpaneV.GetEnableDrag());
        }

		void OnDestroy()
        {
			// This unsubscribes from the static resize event, so it stops calling into this
			// destroyed scene.
			ScreenUtilities.OnResize -= OnResize;
        }
		#endregion
	}
}
