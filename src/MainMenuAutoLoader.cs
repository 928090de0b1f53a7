/*
 * Sets the alpha of two UI images together, shows the main menu through MainMenuUI, or loads scene
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuAutoLoader : MonoBehaviour
{
    [SerializeField] Image image, svg;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void FadeIntoMenu()
    {
        MainMenuUI.instance.ShowMenu();
    }

    /// <summary>
    /// percent is written directly as alpha, so it is expected to run from 0 to 1.
    /// </summary>
    void UpdateAlpha(float percent)
    {
        var c = image.color;
        c.a = percent;
        image.color = c;

        c = svg.color;
        c.a = percent;
        svg.color = c;
    }

    void LoadMenu()
    {
        // Loads by build index, so it depends on the scene order in the build settings.
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
}
