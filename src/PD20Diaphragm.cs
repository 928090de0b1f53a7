/*
 * Loops the first blend shape of this skinned mesh between weights 20 and 80. MoveIn and MoveOut
 * each start a 0.85 second linear iTween value tween. Each one names the other as its oncomplete
 * callback, so the two alternate forever. UpdateBlend receives every tweened value.
 */
using UnityEngine;

public class PD20Diaphragm : MonoBehaviour
{
    bool isMovingIn = true;

    SkinnedMeshRenderer myMesh;

    float currentBlend;

    // Start is called before the first frame update
    void Start()
    {
        myMesh = GetComponent<SkinnedMeshRenderer>();
        MoveIn();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void MoveIn()
    {
        isMovingIn = true;
        iTween.ValueTo(gameObject, iTween.Hash("from", .2f,"to", .8f, "time", .85f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateBlend", "oncomplete", "MoveOut"));
    }

    void MoveOut()
    {
        isMovingIn = false;
        iTween.ValueTo(gameObject, iTween.Hash("from", .8f, "to", .2f, "time", .85f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateBlend", "oncomplete", "MoveIn"));
    }

    void UpdateBlend(float percent)
    {
        // iTween passes values from 0.2 to 0.8, while blend shape weights run from 0 to 100, so
        // 0.5 becomes 50.
        currentBlend = percent * 100;
        myMesh.SetBlendShapeWeight(0, currentBlend);
    }
}
