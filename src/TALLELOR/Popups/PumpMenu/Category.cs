/*
 * Runs one expandable category row in the pump menu: a toggle header and a list of pump buttons
 * built from category data. Awake adds the button and a 0.5-second timeline, and Init must follow
 * to build the pump buttons and their collider list. Toggling selection sets the timeline's
 * direction. Each frame's Render grows or shrinks the pump list's height and raises OnRender so
 * the parent can restack rows. Pump colliders are turned off as soon as collapse starts and back
 * on only after expansion completes, and a pump click forwards its part number through ClickPump.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using Zalrarix;
using Zalrarix.UI;
using TALLELOR.Scenes.Part;
using Resources = UnityEngine.Resources;

namespace TALLELOR.Popups.PumpMenu
{
  public class Category : MonoBehaviour
  {
    //Components
    private Button                        button;
    private RectTransform                 pumpsRect;
    private TextMeshProUGUI               txtLabel;
    private TimeAnimation                 timeAnimation;

    //Resources
    private static GameObject             pumpResource;

    private Transform                     on;
    private Transform                     off;

    //Variables
    private float length;

    /// <summary>
    /// Both the on/off visuals and the animation direction come from this flag in RenderSelected.
    /// </summary>
    private bool                          bSelected;

    /// <summary>
    /// Built by Init. RenderSelected and EnableSubColliders read it, so Init must run before
    /// either.
    /// </summary>
    private List<Collider>                colliders;

    
    //====================================================
    // Events
    //====================================================
    [System.Serializable] public delegate void  EventWithCategory(Category cat);
    /// <summary>
    /// Raised after this row has toggled itself. The parent uses it to deselect the other rows.
    /// </summary>
    public EventWithCategory Clicked;
    [System.Serializable] public delegate void  Event();
    public Event OnRender;
    [System.Serializable] public delegate void  EventWithString(string arg);
    /// <summary>
    /// Receives the part number string attached to the pressed pump button.
    /// </summary>
    public EventWithString ClickPump;

    //====================================================
    // Awake
    //====================================================
    private void Awake()
    {
      // Pointer-up calls OnClickButton by name on this object.
      button                        = gameObject.AddComponent<Button>();
      button.SetType(Button.Type.Tint);
      button.unselectOnPointerUp    = true;
      button.upTarget               = gameObject;
      button.upFunction             = "OnClickButton";

      txtLabel = transform.Find("TxtLabel").GetComponent<TextMeshProUGUI>();

      on = transform.Find("On");
      off = transform.Find("Off");
      
      pumpsRect                     = transform.Find("Pumps") as RectTransform;

      // The prefab is loaded once and shared by every Category through the static field.
      if (pumpResource == null)
      pumpResource                  = Resources.Load<GameObject>("TALLELOR/Popups/PumpMenu/BtnPump");

      //------------------------------------------------------
      // Animation
      //------------------------------------------------------
      timeAnimation = gameObject.AddComponent<TimeAnimation>();
      timeAnimation.SetLengthInSeconds(0.5f);
      timeAnimation.AnimationUpdateCallback += Render;
      timeAnimation.AnimationCompleteCallback += OnAnimationComplete;
      // Direction -1 starts the row collapsed.
      timeAnimation.SetDirection(-1, true);
    }

    //====================================================
    // Init
    //====================================================
    public void Init(TALLELOR.Data.JSON.Category category)
    {
      txtLabel.text = category.pumpListName;

      colliders = new List<Collider>();

      int pumpsLength = category.pumps.Count;
      for (int i = 0; i < pumpsLength; ++i)
      {
        GameObject pGO = Instantiate(pumpResource);
        RectTransform pRectTransform    = pGO.transform as RectTransform;

        pRectTransform.SetParent(pumpsRect);
        pRectTransform.localPosition      = Vector3.zero;
        // The first pump sits highest. Example: 3 pumps are placed at y = 375, 250 and 125.
        pRectTransform.anchoredPosition   = new Vector2(0, 125 * (pumpsLength - i));

        // Each pump button is wired to OnClickBtnPump by name and carries its part number as the
        // argument.
        pRectTransform.Find("TxtLabel").GetComponent<TextMeshProUGUI>().text = category.pumps[i].pumpListName;

        //-------------------------------------
        // Assign the part number
        //-------------------------------------
        GameInstance.SetupButton(pRectTransform, "OnClickBtnPump", gameObject, true, Button.Type.Tint, category.pumps[i].partNumber);

        colliders.Add(pGO.GetComponent<Collider>());
      }

      // The fully expanded height: 125 units per pump, matching the spacing used above.
      length = 125 * pumpsLength;

      // Pumps start unclickable while the list is collapsed.
      EnableSubColliders(false);
    }

    //====================================================
    // Events
    //====================================================
    private void OnClickButton()
    {
      // Toggles first, so the Clicked handler sees the new state.
      SetSelected(!bSelected);

      if (Clicked != null)
      Clicked(this);
    }
    public void SetSelected(bool bSelected)
    {
      this.bSelected = bSelected;
      RenderSelected();
    }
    private void OnClickBtnPump(string arg)
    {
      if (ClickPump != null)
      ClickPump(arg);
    }
    
    //====================================================
    // Render Selected
    //====================================================
    private void RenderSelected()
    {
      on.gameObject.SetActive(bSelected);
      off.gameObject.SetActive(!bSelected);

      timeAnimation.SetDirection(bSelected ? 1 : -1);

      // Colliders turn off as soon as collapse starts. They turn back on only in
      // OnAnimationComplete, once expansion has finished.
      if (timeAnimation.GetDirection() == -1)
      EnableSubColliders(false);
    }

    //====================================================
    // Animation
    //====================================================
    private void Render()
    {
      float t                       = timeAnimation.GetNormalizedTime();
      t                             = Zalrarix.Mathf.EaseInOutAlphaByRadius(t);

      // Height goes from 0 to length over the eased time; with 2 pumps, t = 0.5 gives 125.
      pumpsRect.sizeDelta           = new Vector2(pumpsRect.sizeDelta.x, UnityEngine.Mathf.Lerp(0, length, t));

      if (OnRender != null)
      OnRender();
    }
    public float GetOffsetLength()
    {
      // Returns the current animated height, not the full length, so the parent's restacking
      // follows the animation frame by frame.
      return pumpsRect.sizeDelta.y;
    }
    private void OnAnimationComplete()
    {
      // Only a finished expansion (direction 1) turns the pump colliders back on.
      if (timeAnimation.GetDirection() == 1)
      EnableSubColliders(true);
    }
    private void EnableSubColliders(bool bEnabled)
    {
      int length = colliders.Count;
      for (int i = 0; i < length; ++i)
      colliders[i].enabled = bEnabled;
    }
  }
}
