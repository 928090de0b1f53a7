/*
 * Plays a menu intro. Start disables the main FreeLook camera and, after 1 s, fades the quad's
 * black alpha from 1 to 0 over 0.5 s. At 1.5 s, StartAnim fires "ShowIntro" and tweens the
 * animator's "currentTime" linearly from 0 to 1 over 6 s. EndAnim re-enables the camera; it is
 * scheduled at animTime and again 4 s after StartAnim.
 */
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;

public class MenuIntroAnimator : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer quad;
    private Material m;
    [SerializeField]
    private Animator animToPlay;
    [SerializeField]
    private CinemachineVirtualCamera vcam;
    [SerializeField]
    private CinemachineFreeLook mainCam;
    public float animTime = 0f;
    private Color c = Color.black;

    void Start()
    {
        m = quad.material;
        c.a = 1f;
        mainCam.enabled = false;
        Invoke("StartAnim", 1.5f);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "delay", 1f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateAlpha"));
        Invoke("EndAnim", animTime);
    }

    void Update()
    {
    }

    private void StartAnim()
    {
        animToPlay.SetTrigger("ShowIntro");
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 6f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateAnim"));
        // iTween.Stop() in EndAnim halts every tween, so the 6 s tween stops at about 4/6 ≈ 0.67
        // progress.
        Invoke("EndAnim", 4f);
    }
    private void EndAnim()
    {
        iTween.Stop();
        mainCam.enabled = true;
    }

    private void UpdateAlpha(float percent)
    {
        c.a = percent;
        m.color = c;
    }

    private void UpdateAnim(float percent)
    {
        animToPlay.SetFloat("currentTime", percent);
    }
}
