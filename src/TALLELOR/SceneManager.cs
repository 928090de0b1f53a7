/*
 * Loads the splash scene by name and remembers which scene was active just before. GetLastScene
 * returns that name and stays empty until OpenSplashScene has run once.
 */
using Zalrarix;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TALLELOR
{    
    public class SceneManager
    {
        static string lastScene = string.Empty;

        public static void OpenSplashScene()
        {
            lastScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            UnityEngine.SceneManagement.SceneManager.LoadScene("TALLELOR.Scenes.Splash");
        }

        public static string GetLastScene()
        {
            return lastScene;
        }
    }
}
