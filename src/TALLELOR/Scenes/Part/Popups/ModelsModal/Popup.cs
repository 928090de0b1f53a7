/*
 * Runs the models modal: a popup whose content panel slides in from the right, showing size arrows
 * with imperial and metric dimensions, a scrolling table, an optional more-information button that
 * opens a web view, and a scroll-area button that opens a zoom popup. Awake looks up the children
 * and wires the scroll pane and buttons; Init must follow it, reading the product-matrix JSON,
 * building the rows and then calling PostAwake. OnResize and OnAnimationUpdate share
 * contentCurrentPosition to place the sliding panel.
 */
using System;

using UnityEngine;
using Zalrarix.UI;

using Zalrarix;

using TMPro;

using Lorvora.UI;

using SimpleJSON;

namespace TALLELOR.Scenes.Part.Popups.ModelsModal
{
using PopupManager = Zalrarix.PopupManager;

public class Popup : TALLELOR.Popup
{
	// Private
	private Camera camera;
	private CanvasGroup sizeArrowsCanvasGroup;
	private TextMeshProUGUI txtHeightImperial;
	private TextMeshProUGUI txtHeightMetric;
	private TextMeshProUGUI txtWidthImperial;
	private TextMeshProUGUI txtWidthMetric;
	private TextMeshProUGUI txtDepthImperial;
	private TextMeshProUGUI txtDepthMetric;
	//---
	private RectTransform contentRect;
	/// <summary>
	/// Resting position captured in Awake; OnResize derives contentCurrentPosition from it by
	/// shifting left by the right safe-area offset.
	/// </summary>
	private Vector2 contentOriginalPosition = Vector3.zero;
	private Vector2 contentCurrentPosition = Vector3.zero;

	private Scrollpane scrollpaneV;
	private Transform scrollpaneVContent;
	private Button btnMoreInformation;

	private string productMatrixLink = string.Empty;

	private JSONNode productMatrixNode;
	/// <summary>
	/// Decides whether InstantiateScrollpaneV reserves 112 units of panel height for the
	/// more-information strip.
	/// </summary>
	private bool bLearnMoreEnabled = false;

	private Button btnScroll;

	private TextMeshProUGUI txtZoom;

	protected override void Awake()
	{
		base.Awake();

		this.camera = this.transform.Find("Camera").GetComponent<Camera>();

		// Find size arrows
		this.sizeArrowsCanvasGroup = this.transform.Find("SizeArrows").GetComponent<CanvasGroup>();
		this.txtHeightImperial = this.sizeArrowsCanvasGroup.transform.Find("Height/TxtImperial").GetComponent<TextMeshProUGUI>();
		this.txtHeightMetric = this.sizeArrowsCanvasGroup.transform.Find("Height/TxtMetric").GetComponent<TextMeshProUGUI>();
		this.txtWidthImperial = this.sizeArrowsCanvasGroup.transform.Find("Width/TxtImperial").GetComponent<TextMeshProUGUI>();
		this.txtWidthMetric = this.sizeArrowsCanvasGroup.transform.Find("Width/TxtMetric").GetComponent<TextMeshProUGUI>();
		this.txtDepthImperial = this.sizeArrowsCanvasGroup.transform.Find("Depth/TxtImperial").GetComponent<TextMeshProUGUI>();
		this.txtDepthMetric = this.sizeArrowsCanvasGroup.transform.Find("Depth/TxtMetric").GetComponent<TextMeshProUGUI>();

		this.contentRect = this.transform.Find("Content") as RectTransform;
		this.contentOriginalPosition = this.contentRect.anchoredPosition;
		this.contentCurrentPosition = this.contentRect.anchoredPosition;

		this.scrollpaneV = this.contentRect.Find("ScrollpaneV").gameObject.AddComponent<Scrollpane>();
		this.btnScroll = this.scrollpaneV.transform.Find("BtnScroll").gameObject.AddComponent<Button>();
		this.btnScroll.unselectOnPointerUp = true;
		this.btnScroll.upTarget = this.gameObject;
		// The handler is named by string, so renaming OnClickBtnZoom must be matched here, as for
		// the more-information handler below.
		this.btnScroll.upFunction = "OnClickBtnZoom";

		// The collider is sized by hand at the end of InstantiateScrollpaneV instead.
		this.btnScroll.GetComponent<BoxColliderHelper>().enabled = false;

		this.scrollpaneVContent = this.scrollpaneV.transform.Find("Content");
		this.scrollpaneV.Init
		(
			Scrollpane.Axis.Vertical,
			(this.scrollpaneV.transform as RectTransform).sizeDelta.y,
			new Transform[] {this.scrollpaneVContent},
			false, true, 0.0f,
			this.camera
		);

		this.scrollpaneV.SetPointerTargets(new Button[] { this.btnScroll }, true); // The child items may need to hold pointers down too

		// Provisional length from the prefab content height; InstantiateScrollpaneV replaces it
		// with the summed row heights.
		this.scrollpaneV.SetLength((scrollpaneVContent as RectTransform).sizeDelta.y, true);

		this.btnMoreInformation = this.contentRect.Find("BtnMoreInformation").gameObject.AddComponent<Button>();
		this.btnMoreInformation.unselectOnPointerUp = true;
		this.btnMoreInformation.upFunction = "OnClickBtnBtnMoreInformation";
		this.btnMoreInformation.upTarget = this.gameObject;
		this.btnMoreInformation.SetType(Button.Type.Tint);

		this.txtZoom = this.contentRect.Find("TxtZoom").GetComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Must follow Awake, since it uses the looked-up labels and scroll pane. A null node is
	/// accepted: the button and size arrows are hidden and the table gets placeholder rows.
	/// </summary>
	public void Init(JSONNode productMatrixNode)
	{
		this.productMatrixNode = productMatrixNode;

		if(productMatrixNode != null)
		{
			this.productMatrixLink = productMatrixNode["MoreInfoLink"];
		}
		// A missing or empty MoreInfoLink hides the button and, through bLearnMoreEnabled, drops
		// the 112-unit strip from the layout.
		if(this.productMatrixLink == null || this.productMatrixLink == string.Empty)
		{
			this.bLearnMoreEnabled = false;
			this.btnMoreInformation.gameObject.SetActive(false);
		}
		else
		{
			this.bLearnMoreEnabled = true;
		}

		// Check dims
		JSONNode dims = productMatrixNode != null ? productMatrixNode["Dimensions"] : null;

		// Set dims if they exist
		if(dims != null)
		{
			this.txtHeightImperial.text = dims["Imperial"]["Height"];
			this.txtHeightMetric.text = dims["Metric"]["Height"];
			this.txtWidthImperial.text = dims["Imperial"]["Width"];
			this.txtWidthMetric.text = dims["Metric"]["Width"];
			this.txtDepthImperial.text = dims["Imperial"]["Depth"];
			this.txtDepthMetric.text = dims["Metric"]["Depth"];
		}
		// Remove dims if they don't exist
		else
		{
			this.sizeArrowsCanvasGroup.gameObject.SetActive(false);
		}

		// Runs after bLearnMoreEnabled is set, because the layout height depends on it.
		InstantiateScrollpaneV();

		this.PostAwake();
	}

	/// <summary>
	/// The Rows array holds comma-separated titles at index 0, subtitles at index 1 and one data
	/// row per later index. Rows stack downward from y 0, each placed at minus the summed height
	/// above it, and that total sets the scroll length and panel height.
	/// </summary>
	private void InstantiateScrollpaneV()
	{
		// Load json node
		JSONArray rowArray = null;
		if(productMatrixNode != null)
		{
			JSONNode rowNode = productMatrixNode["Rows"];
			if(rowNode != null)
			{
				rowArray = rowNode.AsArray;
			}
		}

		// Load assets
		GameObject titlesPrefab = UnityEngine.Resources.Load<GameObject>("TALLELOR/Scenes/Part/Popups/ModelsModal/TitlesRow");
		GameObject dataPrefab = UnityEngine.Resources.Load<GameObject>("TALLELOR/Scenes/Part/Popups/ModelsModal/DataRow");

		//--- Calculate height
		// setup
		float h = 0.0f;
		// Without row data the count is 10, so the loop creates 8 placeholder data rows (indices 2
		// to 9); a Rows array of 6 entries gives 4.
		int len = 10;
		if(rowArray != null)
		{
			len = rowArray.Count;
		}

		// create titles
		TitleRow titleRow = GameObject.Instantiate(titlesPrefab).AddComponent<TitleRow>();
		titleRow.transform.SetParent(this.scrollpaneVContent);
		titleRow.transform.localPosition = Vector3.zero;
		(titleRow.transform as RectTransform).anchoredPosition = Vector2.zero;

		// Init title row
		if(rowArray != null)
		{
			titleRow.Init(rowArray[0], rowArray[1]);
		}
		// Or init with empty
		else
		{
			// Four commas split into five empty fields, enough for the four columns TitleRow.Init
			// reads.
			titleRow.Init(",,,,", ",,,,");
		}

		h += titleRow.GetHeight();

		//---
		for(int i = 2; i < len; ++i)
		{
			DataRow dataRow = GameObject.Instantiate(dataPrefab).AddComponent<DataRow>();
			dataRow.transform.SetParent(this.scrollpaneVContent);
			dataRow.transform.localPosition = Vector3.zero;
			(dataRow.transform as RectTransform).anchoredPosition = new Vector2(0.0f, -h);

			if(rowArray != null)
			{
				dataRow.Init(rowArray[i]);
			}
			else
			{
				dataRow.Init(",,,,");
			}

			h += dataRow.GetHeight();
		}

		//---
		float heightContent = 0.0f;
		float heightDisclosure = 112;
		if(!bLearnMoreEnabled)
		{
			heightDisclosure = 0.0f;
		}

		// Panel height is capped at 1260. With the strip, rows totalling 900 give 1012; rows
		// totalling 1300 give 1260, a 1148-unit page over a 1300-unit length, so the table
		// scrolls.
		if(h + heightDisclosure > 1260)
		{
			heightContent = 1260;
		}
		else
		{
			heightContent = h + heightDisclosure;
		}

		// set sizes
		this.contentRect.sizeDelta = new Vector2(this.contentRect.sizeDelta.x, heightContent);
		(this.scrollpaneV.transform as RectTransform).sizeDelta = new Vector2((this.scrollpaneV.transform as RectTransform).sizeDelta.x, heightContent - heightDisclosure);
		this.scrollpaneV.SetPageSize(heightContent - heightDisclosure);
		this.scrollpaneV.SetLength(h, true);

		// Resize BtnScroll
		BoxCollider boxColliderScrollPointer = this.btnScroll.GetComponent<BoxCollider>();
		// The collider spans the whole content panel and is moved to its position, so taps across
		// the panel reach the zoom handler.
		boxColliderScrollPointer.size = new Vector3(contentRect.sizeDelta.x, contentRect.sizeDelta.y, 0.0f);
		boxColliderScrollPointer.transform.position = this.contentRect.position;
	}

	/// <summary>
	/// Returns old height minus new, positive when the text shrinks, the opposite sign of
	/// TitleRow's method. Example: 50 before, 30 after gives 20.
	/// </summary>
	private float SetTextAndGetHeightDelta(TextMeshProUGUI txtTMPro, string text)
	{
		float h = txtTMPro.textBounds.size.y;

		txtTMPro.text = text;
		txtTMPro.ForceMeshUpdate();

		return h - txtTMPro.textBounds.size.y;
	}

	private void OnClickBtnBtnMoreInformation()
	{
		if(productMatrixLink != string.Empty)
		{
			GameInstance.OpenWebview(productMatrixLink);
		}
	}

	/// <summary>
	/// After the completion handling and event, buttons become interactive again only after a run
	/// with positive direction; other directions leave them unchanged.
	/// </summary>
	protected override void OnAnimationCompleteInternal()
	{
		this.OnAnimationComplete();
		if(this.OnAnimationCompleteEvent != null)
		{
			this.OnAnimationCompleteEvent(this, this.timeAnimation);
		}

		// Back
		if(this.timeAnimation.GetDirection() > 0)
		{
			this.SetButtonsInteractive(true);
		}
	}

	/// <summary>
	/// The orthographic size is half the screen height in units so the camera spans the full
	/// height, and the panel's resting position moves left by the right safe-area offset.
	/// OnAnimationUpdate is called at the end so the new position applies at once.
	/// </summary>
	protected override void OnResize()
	{
		Vector2 size = ScreenUtilities.screenSizeInUnits;

		float safeAreaRight = Zalrarix.Screen.safeAreaOffsetRight;

		// Set Camera size
		this.camera.orthographicSize = ScreenUtilities.screenSizeInUnits.y * 0.5f;

		// Set this size
		(this.transform as RectTransform).sizeDelta = size;

		// Set rect positions
		this.contentCurrentPosition = this.contentOriginalPosition + new Vector2(-safeAreaRight, 0.0f);

		// Set active
		this.txtZoom.gameObject.SetActive(GameInstance.ShouldShowZoomUI());

		// Update animation
		this.OnAnimationUpdate();
	}

	protected override void OnAnimationUpdate()
	{
		float normalizedTime = this.timeAnimation.GetNormalizedTime();

		normalizedTime = Zalrarix.Mathf.EaseInOutAlphaByRadius(normalizedTime);

		// Slides from x equal to the panel width at eased time 0 to the resting position at 1,
		// keeping the resting y. Example: width 800, resting (−40, 0), eased time 0.5 gives (380,
		// 0).
		this.contentRect.anchoredPosition = Vector3.Lerp(new Vector2(contentRect.sizeDelta.x, contentCurrentPosition.y), contentCurrentPosition, normalizedTime);

		this.sizeArrowsCanvasGroup.alpha = normalizedTime;
	}

	/// <summary>
	/// Does nothing when the zoom UI is not to be shown; otherwise pointer targets are released,
	/// and a zoom popup is loaded 3000 units below the popup manager, given the same node and
	/// started with direction 1.
	/// </summary>
	public void OnClickBtnZoom()
	{
		if(!GameInstance.ShouldShowZoomUI())
		{
			return;
		}

		Zalrarix.Input.ReleaseAllPointerTargets();

		GameObject popupGameObject = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("TALLELOR/Scenes/Part/Popups/ModelsZoom/Popup"));
		TALLELOR.Scenes.Part.Popups.ModelsZoom.Popup popup = popupGameObject.AddComponent<TALLELOR.Scenes.Part.Popups.ModelsZoom.Popup>();
		popup.transform.position = PopupManager.Instance().transform.position - Vector3.up * 3000.0f;
		popup.transform.rotation = Quaternion.identity;
		popup.transform.localScale = Vector3.one;

		popup.Init(this.productMatrixNode);

		// Set direction
		popup.SetDirection(1, false);

		popup.OnAnimationCompleteEvent += OnPopupAnimationComplete;
	}
	/// <summary>
	/// A direction of zero or less marks a closing run: the popup is destroyed and unused assets
	/// unloaded; opening runs are ignored.
	/// </summary>
	public void OnPopupAnimationComplete(TALLELOR.Popup popup, TimeAnimation timeAnimation)
	{
		if(timeAnimation.GetDirection() <= 0)
		{
			GameObject.Destroy(popup.gameObject);
			Zalrarix.Resources.UnloadUnusedAssets();
		}
	}

}

/// <summary>
/// Header row of the table: column 1 has only a title, columns 2 to 4 a title with a subtitle
/// below. Init grows the row by the largest growth of any column's text, and GetHeight reports the
/// result for stacking.
/// </summary>
public class TitleRow : MonoBehaviour
{
	private TextMeshProUGUI txtTitle1;
	private TextMeshProUGUI txtTitle2;
	private TextMeshProUGUI txtSubtitle2;
	private TextMeshProUGUI txtTitle3;
	private TextMeshProUGUI txtSubtitle3;
	private TextMeshProUGUI txtTitle4;
	private TextMeshProUGUI txtSubtitle4;

	private void Awake()
	{
		this.txtTitle1 = this.transform.Find("TxtTitle.1").GetComponent<TextMeshProUGUI>();
		this.txtTitle2 = this.transform.Find("TxtTitle.2").GetComponent<TextMeshProUGUI>();
		this.txtSubtitle2 = this.transform.Find("TxtSubtitle.2").GetComponent<TextMeshProUGUI>();
		this.txtTitle3 = this.transform.Find("TxtTitle.3").GetComponent<TextMeshProUGUI>();
		this.txtSubtitle3 = this.transform.Find("TxtSubtitle.3").GetComponent<TextMeshProUGUI>();
		this.txtTitle4 = this.transform.Find("TxtTitle.4").GetComponent<TextMeshProUGUI>();
		this.txtSubtitle4 = this.transform.Find("TxtSubtitle.4").GetComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Both strings need at least four comma-separated fields, since indices 0 to 3 are read. Each
	/// subtitle moves down by its title's growth, which is added to its own. Example: title 2 grows
	/// 24, subtitle 2 grows 10, so the subtitle moves down 24 and column 2 needs 34.
	/// </summary>
	public void Init(string titles, string subtitles)
	{
		string[] arrTitles = titles.Split(',');
		string[] arrSubtitles = subtitles.Split(',');

		float h = 0.0f;

		h = UnityEngine.Mathf.Max(h, this.SetTextAndGetHeightDelta(this.txtTitle1, arrTitles[0]));

		float offset2 = this.SetTextAndGetHeightDelta(this.txtTitle2, arrTitles[1]);
		h = UnityEngine.Mathf.Max(h, offset2);

		(this.txtSubtitle2.transform as RectTransform).anchoredPosition += new Vector2(0.0f, -offset2);
		h = UnityEngine.Mathf.Max(h, this.SetTextAndGetHeightDelta(this.txtSubtitle2, arrSubtitles[1]) + offset2);

		//---
		float offset3 = this.SetTextAndGetHeightDelta(this.txtTitle3, arrTitles[2]);
		h = UnityEngine.Mathf.Max(h, offset3);

		(this.txtSubtitle3.transform as RectTransform).anchoredPosition += new Vector2(0.0f, -offset3);
		h = UnityEngine.Mathf.Max(h, this.SetTextAndGetHeightDelta(this.txtSubtitle3, arrSubtitles[2]) + offset3);

		//---
		float offset4 = this.SetTextAndGetHeightDelta(this.txtTitle4, arrTitles[3]);
		h = UnityEngine.Mathf.Max(h, offset4);

		(this.txtSubtitle4.transform as RectTransform).anchoredPosition += new Vector2(0.0f, -offset4);
		h = UnityEngine.Mathf.Max(h, this.SetTextAndGetHeightDelta(this.txtSubtitle4, arrSubtitles[3]) + offset4);

		// Only growth enlarges the row; shrinking text never reduces it below the prefab height.
		if(h > 0)
		{
			(this.transform as RectTransform).sizeDelta += new Vector2(0.0f, h);
		}
	}

	/// <summary>
	/// A mesh update before measuring makes the old height match the text currently set; the result
	/// is new minus old, positive when the text grows.
	/// </summary>
	private float SetTextAndGetHeightDelta(TextMeshProUGUI txtTMPro, string text)
	{
		txtTMPro.ForceMeshUpdate();
		float h = txtTMPro.textBounds.size.y;

		txtTMPro.text = text;
		txtTMPro.ForceMeshUpdate();

		return txtTMPro.textBounds.size.y - h;
	}

	public float GetHeight()
	{
		return (this.transform as RectTransform).sizeDelta.y;
	}

}

}
