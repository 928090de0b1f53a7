/*
 * Runs the part viewer scene. It loads a part prefab chosen by the static partNumber, shows its
 * render camera in a UI RawImage, and sets up the sidebar buttons that switch the part between its
 * view states. Clicks on the view are turned into viewport coordinates and raycast into the part's
 * scene, and the part reports hits back through PartClicked. The part's StateChanged drives the
 * button highlights and the part and models modals. Leaving the scene sets targetScene, opens the
 * fade transition and, once it has opened, loads the splash scene with the target stored. OnResize
 * rebuilds the layout and render texture to fit the screen and safe area.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalrarix;
using Zalrarix.UI;
using SimpleJSON;
using TALLELOR.Data;
using TALLELOR.Popups;
using TALLELOR.Popups.HeadsUpDisplay;
using TALLELOR.Scenes.Splash;
using TALLELOR.Scenes.Part.Popups.PartModal;
using TALLELOR.Scenes.Part.Popups.ModelsModal;
using TALLELOR.Transitions.Fade;
using Button = Zalrarix.UI.Button;

namespace TALLELOR.Scenes.Part
{
	using Resources = UnityEngine.Resources;
	using Mathf = UnityEngine.Mathf;
	using Transition = TALLELOR.Transitions.Fade.Transition;

	public class Scene : MonoBehaviour
	{
		/// <summary>
		/// Static so it can be set before this scene loads; when it is null, Awake falls back to a
		/// default part number.
		/// </summary>
		static public string partNumber;

		new Camera camera;
		RectTransform content;
		RectTransform sideBar;

		Button btnBack;
		Button btnReset;
		Button btnParts;
		Button btnFlow;
		Button btnQR;
		RawImage cameraView;
		Button btnCameraView;
		RectTransform imgLogo;

		Part part;
		TALLELOR.Data.JSON.Pump pump;

		Transition transition;

		RenderTexture viewRenderTexture;

		TALLELOR.Scenes.Part.Popups.PartModal.Popup partModal = null;

		TALLELOR.Scenes.Part.Popups.ModelsModal.Popup modelsModal = null;

		private void Awake()
		{
			if (partNumber == null)
			{
				partNumber = "TP0623S5";
			}

			if (partNumber != string.Empty && partNumber != null)
			{
				// The prefab is found by convention under a folder named after the part number; if
				// none exists, part stays null and every handler below checks for that.
				GameObject partPrefab = Resources.Load<GameObject>("TALLELOR/Scenes/Part/Parts/" + partNumber + "/Part");
				if (partPrefab != null)
				{
					GameObject partObject = GameObject.Instantiate(partPrefab);
					partObject.transform.position = new Vector3(0, 0, -100);
					part = partObject.GetComponent<Part>();
					part.name = "Pump." + partNumber;
					part.PartClicked += OnPartClicked;
					part.StateChanged += OnStateChanged;
				}
			}

			camera = transform.Find("Camera").GetComponent<Camera>();
			content = transform.Find("Content") as RectTransform;
			sideBar = content.Find("Sidebar") as RectTransform;
			btnBack = GameInstance.SetupButton(sideBar.Find("BtnBack"), "OnBackBtnPressed", this.gameObject);
			btnReset = GameInstance.SetupButton(sideBar.Find("BtnReset"), "OnResetBtnPressed", this.gameObject);
			btnParts = GameInstance.SetupButton(sideBar.Find("BtnParts"), "OnPartsBtnPressed", this.gameObject);
			btnFlow = GameInstance.SetupButton(sideBar.Find("BtnFlow"), "OnFlowBtnPressed", this.gameObject);
			btnQR = GameInstance.SetupButton(sideBar.Find("BtnQR"), "OnQRBtnPressed", this.gameObject);
			cameraView = content.Find("CameraView").GetComponent<RawImage>();
			btnCameraView = cameraView.gameObject.AddComponent<Button>();
			btnCameraView.unselectOnPointerUp = true;
			btnCameraView.upFunction = "OnClickCameraView";
			btnCameraView.upTarget = this.gameObject;
			if (part != null)
				part.SetRotatorPointerTarget(new Button[] { btnCameraView });
			imgLogo = content.Find("ImgLogo") as RectTransform;

			pump = TALLELOR.Data.JSON.data.GetPumpByPartNumber(partNumber);
			string modelNumberToDisplay = string.Empty;

			if (pump != null && pump.bShowPartNumber)
				modelNumberToDisplay = pump.partNumber;

			if (pump != null)
				TALLELOR.Popups.HeadsUpDisplay.Popup.instance.SetTitleAndModel(pump.partViewTitle, modelNumberToDisplay);

			// Both flags must be present for the buttons to be configured; if either is missing,
			// all three buttons keep their prefab visibility.
			JSONNode bEnableXray = part != null ? part.partData["CameraData"]["bXrayEnabled"] : null;
			JSONNode bEnableExplosion = part != null ? part.partData["CameraData"]["bExplosionEnabled"] : null;

			if (bEnableXray != null && bEnableExplosion != null)
			{
				// Reset shows if either mode is on, Parts only with explosion, and Flow only with
				// x-ray. With x-ray alone, Flow moves to a fixed position.
				btnReset.gameObject.SetActive(bEnableXray.AsBool || bEnableExplosion.AsBool);
				btnParts.gameObject.SetActive(bEnableExplosion.AsBool);
				btnFlow.gameObject.SetActive(bEnableXray.AsBool);

				if (!bEnableExplosion.AsBool && bEnableXray.AsBool)
				{
					(btnFlow.transform as RectTransform).anchoredPosition = new Vector2(-173.0f, -775.8f);
				}
			}

			RenderButtons();

			ScreenUtilities.OnResize += OnResize;
			OnResize();


			// Instantiate transition
			transition = Transition.Instance();
			transition.callbackTarget = this.gameObject;
			transition.Init();

			// Instantiate models modal
			modelsModal = PopupManager.Load<TALLELOR.Scenes.Part.Popups.ModelsModal.Popup>();
			// Gets a null node when no part was loaded; it starts opening at once, matching the
			// INFO check in OnStateChanged.
			modelsModal.Init(part != null ? part.partData["ProductMatrix"] : null);
			modelsModal.SetDirection(1, true);
		}

		/// <summary>
		/// Read by OnTransitionOpen once the transition has covered the screen, so each exit
		/// handler sets it before calling transition.Open.
		/// </summary>
		string targetScene = "";
		private void OnBackBtnPressed()
		{
			if (pump != null && pump.bExitToCategoryFromPart)
			{
				TALLELOR.Scenes.Category.Scene.category = TALLELOR.Data.JSON.data.GetCategoryByPartNumber(partNumber);
				targetScene = "TALLELOR.Scenes.Category";
			}
			else
			{
				targetScene = "TALLELOR.Scenes.Landing";
			}
			transition.Open(false);
		}
		private void OnResetBtnPressed()
		{
			if (part != null)
				part.SetInfoView();
		}
		private void OnPartsBtnPressed()
		{
			if (part != null)
				part.SetPartView();
		}
		private void OnFlowBtnPressed()
		{
			if (part != null)
				part.SetFlowView();
		}
		private void OnQRBtnPressed()
		{
			targetScene = "TALLELOR.Scenes.Scan";
			// Scan gets this scene's name so it can come back here.
			TALLELOR.Scenes.Scan.Scene.returnScene = "TALLELOR.Scenes.Part";
			transition.Open(false);
		}
		private void OnTransitionClose()
		{
		}

		private void Update()
		{
			// Panning or zooming the model leaves the info view, the same as a tap does in
			// OnClickCameraView.
			if (part != null && (part.rotator.IsPanning() || part.rotator.IsZooming()))
			{
				if (part.state == Part.State.INFO)
					part.SetIdleView();
			}
		}
		private void OnClickCameraView()
		{
			if (part != null && part.state == Part.State.INFO)
				part.SetIdleView();

			Vector2 screenSizeInUnits = ScreenUtilities.screenSizeInUnits;

			// Get the pointer
			RectTransform btnRectTransform = btnCameraView.transform as RectTransform;
			// Turns the pointer into 0-1 viewport space of the camera view. The world point is
			// moved from a centred origin to a lower-left one, then offset by the button's
			// anchoredPosition and divided by its size. For example, with the screen 2000 units
			// wide and a left inset of 0, the view starts at 312 and is 1688 wide; a pointer at
			// the centre gives 1000, then 688, then about 0.41.
			Vector3 positionInUnits = camera.ScreenToWorldPoint(btnCameraView.GetCurrentPointer().position);
			positionInUnits = positionInUnits + new Vector3(screenSizeInUnits.x * 0.5f, screenSizeInUnits.y * 0.5f);
			Vector2 pointer = new Vector2(positionInUnits.x, positionInUnits.y);
			// Get the difference between the center of the btn and the pointer
			pointer = pointer - btnRectTransform.anchoredPosition;
			// Get the 0.0-1.0 space
			pointer = new Vector2(pointer.x / btnRectTransform.sizeDelta.x, pointer.y / btnRectTransform.sizeDelta.y);


			// Create the pointer ray cast and send the message Clicked back if the ray hits the part
			RaycastHit hitInfo;
			// Layer mask 1 tests only Unity's layer 0. Whatever the ray hits gets Clicked and may
			// ignore it.
			if (part != null && part.camera != null && Physics.Raycast(part.camera.ViewportPointToRay(pointer), out hitInfo, part.camera.farClipPlane, 1) && hitInfo.transform != null)
			{
				hitInfo.transform.gameObject.SendMessage("Clicked", SendMessageOptions.DontRequireReceiver);
			}
		}

		private void OnPartClicked(string part)
		{
			// Ignores parts that have no data entry under their name.
			if (this.part.partData[part] == null)
				return;

			// The modal is created once and reused for later clicks. OnPartModalClosed clears the
			// reference, so the next click loads a new modal.
			if (partModal == null)
			{
				partModal = PopupManager.Load<TALLELOR.Scenes.Part.Popups.PartModal.Popup>();
				partModal.Init(this.part.partData[part]);
				partModal.OnCloseEvent += this.OnPartModalClosed;
			}
			else
			{
				partModal.SetPartData(this.part.partData[part]);
			}

		}
		private void OnPartModalClosed(Popup popup)
		{
			partModal = null;
		}

		/// <summary>
		/// A state change closes the part modal and refreshes the buttons. It also shows the models
		/// modal only in INFO.
		/// </summary>
		private void OnStateChanged()
		{
			if (partModal != null)
				partModal.SetDirection(-1, false);

			RenderButtons();

			modelsModal.SetDirection(part.state == Part.State.INFO ? 1 : -1);
		}
		private void RenderButtons()
		{
			if (part == null)
				return;

			// Each button has On and Off children; Reset reads as on in both IDLE and INFO.
			btnReset.transform.Find("On").gameObject.SetActive(part.state == Scenes.Part.Part.State.IDLE || part.state == Scenes.Part.Part.State.INFO);
			btnReset.transform.Find("Off").gameObject.SetActive(!(part.state == Scenes.Part.Part.State.IDLE || part.state == Scenes.Part.Part.State.INFO));

			btnParts.transform.Find("On").gameObject.SetActive(part.state == Scenes.Part.Part.State.PARTS);
			btnParts.transform.Find("Off").gameObject.SetActive(!(part.state == Scenes.Part.Part.State.PARTS));

			btnFlow.transform.Find("On").gameObject.SetActive(part.state == Scenes.Part.Part.State.FLOW);
			btnFlow.transform.Find("Off").gameObject.SetActive(!(part.state == Scenes.Part.Part.State.FLOW));
		}

		private void OnTransitionOpen()
		{
			// The chosen target goes to the splash scene through its static field, and the splash
			// scene is loaded instead of the target itself.
			Scenes.Splash.Scene.scene = targetScene;
			UnityEngine.SceneManagement.SceneManager.LoadScene("TALLELOR.Scenes.Splash");
		}

		private void OnResize()
		{
			Vector2 screenSizeInUnits = ScreenUtilities.screenSizeInUnits;

			float safeAreaOffsetTop = Zalrarix.Screen.safeAreaOffsetTop;
			float safeAreaOffsetLeft = Zalrarix.Screen.safeAreaOffsetLeft;
			float safeAreaOffsetRight = Zalrarix.Screen.safeAreaOffsetRight;
			float safeAreaOffsetBottom = Zalrarix.Screen.safeAreaOffsetBottom;

			camera.orthographicSize = ScreenUtilities.screenSizeInUnits.y * 0.5f;

			content.sizeDelta = screenSizeInUnits;
			// The sidebar is 328 units plus the left inset, and the camera view starts at 312 plus
			// the left inset, so the two overlap by 16. With an inset of 44, the sidebar is 372
			// wide and the view starts at 356.
			sideBar.sizeDelta = new Vector2(328.0f + safeAreaOffsetLeft, sideBar.sizeDelta.y);
			(btnQR.transform as RectTransform).anchoredPosition = new Vector2(-171.0f, 143.0f + safeAreaOffsetBottom);

			RectTransform cameraViewRT = cameraView.transform as RectTransform;
			cameraViewRT.anchoredPosition = new Vector2(312.0f + safeAreaOffsetLeft, 0.0f);
			cameraViewRT.sizeDelta = new Vector2(screenSizeInUnits.x - (312.0f + safeAreaOffsetLeft), cameraViewRT.sizeDelta.y);

			// The old texture is released before a new one is made at the view's rounded size with
			// a 24-bit depth buffer. The part camera is then pointed at it, and its aspect is
			// reset to the new size.
			if (viewRenderTexture != null)
				viewRenderTexture.Release();
			viewRenderTexture = new RenderTexture(Mathf.RoundToInt(cameraViewRT.sizeDelta.x), Mathf.RoundToInt(cameraViewRT.sizeDelta.y), 24);
			cameraView.texture = viewRenderTexture;
			if (part != null)
			{
				part.camera.targetTexture = viewRenderTexture;
				part.camera.ResetAspect();
			}
			imgLogo.anchoredPosition = new Vector2(-196.0f, imgLogo.anchoredPosition.y) + new Vector2(-safeAreaOffsetRight, 0.0f);



		}

		private void OnDestroy()
		{
			if (TALLELOR.Popups.HeadsUpDisplay.Popup.instance != null)
				TALLELOR.Popups.HeadsUpDisplay.Popup.instance.SetTitleAndModel("", "");

			// Unhooks from the static resize event, which otherwise keeps calling into this
			// destroyed scene.
			ScreenUtilities.OnResize -= OnResize;
			if (viewRenderTexture != null)
				viewRenderTexture.Release();
		}
	}
}
