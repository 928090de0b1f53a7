/*
 * Singleton that toggles a hidden form and sends its text as a "BetaFeedback" analytics event with
 * the active scene name, then closes the form.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class BetaFeedbacker : MonoBehaviour
{
    public static BetaFeedbacker instance;
    [SerializeField] TMP_InputField input;
    [SerializeField] GameObject form;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        form.SetActive(false);
    }

    void Update()
    {
        
    }

    public void ActivateForm(bool isVisible)
    {
        // Asking for the current state flips it, so ActivateForm(true) on an open form closes it.
        if (isVisible == form.activeSelf)
            isVisible = !isVisible;

        if (!isVisible)
            input.text = "";

        form.SetActive(isVisible);
    }

    public void SendFeedback()
    {
        // Text of two characters or fewer is dropped silently, though the form still closes.
        if(input.text.Length > 2)
        {
            Analytics.CustomEvent("BetaFeedback", new Dictionary<string, object>
            {
                { "feedback", input.text },
                { "sceneName", SceneManager.GetActiveScene().name}
            });
        }

        ActivateForm(false);
    }
}
