/*
 * Builds a slide-in pump menu holding one Category row per entry in the loaded category data,
 * stacked 100 units apart. The rows behave as an accordion: clicking one deselects the others, and
 * each animation frame of a row restacks all rows below it. Picking a pump stores its part number
 * for the part scene and starts a fade transition. OnTransitionOpen then loads the splash scene,
 * with the part scene named as the one to follow. The panel slides in from the right by its own
 * width and widens by the right safe-area inset.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Zalrarix;
using Zalrarix.UI;
using UnityEngine.SceneManagement;
using TALLELOR.Transitions.Fade;
using TALLELOR.Scenes.Splash;
using TALLELOR.Scenes.Part;
using Resources = UnityEngine.Resources;

namespace TALLELOR.Popups.PumpMenu
{
  using SceneManager = UnityEngine.SceneManagement.SceneManager;
  using Transition = TALLELOR.Transitions.Fade.Transition;

  public class Popup : TALLELOR.Popup
  {
    //Components
    private Camera                        camera;

    private RectTransform                 content;
    private RectTransform                 listRect;

    //Built Variables
    private List<Category>                categories;


    //====================================================
    // Awake
    //====================================================
    protected override void Awake()
    {
      base.Awake();
      camera                              = transform.Find("Camera").GetComponent<Camera>();

      content                             = transform.Find("Content").GetComponent<RectTransform>();
      listRect                            = content.Find("List") as RectTransform;

      //------------------------------------------------------
      // Setup button
      //------------------------------------------------------
      GameInstance.SetupButton(content.Find("BtnClose"), "OnClickBtnClose", gameObject);

      //------------------------------------------------------
      // Generate the categories
      //------------------------------------------------------
      GameObject cResource = Resources.Load<GameObject>("TALLELOR/Popups/PumpMenu/Category");

      categories = new List<Category>();
      // Row i starts at y = -100*i. The Category row subscribes to its events before Init so none
      // are missed.
      int categoryLength = TALLELOR.Data.JSON.data.categories.Count;
      for (int i = 0; i < categoryLength; ++i)
      {
        RectTransform t                 = Instantiate(cResource).transform as RectTransform;
        t.SetParent(listRect);
        t.localPosition                 = Vector3.zero;
        t.anchoredPosition              = new Vector2(0, i * -100);

        Category cat                    = t.gameObject.AddComponent<Category>();
        cat.Clicked                     += OnClickCategory;
        cat.OnRender                    += OnMenuRender;
        cat.ClickPump                   += OnPumpClicked;

        cat.Init(TALLELOR.Data.JSON.data.categories[i]);

        categories.Add(cat);
      }

      // Captured after Awake so OnResize can add the safe-area inset to the base size without
      // growing it on every resize.
      defaultSizeDelta = content.sizeDelta;
    }
    private Vector2 defaultSizeDelta = Vector2.zero;
    private void OnClickCategory(Category cat)
    {
      // Leaves the clicked row alone, since it has already toggled itself before raising Clicked.
      int length = categories.Count;
      for (int i = 0; i < length; ++i)
      {
        if (categories[i] != cat)
        categories[i].SetSelected(false);
      }
    }

    //====================================================
    // Events
    //====================================================
    private void OnClickBtnClose()
    {
      SetDirection(-1, false);
    }
    private void OnPumpClicked(string arg)
    {
      // Stored in a static so the part scene can read it after the scene change.
      TALLELOR.Scenes.Part.Scene.partNumber = arg;

      Transition transition = Transition.Instance();
      transition.callbackTarget = gameObject;
      transition.Init(false);
      transition.Open(false);
    }
    private void OnTransitionOpen()
    {
      TALLELOR.Scenes.Splash.Scene.scene = "TALLELOR.Scenes.Part";
      SceneManager.LoadScene("TALLELOR.Scenes.Splash");
    }

    //====================================================
    // Animation
    //====================================================
    private void OnMenuRender()
    {
      // Pushes each row down by the summed current heights of the rows above it. Example: row 0
      // expanded to 250 puts row 1 at -100 - 250 = -350.
      float posY = 0;

      int length = categories.Count;
      for (int i = 0; i < length; ++i)
      {
        RectTransform t = categories[i].transform as RectTransform;
        t.anchoredPosition = new Vector2(0, i * -100 - posY);
        posY += categories[i].GetOffsetLength();
      }
    }

    //====================================================
    // UI
    //====================================================
    protected override void OnAnimationUpdate()
    {
      float            t           = timeAnimation.GetNormalizedTime();
      t                            = Zalrarix.Mathf.EaseInOutAlphaByRadius(t);

      // Slides the panel from one content width to the right into place at x = 0.
      content.anchoredPosition     = Vector2.Lerp(new Vector2( content.sizeDelta.x, 0), new Vector2(0, 0), t);
    }
    protected override void OnResize()
    {
      base.OnResize();

      camera.orthographicSize       = ScreenUtilities.screenSizeInUnits.y * 0.5f;


      (transform as RectTransform).sizeDelta = ScreenUtilities.screenSizeInUnits;

      float rightOffset = Zalrarix.Screen.safeAreaOffsetRight;

      // Starts from the captured size, so repeated resizes never accumulate the inset.
      content.sizeDelta             = defaultSizeDelta + new Vector2(rightOffset, 0);
    }
  }
}
