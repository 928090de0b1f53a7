/*
 * Animates one countdown entry within its second. It rises by up to 200 units with an ease-in over
 * the slice from 0 to 0.75 and fades out over the slice from 0.75 to 1. Its children "1" and "2"
 * are pushed down by 30% and 50% of the rise, so they trail behind it.
 */
using UnityEngine;
using Zalrarix;

namespace TALLELOR {
public class CountdownItem {
    public GameObject gameObject;
    Transform transform;
    CanvasGroup canvasGroup;
    Transform t1;
    Transform t2;

    public CountdownItem(Transform t) {
        gameObject = t.gameObject;
        transform = t;
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        t1 = gameObject.transform.Find("1");
        t2 = gameObject.transform.Find("2");
    }

    public void SetAlpha(float value) {
        float newValue = TimeAnimation.GetNormalizedTimeInTimeSlice(value, 0.75f, 0.25f);
        canvasGroup.alpha = 1f - newValue;
        newValue = TimeAnimation.GetNormalizedTimeInTimeSlice(value, 0f, 0.75f);
        newValue = Zalrarix.Mathf.EaseInAlpha(newValue);
        float rise = newValue * 200f;
        transform.localPosition = Vector3.up * rise;
        t1.localPosition = -Vector3.up * (rise * 0.3f); 
        t2.localPosition = -Vector3.up * (rise * 0.5f); 
    }
}
}
