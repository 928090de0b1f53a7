/*
 * Maps an animation name to an ordered list of texture paths loaded from Resources, then picks a
 * frame for a normalized time. Textures are cached by path and shared across animations, so a
 * frame used by several animations is loaded only once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TALLELOR
{
    public class AnimationClipTextureAnimator
    {
        Dictionary<string, string[]> animations = new Dictionary<string, string[]>();
        Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public void AddAnimation(string animationName, List<string> texturePaths)
        {
            string[] texturePathsStorage = null;
            // Re-adding an existing name keeps the first path list and ignores the new one. Only
            // textures not yet cached are loaded.
            if (animations.ContainsKey(animationName))
            {
                texturePathsStorage = animations[animationName];
            }
            else
            {
                texturePathsStorage = new string[texturePaths.Count];
                for (int i = 0; i < texturePathsStorage.Length; i++) {
                    texturePathsStorage[i] = texturePaths[i];
                }
                animations[animationName] = texturePathsStorage;
            }

            for (int i = 0; i < texturePathsStorage.Length; i++) {
                if (!textures.ContainsKey(texturePathsStorage[i])) {
                    Texture2D texture = Resources.Load<Texture2D>(texturePathsStorage[i]);
                    textures.Add(texturePathsStorage[i], texture);
                }
            }
        }

        public Texture2D GetTexture(

            string animationName,
            float normalizedTime
        ) {
            if (!animations.ContainsKey(animationName))
                return null;
            string[] texturePathsStorage = animations[animationName];
            int index = 0;
            // Time 0 or below gives the first frame. For example, 4 frames at 0.6 gives floor(2.4)
            // = 2, while 1.0 gives 4, which is clamped to the last frame, 3.
            if (normalizedTime > 0f)
            {
                index = UnityEngine.Mathf.FloorToInt(texturePathsStorage.Length * normalizedTime);
                index = UnityEngine.Mathf.Clamp(index, 0, texturePathsStorage.Length-1);
            }
            return textures[texturePathsStorage[index]];
        }
    }

}
