/*
 * The part viewer's info box. Each entry, filled in the inspector, names a part by its object's
 * name, gives the title and text shown for it and, for a part made of several meshes, the
 * comma-separated names of those meshes. displayData shows a part's title and text (a part with no
 * entry shows its name alone); getMultiMesh gives its mesh list, empty for a single-mesh part.
 */
using System;
using UnityEngine;
using TMPro;

public class PartsInfoBox : MonoBehaviour
{
    [Serializable]
    public class PartInfo
    {
        public string partName;
        public string title;
        public string description;
        public string multiMesh;
    }

    public static PartsInfoBox instance;

    [SerializeField]
    private PartInfo[] parts;
    [SerializeField]
    private TextMeshProUGUI titleText;
    [SerializeField]
    private TextMeshProUGUI descriptionText;

    private void Awake()
    {
        instance = this;
    }

    public string getMultiMesh(string partName)
    {
        PartInfo info = FindPart(partName);
        return info != null ? info.multiMesh : "";
    }

    public void displayData(string partName)
    {
        PartInfo info = FindPart(partName);
        titleText.text = info != null ? info.title : partName;
        descriptionText.text = info != null ? info.description : "";
    }

    private PartInfo FindPart(string partName)
    {
        return Array.Find(parts, p => p.partName == partName);
    }
}
