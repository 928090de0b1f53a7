/*
 * Shows a part's details in a panel that slides in from the right, filling stacked text fields
 * from a JSON node. As each field is set, its change in rendered height is added to a running
 * offset, which moves every field below it and resizes the scroll content. Init sets the data and
 * then calls PostAwake for the first show, while SetPartData swaps the data on a popup that is
 * already open. Tapping the pane opens a zoom popup with the same data when the zoom UI is
 * enabled, and that popup is destroyed once its closing animation ends.
 */
using Zalrarix;
using Zalrarix.UI;
using SimpleJSON;
using System;
using UnityEngine;
using Resources = UnityEngine.Resources;
using TMPro;

namespace TALLELOR.Scenes.Part.Popups.PartModal
{
  using PopupManager = Zalrarix.PopupManager;

  public class Popup : TALLELOR.Popup
  {
    private Vector2 contentOriginalPosition = Vector3.zero;
    private Vector2 contentCurrentPosition = Vector3.zero;

    private Camera camera;
    private RectTransform contentRect;
    private Scrollpane scrollpaneV;
    private Transform scrollpaneVContent;
    private TextMeshProUGUI txtName;
    private TextMeshProUGUI txtPartsList;
    private TextMeshProUGUI txtQuantity;
    private TextMeshProUGUI txtModelsLabel;
    private TextMeshProUGUI txtModels;
    private TextMeshProUGUI txtPartNumbersLabel;
    private TextMeshProUGUI txtPartNumbers;
    private TextMeshProUGUI txtMaterialsLabel;
    private TextMeshProUGUI txtMaterials;
    private Button btnKitFinder;

    private JSONNode dataNode;

    private TextMeshProUGUI txtZoom;

    protected override void Awake()
    {
      base.Awake();

      this.camera = this.transform.Find( "Camera" ).GetComponent<Camera>();
      this.contentRect = this.transform.Find( "Content" ) as RectTransform;
      this.contentOriginalPosition = this.contentRect.anchoredPosition;
      this.contentCurrentPosition = this.contentRect.anchoredPosition;

      this.scrollpaneV = this.contentRect.Find( "ScrollpaneV" ).gameObject.AddComponent<Scrollpane>();
      Button btnScroll = this.scrollpaneV.transform.Find( "BtnScroll" ).gameObject.AddComponent<Button>();
      btnScroll.unselectOnPointerUp = true;
      btnScroll.upTarget = this.gameObject;
      btnScroll.upFunction = "OnClickBtnZoom";

      this.scrollpaneVContent = this.scrollpaneV.transform.Find( "Content" );
      this.scrollpaneV.Init( Scrollpane.Axis.Vertical, ( this.scrollpaneV.transform as RectTransform ).sizeDelta.y, new Transform[] { this.scrollpaneVContent }, false, true, 0, this.camera );
      this.scrollpaneV.SetPointerTargets( new Button[] { btnScroll }, true );
      this.scrollpaneV.SetLength( (this.scrollpaneVContent as RectTransform).sizeDelta.y, true );

      this.txtName = this.scrollpaneVContent.Find( "TxtName" ).GetComponent<TextMeshProUGUI>();
      // Each field's mesh is built now so that its textBounds reflect the prefab text.
      // SetTextAndGetHeightDelta reads those bounds before it changes the text.
      this.txtName.ForceMeshUpdate();
      this.txtPartsList = this.scrollpaneVContent.Find( "TxtPartsList" ).GetComponent<TextMeshProUGUI>();
      this.txtPartsList.ForceMeshUpdate();
      this.txtQuantity = this.scrollpaneVContent.Find( "TxtQuantity" ).GetComponent<TextMeshProUGUI>();
      this.txtQuantity.ForceMeshUpdate();
      this.txtModelsLabel = this.scrollpaneVContent.Find( "TxtModelsLabel" ).GetComponent<TextMeshProUGUI>();
      this.txtModelsLabel.ForceMeshUpdate();
      this.txtModels = this.scrollpaneVContent.Find( "TxtModels" ).GetComponent<TextMeshProUGUI>();
      this.txtModels.ForceMeshUpdate();
      this.txtPartNumbersLabel = this.scrollpaneVContent.Find( "TxtPartNumbersLabel" ).GetComponent<TextMeshProUGUI>();
      this.txtPartNumbersLabel.ForceMeshUpdate();
      this.txtPartNumbers = this.scrollpaneVContent.Find( "TxtPartNumbers" ).GetComponent<TextMeshProUGUI>();
      this.txtPartNumbers.ForceMeshUpdate();
      this.txtMaterialsLabel = this.scrollpaneVContent.Find( "TxtMaterialsLabel" ).GetComponent<TextMeshProUGUI>();
      this.txtMaterialsLabel.ForceMeshUpdate();
      this.txtMaterials = this.scrollpaneVContent.Find( "TxtMaterials" ).GetComponent<TextMeshProUGUI>();
      this.txtMaterials.ForceMeshUpdate();

      this.btnKitFinder = this.contentRect.Find( "BtnKitFinder" ).gameObject.AddComponent<Button>();
      this.btnKitFinder.unselectOnPointerUp = true;
      this.btnKitFinder.upFunction = "OnClickBtnKitFinder";
      this.btnKitFinder.upTarget = this.gameObject;
      this.btnKitFinder.SetType( Button.Type.Tint );

      this.txtZoom = this.contentRect.Find( "TxtZoom" ).GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// This must be called after Awake, because UpdateTextAndPositions uses the fields found there.
    /// </summary>
    public void Init( JSONNode dataNode )
    {
      this.dataNode = dataNode;
      this.UpdateTextAndPositions();
      this.PostAwake();
    }

    public void SetPartData( JSONNode dataNode )
    {
      this.dataNode = dataNode;
      this.UpdateTextAndPositions();
    }

    private void UpdateTextAndPositions()
    {
      // With no data, nothing is moved and the content size stays unchanged.
      if( this.dataNode == null )
      {
        Debug.Log( "No part data given." );
        return;
      }

      // The deltas are old height minus new height, so text that grows gives a negative value,
      // which lowers the y of every later field. For example, a name that grows by 40 moves all
      // fields below it down by 40, and the content grows by 40.
      float heightDelta = 0;

      heightDelta += this.SetTextAndGetHeightDelta( txtName, (string)this.dataNode[ "Name" ] );
      this.txtPartsList.transform.localPosition += new Vector3( 0, heightDelta );
      heightDelta += this.SetTextAndGetHeightDelta( txtPartsList, (string)this.dataNode[ "Chart Name" ] );
      this.txtQuantity.transform.localPosition += new Vector3( 0, heightDelta );
      heightDelta += this.SetTextAndGetHeightDelta( txtQuantity, "Qty: " + (string)this.dataNode[ "Qty" ] );
      // Each label moves with its value but is never re-measured, so only the value's height
      // change shifts the rows below it.
      this.txtModelsLabel.transform.localPosition += new Vector3( 0, heightDelta );
      this.txtModels.transform.localPosition += new Vector3( 0, heightDelta );
      heightDelta += this.SetTextAndGetHeightDelta( txtModels, (string)this.dataNode[ "Models" ] );
      this.txtPartNumbersLabel.transform.localPosition += new Vector3( 0, heightDelta );
      this.txtPartNumbers.transform.localPosition += new Vector3( 0, heightDelta );
      heightDelta += this.SetTextAndGetHeightDelta( txtPartNumbers, (string)this.dataNode[ "Parts" ] );
      this.txtMaterialsLabel.transform.localPosition += new Vector3( 0, heightDelta );
      this.txtMaterials.transform.localPosition += new Vector3( 0, heightDelta );
      heightDelta += this.SetTextAndGetHeightDelta( txtMaterials, (string)this.dataNode[ "Materials" ] );

      // Subtracting the negative sum of growth lengthens the content, and the scroll length is
      // updated to match.
      Vector2 scrollpaneVContentSize = ( this.scrollpaneVContent as RectTransform ).sizeDelta;
      scrollpaneVContentSize.y -= heightDelta;
      ( this.scrollpaneVContent as RectTransform ).sizeDelta = scrollpaneVContentSize;
      this.scrollpaneV.SetLength( scrollpaneVContentSize.y, true );
    }

    /// <summary>
    /// Because the bounds are measured from the current text, a second call through SetPartData
    /// shifts fields relative to the current layout rather than the prefab layout.
    /// </summary>
    private float SetTextAndGetHeightDelta( TextMeshProUGUI txtTMPro, string text )
    {
      float originalDelta = txtTMPro.textBounds.size.y;
      txtTMPro.text = text;
      txtTMPro.ForceMeshUpdate();
      return originalDelta - txtTMPro.textBounds.size.y;
    }

    private void OnClickBtnKitFinder()
    {
      // Opens a fixed kit-finder web page in the in-app webview.
      GameInstance.OpenWebview( "https://www.kitvendor.example/en-us/tools/kit-finder" );
    }

    protected override void OnResize()
    {
      Vector2 screenSizeInUnits = ScreenUtilities.screenSizeInUnits;
      float screenSafeOffsetRight = Zalrarix.Screen.safeAreaOffsetRight;

      this.camera.orthographicSize = ScreenUtilities.screenSizeInUnits.y * 0.5f;
      ( this.transform as RectTransform ).sizeDelta = screenSizeInUnits;
      // The resting position moves left by the right safe-area inset, and the slide animation
      // targets this position.
      this.contentCurrentPosition = this.contentOriginalPosition + new Vector2( -screenSafeOffsetRight, 0 );

      this.txtZoom.gameObject.SetActive( GameInstance.ShouldShowZoomUI() );

      // The position is applied at once for the current animation time, so a resize mid-animation
      // or at rest takes effect without waiting for the next frame.
      this.OnAnimationUpdate();
    }

    protected override void OnAnimationUpdate()
    {
      float normalizedTime = this.timeAnimation.GetNormalizedTime();
      normalizedTime = Zalrarix.Mathf.EaseInOutAlphaByRadius( normalizedTime );

      // The panel slides from an x equal to its own width, which is off to the right, toward the
      // resting position. An eased time of 0 puts it fully off-screen, and an eased time of 1 puts
      // it at rest.
      this.contentRect.anchoredPosition = Vector3.Lerp( new Vector2( this.contentRect.sizeDelta.x, this.contentCurrentPosition.y ), this.contentCurrentPosition, normalizedTime );
    }

    public void OnClickBtnZoom()
    {
      // Taps are ignored unless the zoom UI is enabled, which matches when the zoom hint text is
      // shown.
      if( !GameInstance.ShouldShowZoomUI() )
        return;

      Zalrarix.Input.ReleaseAllPointerTargets();

      TALLELOR.Scenes.Part.Popups.PartZoom.Popup popup = Instantiate( Resources.Load<GameObject>( "TALLELOR/Scenes/Part/Popups/PartZoom/Popup" ) ).AddComponent<TALLELOR.Scenes.Part.Popups.PartZoom.Popup>();
      // The zoom popup is placed 3000 units below the popup manager and given the same part data,
      // then it starts opening.
      popup.transform.position = PopupManager.Instance().transform.position - Vector3.up * 3000;
      popup.transform.rotation = Quaternion.identity;
      popup.transform.localScale = Vector3.one;
      popup.Init( this.dataNode );
      popup.SetDirection( 1 );

      popup.OnAnimationCompleteEvent += OnPopupAnimationComplete;
    }

    public void OnPopupAnimationComplete( TALLELOR.Popup popup, TimeAnimation timeAnimation )
    {
      // Completion of the opening animation is ignored. Only after the popup has closed are it and
      // its unused assets released.
      if( timeAnimation.GetDirection() > 0 )
        return;

      Destroy( popup.gameObject );
      Zalrarix.Resources.UnloadUnusedAssets();
    }
  }
}
