/*
 * Holds an Inspector-editable list of shader pairs, each pairing an original shader with its
 * replacement; the nested classes are serializable so Unity can store the list on the component.
 */
using System;
using UnityEngine;

using UnityEngine.Rendering;


namespace UnityStandardAssets.Utility
{
    public class AutoMobileShaderSwitch : MonoBehaviour
    {
        // A list of shaders and their mobile replacements
        [SerializeField]
        private ReplacementList m_ReplacementList;


        void OnEnable()
        {
        }


        [Serializable]
        public class ReplacementDefinition
        {
            public Shader original;
            public Shader replacement;
        }


        [Serializable]
        public class ReplacementList
        {
            public ReplacementDefinition[] items = new ReplacementDefinition[0];
        }
    }
}
