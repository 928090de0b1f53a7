/*
 * Cycles through a list of objects, keeping exactly one active and showing its name in a UI Text
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraSwitch : MonoBehaviour
{
    public GameObject[] objects;
    public Text text;
    int m_CurrentActiveObject;

    void OnEnable()
    {
        text.text = objects[m_CurrentActiveObject].name;
    }

    public void NextCamera()
    {
        // Wraps to 0 after the last entry; with three objects, index 2 goes to 0.
        int next = m_CurrentActiveObject + 1 >= objects.Length ? 0 : m_CurrentActiveObject + 1;
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(i == next);
        }
        m_CurrentActiveObject = next;
        text.text = objects[m_CurrentActiveObject].name;
    }
}
