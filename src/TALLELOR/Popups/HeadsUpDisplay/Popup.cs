/*
 * Runs a heads-up overlay with title and model labels, a pumps button and a menu button. It is
 * created after the first scene loads and kept across scene changes. Each button toggles its own
 * popup. Opening one popup sets the other's direction to -1, and each popup's close event clears
 * the stored reference to it. The menu button's three lines follow a 0.5-second timeline that
 * first pulls them onto the middle line and then turns them into a cross. That timeline's
 * direction is set to 1 when the menu opens and to -1 when it closes. Awake must find the child
 * objects before OnResize or SetTitleAndModel can place them.
 */
using System.Collections.Generic;
using UnityEngine;
using Zalrarix;
using Zalrarix.UI;
using TMPro;
using TALLELOR.Scenes.Part;
using TALLELOR.Popups.SlideoutMenu;
using TALLELOR.Popups.PumpMenu;

namespace TALLELOR.Popups.HeadsUpDisplay
{
  public class Popup : TALLELOR.Popup
  {
    /// <summary>
    /// Assigned only by RuntimeInit, which skips creation when this is already set.
    /// </summary>
    public static Popup                   instance
    {
      get; private set;
    }

    //====================================================
    // Components
    //====================================================
    private Camera                        camera;

    private RectTransform                 content;

    private RectTransform                 imgLogo;

    private TextMeshProUGUI               txtTitle;
    private TextMeshProUGUI               txtModelNumber;

    private RectTransform                 btnMenuTransform;
    private RectTransform                 bmenu_positions;


    private Button                        btnPumps;
    private Button                        btnMenu;
    /// <summary>
    /// One timeline drives the menu icon both ways: direction 1 toward the cross, -1 back.
    /// </summary>
    private TimeAnimation                 menuAnimation;


    //====================================================
    // Popups
    //====================================================
    private SlideoutMenu.Popup            menuPopup;
    /// <summary>
    /// Stays non-null while the popup is closing and is cleared only by OnPumpPopupClosed.
    /// </summary>
    private PumpMenu.Popup                pumpsPopup;


    //====================================================
    // Awake
    //====================================================
    private List<Vector3>                 menuLineInitialLocalPositions;
    /// <summary>
    /// Index 0 to 2 match MenuButton_0 to _2. Index 1 is the middle line the other two converge on.
    /// </summary>
    private List<Transform>               menuLines;
    protected override void Awake()
    {
      base.Awake();
      camera                          = transform.Find("Camera").GetComponent<Camera>();

      content                         = transform.Find("Content").GetComponent<RectTransform>();

      imgLogo                         = content.Find("ImgLogo").GetComponent<RectTransform>();

      txtTitle                        = content.Find("TxtTitle").GetComponent<TextMeshProUGUI>();
      // Forces a mesh rebuild so text bounds are current before any width is measured.
      txtTitle.ForceMeshUpdate();

      txtModelNumber                  = content.Find("TxtModelNumber").GetComponent<TextMeshProUGUI>();
      txtModelNumber.ForceMeshUpdate();


      btnPumps                        = GameInstance.SetupButton(content.Find("BtnPumps"), "OnClickBtnPumps",    gameObject);

      btnMenu                         = GameInstance.SetupButton(content.Find("BtnMenu"), "OnClickBtnMenu",      gameObject, true, Button.Type.Static);

      //------------------------------------------------------
      // Setup pivots
      //------------------------------------------------------
      menuLines = new List<Transform>();
      menuLines.Add(btnMenu.transform.Find("MenuButton_0"));
      menuLines.Add(btnMenu.transform.Find("MenuButton_1"));
      menuLines.Add(btnMenu.transform.Find("MenuButton_2"));

      //------------------------------------------------------
      // Capture the menu's initial positions
      //------------------------------------------------------
      menuLineInitialLocalPositions = new List<Vector3>();
      // Saved once so every frame of the animation lerps from the resting pose, not from wherever
      // the lines are at the moment.
      menuLineInitialLocalPositions.Add(menuLines[0].localPosition);
      menuLineInitialLocalPositions.Add(menuLines[1].localPosition);
      menuLineInitialLocalPositions.Add(menuLines[2].localPosition);

      //------------------------------------------------------
      // Setup the menu animation
      //------------------------------------------------------
      menuAnimation                   = btnMenu.gameObject.AddComponent<TimeAnimation>();
      menuAnimation.AnimationUpdateCallback += MenuAnimationRender;
      menuAnimation.AnimationCompleteCallback += MenuAnimationComplete;
      // The icon timeline lasts 0.5 s. The slices passed in MenuAnimationRender cover normalized
      // times 0 to 0.5.
      menuAnimation.SetLengthInSeconds(0.5f);


      // Runs only after both text fields are assigned, so the guard in SetTitleAndModel passes and
      // both labels start empty and placed.
      SetTitleAndModel(string.Empty, string.Empty);
    }

    //====================================================
    // Menu animation events
    //====================================================
    private void MenuAnimationRender()
    {
      // Splits the normalized time into two slices: 0 to 0.25 moves the lines inward, and 0.25 to
      // 0.5 rotates them.
      float t                 = menuAnimation.GetNormalizedTime();

      //Animate the lines inwards
      float inward            = TimeAnimation.GetNormalizedTimeInTimeSlice(t, 0, 0.25f);

      //Rotate the line positions
      float rotation          = TimeAnimation.GetNormalizedTimeInTimeSlice(t, 0.25f, 0.5f);

      Vector3 toRot0          = new Vector3(0, 0, 45);

      Vector3 toRot1          = new Vector3(0, 0, 45);
      Vector3 toRot2          = new Vector3(0, 0, -45);
      Vector3 endLocalPosition = menuLineInitialLocalPositions[1];



      menuLines[0].localPosition      = Vector3.Lerp(menuLineInitialLocalPositions[0], endLocalPosition, inward);
      menuLines[1].localPosition      = Vector3.Lerp(menuLineInitialLocalPositions[1], endLocalPosition, inward);
      menuLines[2].localPosition      = Vector3.Lerp(menuLineInitialLocalPositions[2], endLocalPosition, inward);
      menuLines[0].localEulerAngles   = Vector3.Lerp(Vector3.zero, toRot0, rotation);
      menuLines[1].localEulerAngles   = Vector3.Lerp(Vector3.zero, toRot1, rotation);
      menuLines[2].localEulerAngles   = Vector3.Lerp(Vector3.zero, toRot2, rotation);
    }
    private void MenuAnimationComplete()
    {

    }

    //====================================================
    // Events
    //====================================================
    protected override void OnResize()
    {
      // Safe-area offsets shift items inward so they avoid screen insets.
      Vector2 screenSize            = ScreenUtilities.screenSizeInUnits;
      float topOffset               = Zalrarix.Screen.safeAreaOffsetTop;
      float leftOffset              = Zalrarix.Screen.safeAreaOffsetLeft;
      float rightOffset             = Zalrarix.Screen.safeAreaOffsetRight;
      float bottomOffset            = Zalrarix.Screen.safeAreaOffsetBottom;

      // Half the screen height in units makes the orthographic camera show exactly one screen of
      // content.
      camera.orthographicSize         = screenSize.y * 0.5f;

      content.sizeDelta               = screenSize;

      // The logo moves right by the left inset; the two buttons are anchored from the right and
      // move left by the right inset.
      imgLogo.anchoredPosition        = new Vector2(183, 0) + new Vector2(leftOffset, 0);
      (btnPumps.transform as RectTransform).anchoredPosition = new Vector2(-423, -115) - new Vector2(rightOffset, 0);
      (btnMenu.transform as RectTransform).anchoredPosition = new Vector2(-119, -119) - new Vector2(rightOffset, 0);
    }

    //====================================================
    // Button events
    //====================================================
    private void OnClickBtnMenu()
    {
      // A null reference means no menu popup exists yet. Otherwise a click closes the existing
      // one, and the reference is cleared only when OnSlideoutMenuPopupClosed fires.
      if (menuPopup == null)
      {
        menuPopup                 = PopupManager.Load<SlideoutMenu.Popup>();
        menuPopup.OnCloseEvent    += OnSlideoutMenuPopupClosed;
        menuPopup.PostAwake();

        menuAnimation.SetDirection(1);

        //Previous selected pump menu
        if (pumpsPopup != null)
        pumpsPopup.SetDirection(-1);
      }
      else
      {
        menuPopup.SetDirection(-1);

        menuAnimation.SetDirection(-1);
      }
    }
    /// <summary>
    /// Mirrors OnClickBtnMenu: the first click loads and opens the pump popup and selects its
    /// button, and a second click starts its close.
    /// </summary>
    private void OnClickBtnPumps()
    {
      if (pumpsPopup == null)
      {
        pumpsPopup                = PopupManager.Load<PumpMenu.Popup>();
        pumpsPopup.OnCloseEvent   += OnPumpPopupClosed;
        pumpsPopup.PostAwake();

        btnPumps.SetSelected(true);

        //Previous selected menu
        if (menuPopup != null)
        {
          // Runs the menu icon back and closes the slideout so the two popups do not stay open
          // together.
          menuAnimation.SetDirection(-1);
          menuPopup.SetDirection(-1);
        }
      }
      else
      {
        btnPumps.SetSelected(false);
        pumpsPopup.SetDirection(-1);
      }
    }
    /// <summary>
    /// Also runs the icon back here, so a menu closed from inside its own popup still restores the
    /// three-line icon.
    /// </summary>
    private void OnSlideoutMenuPopupClosed(TALLELOR.Popup popup)
    {
      menuAnimation.SetDirection(-1);
      menuPopup = null;
    }
    private void OnPumpPopupClosed(TALLELOR.Popup popup)
    {
      btnPumps.SetSelected(false);
      pumpsPopup = null;
    }


    //====================================================
    // Title and model numbers
    //====================================================
    public void SetTitleAndModel(string title, string model)
    {
      // Returns early if called before Awake has found the labels.
      if (txtTitle == null || txtModelNumber == null)
      return;

      txtTitle.text                                   = title;
      txtTitle.ForceMeshUpdate();

      txtModelNumber.text                             = model;
      txtModelNumber.ForceMeshUpdate();

      //------------------------------------------------------
      // Readjust the title's position so that the total length
      // is centered on the X axis.
      //------------------------------------------------------
      float modelNumberWidth                          = txtModelNumber.text.Length < 1 ? 0 : txtModelNumber.textBounds.size.x;
      // Empty text counts as zero width. The title is pushed left by half the model's width plus
      // 20, and the model right by half the title's width plus 20. Example: title 300 wide and
      // model 100 gives title x = -70 and model x = 170.
      float titleWidth                                = txtTitle.text.Length < 1 ? 0 : txtTitle.textBounds.size.x;

      (txtTitle.transform as RectTransform).anchoredPosition = new Vector2(-(modelNumberWidth * 0.5f + 20), (txtTitle.transform as RectTransform).anchoredPosition.y);
      (txtModelNumber.transform as RectTransform).anchoredPosition = new Vector2(titleWidth * 0.5f + 20, (txtModelNumber.transform as RectTransform).anchoredPosition.y);
    }

    //====================================================
    // Statics
    //====================================================
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    private static void RuntimeInit()
    {
      // Runs once after the first scene loads. The null check keeps a second overlay from being
      // created.
      if (instance == null)
      {
        instance = Zalrarix.PopupManager.LoadPopupNoAdd("TALLELOR/Popups/HeadsUpDisplay/Popup", false).gameObject.AddComponent<Popup>();
        // Placed at z = -4000, apart from scene content.
        instance.transform.position = new Vector3(0, 0, -4000);
        instance.PostAwake();

        // Keeps the overlay and its state alive through the scene loads that other popups trigger.
        DontDestroyOnLoad(instance.gameObject);
      }
    }
  }
}
