/*
 * Loads the scene that a menu selection names.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionerSlim : MonoBehaviour
{
    public static TransitionerSlim instance;

    private void Awake()
    {
        instance = this;
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
