using Rewired;
using UnityEngine;

namespace ButtonsCodesConst
{
    /// <summary>
    /// Finds prompt sprites by gamepad button code.
    /// </summary>
    [CreateAssetMenu(fileName = "ControllerSprites", menuName = "ControllerSprites", order = 1)]
    public class ControllerSprites : ScriptableObject
    {
        [System.Serializable]
        public struct Button
        {
            public Sprite Sprite;
            public GamepadButtonCode code;
        }

        public Button[] Buttons;

        /// <summary>
        /// Full range looks up the id as it is. For Positive or Negative range, ids 0–3, 19 and 20
        /// are first remapped to the directional codes listed below. Any other id is used
        /// unchanged, and identical codes map to themselves.
        /// </summary>
        public Sprite GetSpriteWithID(int id, AxisRange range = AxisRange.Full)
        {
            var code = id;

            if (range == AxisRange.Positive)
            {
                if (id == 0)
                {
                    code = 26;
                }
                else if(id == 1)
                {
                    code = 31;
                }
                else if(id == 2)
                {
                    code = 28;
                }
                else if(id == 3)
                {
                    code = 33;
                }
                else if(id == 19)
                {
                    code = 19;
                }
                else if(id == 20)
                {
                    code = 20;
                }
            }
            else if (range == AxisRange.Negative)
            {
                if (id == 0)
                {
                    code = 30;
                }
                else if(id == 1)
                {
                    code = 27;
                }
                else if(id == 2)
                {
                    code = 32;
                }
                else if(id == 3)
                {
                    code = 29;
                }
                else if(id == 19)
                {
                    code = 21;
                }
                else if(id == 20)
                {
                    code = 22;
                }
            }
            
            // Linear search: the first entry with a matching code wins, and null means no sprite.
            foreach (var item in Buttons)
            {
                if ((int)item.code == code)
                {
                    return item.Sprite;
                }
            }
            return null;
        }
    }
}
