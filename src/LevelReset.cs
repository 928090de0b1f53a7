/*
 * A click on this object reloads the first currently loaded scene by name, discarding all runtime
 * state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class LevelReset : MonoBehaviour, IPointerClickHandler {

    public void OnPointerClick(PointerEventData data)
    {
        SceneManager.LoadScene(SceneManager.GetSceneAt(0).name);
    }
	
	// Update is called once per frame
	void Update () {
    
    }
}
