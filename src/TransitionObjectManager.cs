/*
 * Cross-fades two sets of objects. For the given seconds every renderer of both sets wears a copy
 * of the transition material, whose colour alpha runs down on the outgoing set and up on the
 * incoming one; then the outgoing objects are hidden and every renderer gets its materials back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionObjectManager : MonoBehaviour
{
    public Material DefaultTransitionMaterial;
    public float DefaultTransitionTime = 1f;

    public void TransitionTo(List<GameObject> fromObjects, List<GameObject> toObjects, Material transitionMaterial, float time)
    {
        StartCoroutine(Transition(fromObjects, toObjects, transitionMaterial, time));
    }

    private IEnumerator Transition(List<GameObject> fromObjects, List<GameObject> toObjects, Material transitionMaterial, float time)
    {
        Material fromMat = new Material(transitionMaterial);
        Material toMat = new Material(transitionMaterial);
        Dictionary<Renderer, Material[]> originals = new Dictionary<Renderer, Material[]>();
        WearMaterial(fromObjects, fromMat, originals);
        WearMaterial(toObjects, toMat, originals);

        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            SetAlpha(fromMat, 1f - t / time);
            SetAlpha(toMat, t / time);
            yield return null;
        }

        foreach (GameObject obj in fromObjects)
        {
            obj.SetActive(false);
        }
        foreach (KeyValuePair<Renderer, Material[]> pair in originals)
        {
            pair.Key.materials = pair.Value;
        }
    }

    private void WearMaterial(List<GameObject> objects, Material mat, Dictionary<Renderer, Material[]> originals)
    {
        foreach (GameObject obj in objects)
        {
            Renderer rend = obj.GetComponent<Renderer>();
            if (rend == null || originals.ContainsKey(rend))
            {
                continue;
            }
            originals[rend] = rend.sharedMaterials;
            Material[] mats = new Material[originals[rend].Length];
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = mat;
            }
            rend.materials = mats;
        }
    }

    private void SetAlpha(Material mat, float alpha)
    {
        Color c = mat.color;
        c.a = alpha;
        mat.color = c;
    }
}
