/*
 * Asset that maps keyboard key codes to sprites. GetSpriteWithCode scans Keys in order and returns
 * the sprite of the first matching entry, so duplicates resolve to the earliest one; it returns
 * null when the key has no entry.
 */
using Rewired;
using UnityEngine;

namespace ButtonsCodesConst
{
    [CreateAssetMenu(fileName = "KeyboardSprites", menuName = "KeyboardSprites", order = 1)]
    public class KeyboardSprites : ScriptableObject
    {
        [System.Serializable]
        public struct Key
        {
            public Sprite Sprite;
            public KeyboardKeyCode code;
        }

        public Key[] Keys;
        
        public Sprite GetSpriteWithCode(KeyboardKeyCode code)
        {
            foreach (var item in Keys)
            {
                if (item.code == code)
                {
                    return item.Sprite;
                }
            }
            return null;
        }
    }
}
