/*
 * Shows a scrollable popup that fades in and out and lists one part's name, chart name, quantity,
 * models, part numbers and materials from a JSON node. Awake finds the scene children and sets up
 * the vertical scrollpane, a blocker that closes the popup and a kit-finder button. Init or
 * SetPartData then stores the node and lays out the text again. Layout is incremental: the height
 * change of each text is measured and pushed onto every element below it and onto the height of
 * the scroll content. OnResize, OnAnimationUpdate and the close handler plug into the base popup's
 * resize handling and open/close animation.
 */
using System;
using UnityEngine;
using TMPro;
using Zalrarix;
using Zalrarix.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

namespace TALLELOR.Scenes.Part.Popups.PartZoom
{
	public class Popup : TALLELOR.Popup
	{
		protected override void Awake()
		{
			base.Awake();

			// All lookups are by child name, so renaming a child in the prefab makes Find return
			// null and Awake fail at that step.
			camera = transform.Find("Camera").GetComponent<Camera>();
			contentRect = transform.Find("Content") as RectTransform;
			// The original position is kept so OnResize can reapply the safe-area offset from a
			// fixed base instead of adding it again on every resize.
			contentOriginalPosition = contentRect.anchoredPosition;
			contentCurrentPosition = contentRect.anchoredPosition;

			// ScrollpaneV
			scrollpaneV = contentRect.Find("ScrollpaneV").gameObject.AddComponent<Scrollpane>();
			Button btnScrollV = scrollpaneV.transform.Find("BtnScroll").gameObject.AddComponent<Button>();
			btnScrollV.unselectOnPointerUp = true;
			// Any release on the blocker runs OnClickBtnClose, because upFunction names that
			// method on this object; renaming the handler means updating the string.
			Button blocker = transform.Find("Blocker").gameObject.AddComponent<Button>();
			blocker.upTarget = this.gameObject;
			blocker.upFunction = "OnClickBtnClose";

			scrollpaneVContent = scrollpaneV.transform.Find("Content");
			// The visible length is the scrollpane's own height; the scrollable length is then set
			// from the content's initial height.
			scrollpaneV.Init(Scrollpane.Axis.Vertical, (scrollpaneV.transform as RectTransform).sizeDelta.y, new Transform[] { scrollpaneVContent }, false, true, 0.0f, camera);
			scrollpaneV.SetPointerTargets(new Button[] { btnScrollV }, true);
			scrollpaneV.SetLength((scrollpaneVContent as RectTransform).sizeDelta.y, true);
			scrollpaneV.orthographicScale = GameInstance.GetOrthographicScaleForZoomUI();

			txtName = scrollpaneVContent.Find("TxtName").GetComponent<TextMeshProUGUI>();
			// Each text is meshed at once so its textBounds match the prefab's template text
			// before the first height measurement.
			txtName.ForceMeshUpdate();
			txtPartsList = scrollpaneVContent.Find("TxtPartsList").GetComponent<TextMeshProUGUI>();
			txtPartsList.ForceMeshUpdate();
			txtQuantity = scrollpaneVContent.Find("TxtQuantity").GetComponent<TextMeshProUGUI>();
			txtQuantity.ForceMeshUpdate();
			txtModelsLabel = scrollpaneVContent.Find("TxtModelsLabel").GetComponent<TextMeshProUGUI>();
			txtModelsLabel.ForceMeshUpdate();
			txtModels = scrollpaneVContent.Find("TxtModels").GetComponent<TextMeshProUGUI>();
			txtModels.ForceMeshUpdate();
			txtPartNumbersLabel = scrollpaneVContent.Find("TxtPartNumbersLabel").GetComponent<TextMeshProUGUI>();
			txtPartNumbersLabel.ForceMeshUpdate();

			txtPartNumbers = scrollpaneVContent.Find("TxtPartNumbers").GetComponent<TextMeshProUGUI>();
			txtPartNumbers.ForceMeshUpdate();
			txtMaterialsLabel = scrollpaneVContent.Find("TxtMaterialsLabel").GetComponent<TextMeshProUGUI>();
			txtMaterialsLabel.ForceMeshUpdate();
			txtMaterials = scrollpaneVContent.Find("TxtMaterials").GetComponent<TextMeshProUGUI>();
			txtMaterials.ForceMeshUpdate();


			// Sits on the content rect outside the scrollpane, so it stays in place while the text
			// scrolls.
			btnKitFinder = contentRect.Find("BtnKitFinder").gameObject.AddComponent<Button>();
			btnKitFinder.unselectOnPointerUp = true;
			btnKitFinder.upFunction = "OnClickBtnKitFinder";
			btnKitFinder.upTarget = this.gameObject;
			btnKitFinder.SetType(Button.Type.Tint);

			canvasGroup = GetComponent<CanvasGroup>();
		}

		Vector2 contentOriginalPosition = Vector3.zero;
		Vector2 contentCurrentPosition = Vector3.zero;

		new Camera camera;
		RectTransform contentRect;

		Scrollpane scrollpaneV;
		Transform scrollpaneVContent;

		TextMeshProUGUI txtName;
		TextMeshProUGUI txtPartsList;
		TextMeshProUGUI txtQuantity;
		TextMeshProUGUI txtModelsLabel;
		TextMeshProUGUI txtModels;
		TextMeshProUGUI txtPartNumbersLabel;
		TextMeshProUGUI txtPartNumbers;
		TextMeshProUGUI txtMaterialsLabel;
		TextMeshProUGUI txtMaterials;
		Button btnKitFinder;

		JSONNode dataNode;

		CanvasGroup canvasGroup;

		/// <summary>
		/// Layout runs before PostAwake, so the popup starts with the final text sizes.
		/// </summary>
		public void Init(JSONNode dataNode)
		{
			this.dataNode = dataNode;

			UpdateTextAndPositions();

			PostAwake();
		}
		public void SetPartData(JSONNode dataNode)
		{
			this.dataNode = dataNode;
			UpdateTextAndPositions();
		}
		/// <summary>
		/// Every move is relative to the current layout, because each delta compares against the
		/// text the field held just before. That keeps repeated SetPartData calls consistent. If
		/// the node is null, nothing changes.
		/// </summary>
		private void UpdateTextAndPositions()
		{
			if (dataNode == null)
			{
				Debug.Log("No part data given.");
				return;
			}

			// deltaY builds up down the column, so each element moves by the sum of the height
			// changes of everything above it.
			float deltaY = 0.0f;

			deltaY += SetTextAndGetHeightDelta(txtName, dataNode["Name"]);
			txtPartsList.transform.localPosition += new Vector3(0.0f, deltaY, 0.0f);

			deltaY += SetTextAndGetHeightDelta(txtPartsList, dataNode["Chart Name"]);
			txtQuantity.transform.localPosition += new Vector3(0.0f, deltaY, 0.0f);

			// The quantity line's text comes from a fixed prefix plus the Qty value.
			deltaY += SetTextAndGetHeightDelta(txtQuantity, "Qty: " + dataNode["Qty"]);
			txtModelsLabel.transform.localPosition += new Vector3(0.0f, deltaY, 0.0f);
			txtModels.transform.localPosition += new Vector3(0.0f, deltaY, 0.0f);

			deltaY += SetTextAndGetHeightDelta(txtModels, dataNode["Models"]);
			txtPartNumbersLabel.transform.localPosition += new Vector3(0.0f, deltaY, 0.0f);
			txtPartNumbers.transform.localPosition += new Vector3(0.0f, deltaY, 0.0f);

			deltaY += SetTextAndGetHeightDelta(txtPartNumbers, dataNode["Parts"]);
			txtMaterialsLabel.transform.localPosition += new Vector3(0.0f, deltaY, 0.0f);
			txtMaterials.transform.localPosition += new Vector3(0.0f, deltaY, 0.0f);

			deltaY += SetTextAndGetHeightDelta(txtMaterials, dataNode["Materials"]);

			// The content grows by -deltaY. For example, if the text grew by 40 units in total,
			// deltaY is -40, rows below moved down, and the content and scroll length gain 40.
			var contentSize = (scrollpaneVContent as RectTransform).sizeDelta;
			contentSize.y += -deltaY;
			(scrollpaneVContent as RectTransform).sizeDelta = contentSize;
			scrollpaneV.SetLength(contentSize.y, true);
		}
		/// <summary>
		/// Returns old minus new text height. It is positive when the text shrinks and negative
		/// when it grows, which matches a y-up local position shift.
		/// </summary>
		private float SetTextAndGetHeightDelta(TextMeshProUGUI txtTMPro, string text)
		{
			var previousHeight = txtTMPro.textBounds.size.y;
			txtTMPro.text = text;
			txtTMPro.ForceMeshUpdate();
			return (previousHeight - txtTMPro.textBounds.size.y);
		}

		private void OnClickBtnKitFinder()
		{
			GameInstance.OpenWebview("https://www.pumpparts.example/en-us/tools/kit-finder");
		}

		protected override void OnResize()
		{
			Vector2 screenSizeInUnits = ScreenUtilities.screenSizeInUnits;
			float safeAreaOffsetRight = Zalrarix.Screen.safeAreaOffsetRight;

			// The camera shows half the screen height in units, scaled by the zoom-UI orthographic
			// scale set on the scrollpane in Awake.
			camera.orthographicSize = ScreenUtilities.screenSizeInUnits.y * 0.5f;
			camera.orthographicSize *= scrollpaneV.orthographicScale;

			(transform as RectTransform).sizeDelta = screenSizeInUnits;
			// The content moves left by the right safe-area inset, always measured from the
			// original position.
			contentCurrentPosition = contentOriginalPosition + new Vector2(-safeAreaOffsetRight, 0.0f);
			contentRect.anchoredPosition = contentCurrentPosition;
		}
		protected override void OnAnimationUpdate()
		{
			float weight = timeAnimation.GetNormalizedTime();

			// Opacity follows the normalized animation time, so the popup fades in when opening
			// and fades out when closing.
			canvasGroup.alpha = weight;
		}
		public void OnClickBtnClose()
		{
			// Reverses the base animation to close the popup, then releases held pointers so the
			// scrollpane or buttons do not keep a captured pointer.
			SetDirection(-1);
			Zalrarix.Input.ReleaseAllPointerTargets();
		}
	}
}
