/*
 * Keeps a single AppManager and routes Messenger broadcasts to handlers. View and model messages
 * go to the TALLELORMeshes field. Camera-drag start and stop are ignored in experimental mode.
 */
using UnityEngine;

public class AppManager : MonoBehaviour
{
    public static AppManager instance;

    public TALLELORMeshes meshes;
    public bool isExperimentalMode;

    private void Awake()
    {
        // A second copy removes only its own component, not its GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The message strings are lookup keys and must match the broadcasters' strings exactly, or
        // the handlers never run.
        Messenger.AddListener<string>("Show New View", showNewView);
        Messenger.AddListener("Switch Model", switchModel);
        Messenger.AddListener<bool>("Disable Camera Drag", disableCameraDrag);
        Messenger.AddListener("Start Camera Drag", startCam);
        Messenger.AddListener("Stop Camera Drag", stopCam);
        Messenger.AddListener<string>("Zoom Cam", zoomCam);
    }

    void showNewView(string newView)
    {
        meshes.changeMesh(newView);
    }

    void switchModel()
    {
        meshes.switchMesh();
    }

    void startCam()
    {
        // In experimental mode the drag state is left untouched.
        if (isExperimentalMode) return;
        disableCameraDrag(false);
    }

    void stopCam()
    {
        if (isExperimentalMode) return;
        disableCameraDrag(true);
    }

    void disableCameraDrag(bool disable)
    {
    }

    void zoomCam(string inOrOut)
    {
    }
}
