/*
 * On Awake, spawns one copy of the menuUI prefab, guarded by a null check on m_Go.
 */
using UnityEngine;

public class MenuSceneLoader : MonoBehaviour
{
    public GameObject menuUI;
    GameObject m_Go;

    void Awake()
    {
        if (m_Go == null)
        {
            m_Go = Instantiate(menuUI);
        }
    }
}
