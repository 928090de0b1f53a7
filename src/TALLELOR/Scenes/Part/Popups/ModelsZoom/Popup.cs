/*
 * Shows a product-matrix table in a vertical scroll pane inside a fading popup. Awake finds and
 * wires the camera, the scroll pane, the scroll hit area, the outside blocker and the
 * more-information button. Init must run after Awake: it reads the link, hides the button when
 * there is no link, builds a title row and data rows from the JSON "Rows" array, sizes the pane,
 * and then calls PostAwake. Rows 0 and 1 feed the title row, and the remaining rows become
 * DataRows stacked downward. The popup closes by playing its animation backward.
 */
using Zalrarix;
using Zalrarix.UI;
using SimpleJSON;
using UnityEngine;
using Resources = UnityEngine.Resources;

namespace TALLELOR.Scenes.Part.Popups.ModelsZoom
{
  public class Popup : TALLELOR.Popup
  {
    private Vector2 contentOriginalPosition = Vector3.zero;
    private Vector2 contentCurrentPosition = Vector3.zero;

    private Camera camera;
    private RectTransform contentRect;
    private Scrollpane scrollpaneV;
    private Transform scrollpaneVContent;
    private Button btnMoreInformation;

    private JSONNode productMatrixNode;
    private string productMatrixLink = string.Empty;

    private bool bLearnMoreEnabled = false;

    private Button btnScroll;

    private CanvasGroup canvasGroup;

    protected override void Awake()
    {
      base.Awake();

      this.camera = this.transform.Find( "Camera" ).GetComponent<Camera>();
      this.contentRect = this.transform.Find( "Content" ) as RectTransform;
      this.contentOriginalPosition = this.contentRect.anchoredPosition;
      this.contentCurrentPosition = this.contentRect.anchoredPosition;

      this.scrollpaneV = this.contentRect.Find( "ScrollpaneV" ).gameObject.AddComponent<Scrollpane>();

      this.btnScroll = this.scrollpaneV.transform.Find( "BtnScroll" ).gameObject.AddComponent<Button>();
      this.btnScroll.unselectOnPointerUp = true;
      this.btnScroll.GetComponent<Lorvora.UI.BoxColliderHelper>().enabled = false;

      // Releasing a tap on the blocker calls OnClickBtnClose on this popup by name, so tapping
      // outside the content closes it.
      Button blocker = this.transform.Find( "Blocker" ).gameObject.AddComponent<Button>();
      blocker.upTarget = this.gameObject;
      blocker.upFunction = "OnClickBtnClose";

      this.scrollpaneVContent = this.scrollpaneV.transform.Find( "Content" );
      // The pane starts with the prefab's own height and content length. InstantiateScrollpaneV
      // replaces both once the real row heights are known.
      this.scrollpaneV.Init( Scrollpane.Axis.Vertical, ( this.scrollpaneV.transform as RectTransform ).sizeDelta.y, new Transform[] { this.scrollpaneVContent }, false, true, 0, this.camera );
      this.scrollpaneV.SetPointerTargets( new Button[] { this.btnScroll }, true );
      this.scrollpaneV.SetLength( ( this.scrollpaneVContent as RectTransform ).sizeDelta.y, true );

      // OnResize reuses this scale to size the camera.
      this.scrollpaneV.orthographicScale = GameInstance.GetOrthographicScaleForZoomUI();

      this.btnMoreInformation = this.contentRect.Find( "BtnMoreInformation" ).gameObject.AddComponent<Button>();
      this.btnMoreInformation.unselectOnPointerUp = true;
      this.btnMoreInformation.upFunction = "OnClickBtnBtnMoreInformation";
      this.btnMoreInformation.upTarget = this.gameObject;
      this.btnMoreInformation.SetType( Button.Type.Tint );

      this.canvasGroup = this.GetComponent<CanvasGroup>();
    }

    public void Init( JSONNode productMatrixNode )
    {
      this.productMatrixNode = productMatrixNode;

      // With a null node the link stays empty, so the button is hidden below.
      if( this.productMatrixNode != null )
        this.productMatrixLink = (string)productMatrixNode[ "MoreInfoLink" ];

      // A missing key casts to null and an empty value gives an empty string, and both disable the
      // more-information button.
      if( this.productMatrixLink == null || this.productMatrixLink == string.Empty )
      {
        this.bLearnMoreEnabled = false;
        this.btnMoreInformation.gameObject.SetActive( false );
      }
      else
      {
        this.bLearnMoreEnabled = true;
      }

      // Rows must exist before PostAwake so the pane already has its final length.
      this.InstantiateScrollpaneV();

      this.PostAwake();
    }

    private void InstantiateScrollpaneV()
    {
      JSONArray rowsDataArray = null;
      if( this.productMatrixNode != null )
      {
        JSONNode rowsNode = this.productMatrixNode[ "Rows" ];
        if( rowsNode != null )
          rowsDataArray = rowsNode.AsArray;
      }

      GameObject titlesRowPrefab = Resources.Load<GameObject>( "TALLELOR/Scenes/Part/Popups/ModelsModal/TitlesRow" );
      GameObject dataRowPrefab = Resources.Load<GameObject>( "TALLELOR/Scenes/Part/Popups/ModelsModal/DataRow" );

      float rowPosition = 0;
      // Without row data, 10 placeholder rows are built: a title row plus eight data rows (indices
      // 2 to 9), each with empty cells.
      int rowCount = 10;
      if( rowsDataArray != null )
        rowCount = rowsDataArray.Count;

      TALLELOR.Scenes.Part.Popups.ModelsModal.TitleRow titleRow = Instantiate( titlesRowPrefab ).AddComponent<TALLELOR.Scenes.Part.Popups.ModelsModal.TitleRow>();
      titleRow.transform.SetParent( this.scrollpaneVContent );
      titleRow.transform.localPosition = Vector3.zero;
      ( titleRow.transform as RectTransform ).anchoredPosition = Vector2.zero;
      // Indices 0 and 1 are consumed by the title row, which is why the data loop starts at 2.
      if( rowsDataArray != null )
        titleRow.Init( rowsDataArray[ 0 ], rowsDataArray[ 1 ] );
      else
        titleRow.Init( ",,,,", ",,,," );
      rowPosition += titleRow.GetHeight();

      // Each row is anchored at minus the running height. GetHeight is read after Init, so any
      // growth from wrapped text pushes the next row further down.
      for( int i = 2; i < rowCount; ++i )
      {
        TALLELOR.Scenes.Part.Popups.ModelsModal.DataRow dataRow = Instantiate( dataRowPrefab ).AddComponent<TALLELOR.Scenes.Part.Popups.ModelsModal.DataRow>();
        dataRow.transform.SetParent( this.scrollpaneVContent );
        dataRow.transform.localPosition = Vector3.zero;
        ( dataRow.transform as RectTransform ).anchoredPosition = new Vector2( 0, -rowPosition );
        if( rowsDataArray != null ) 
          dataRow.Init( rowsDataArray[ i ] );
        else 
          dataRow.Init( ",,,," );

        rowPosition += dataRow.GetHeight();
      }

      float contentHeight = 0;
      // 112 units are reserved under the pane for the more-information button. The space drops to
      // 0 when the button is hidden.
      float buttonHeight = 112;
      if( !this.bLearnMoreEnabled )
        buttonHeight = 0;

      // The content height is capped at 1260. For example, rows of 1300 plus a 112 button give
      // 1412, so the content is 1260, the pane is 1148 and the scroll length is 1300, which allows
      // scrolling. Rows of 500 with no button give a content height of 500, and no scrolling is
      // needed.
      if( rowPosition + buttonHeight > 1260 )
        contentHeight = 1260;
      else
        contentHeight = rowPosition + buttonHeight;

      this.contentRect.sizeDelta = new Vector2( this.contentRect.sizeDelta.x, contentHeight );
      ( this.scrollpaneV.transform as RectTransform ).sizeDelta = new Vector2( ( this.scrollpaneV.transform as RectTransform ).sizeDelta.x, contentHeight - buttonHeight );
      // The page size is the visible pane height, and the length is the full stack of rows. The
      // difference between them is the scrollable range.
      this.scrollpaneV.SetPageSize( contentHeight - buttonHeight );
      this.scrollpaneV.SetLength( rowPosition, true );

      // Scroll button
      BoxCollider btnScrollBoxCollider = this.btnScroll.GetComponent<BoxCollider>();
      // The collider is stretched to the whole content rect and centred on it, so drags anywhere
      // on the content reach the scroll pane.
      btnScrollBoxCollider.size = new Vector3( this.contentRect.sizeDelta.x, this.contentRect.sizeDelta.y, 0 );
      btnScrollBoxCollider.transform.position = this.contentRect.position;
    }

    private float SetTextAndGetHeightDelta( TMPro.TextMeshProUGUI txtTMPro, string text )
    {
      float originalDelta = txtTMPro.textBounds.size.y;
      txtTMPro.text = text;
      txtTMPro.ForceMeshUpdate();
      return originalDelta - txtTMPro.textBounds.size.y;
    }

    private void OnClickBtnBtnMoreInformation()
    {
      if( this.productMatrixLink != string.Empty )
        GameInstance.OpenWebview( this.productMatrixLink );
    }

    /// <summary>
    /// Buttons are re-enabled only when an opening animation finishes. A finished closing animation
    /// still raises the event but leaves the buttons as they are.
    /// </summary>
    protected override void OnAnimationCompleteInternal()
    {
      this.OnAnimationComplete();

      if( this.OnAnimationCompleteEvent != null )
        this.OnAnimationCompleteEvent( this, this.timeAnimation );

      if( this.timeAnimation.GetDirection() > 0 )
        this.SetButtonsInteractive( true );
    }

    protected override void OnResize()
    {
      Vector2 screenSizeInUnits = ScreenUtilities.screenSizeInUnits;

      // The camera shows the full screen height (the half-height in units), scaled by the zoom-UI
      // factor.
      this.camera.orthographicSize = ScreenUtilities.screenSizeInUnits.y * 0.5f;

      this.camera.orthographicSize *= this.scrollpaneV.orthographicScale;

      ( this.transform as RectTransform ).sizeDelta = screenSizeInUnits;
    }

    protected override void OnAnimationUpdate()
    {
      float normalizedTime = this.timeAnimation.GetNormalizedTime();
      // Opening fades in from 0 to 1, and closing with direction -1 fades back out.
      this.canvasGroup.alpha = normalizedTime;
    }

    public void OnClickBtnClose()
    {
      // A direction of -1 plays the animation backward to close the popup. Releasing all pointer
      // targets drops any press still held on the pane or the buttons.
      this.SetDirection( -1 );
      Zalrarix.Input.ReleaseAllPointerTargets();
    }
  }
}
