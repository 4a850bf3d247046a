/*
 * Asset that maps gamepad button codes to sprites and finds one from an integer id. For axis ids,
 * the requested range first turns the id into a directional button code. A linear scan of Buttons
 * then returns the sprite of the first entry whose code has that integer value, or null when none
 * matches.
 */
using Rewired;
using UnityEngine;

namespace ButtonsCodesConst
{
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
        /// Only ids 0, 1, 2, 3, 19 and 20 are remapped, and only for the Positive or Negative
        /// range; any other id, or AxisRange.Full, is compared as it is. Example:
        /// GetSpriteWithID(1, AxisRange.Negative) searches for LeftStickDown, while
        /// GetSpriteWithID(1) searches for the code whose integer value is 1.
        /// </summary>
        public Sprite GetSpriteWithID(int id, AxisRange range = AxisRange.Full)
        {
            var code = id;

            if (range == AxisRange.Positive)
            {
                if (id == 0)
                {
                    code = (int)GamepadButtonCode.LeftStickRight;
                }
                else if(id == 1)
                {
                    code = (int)GamepadButtonCode.LeftStickUp;
                }
                else if(id == 2)
                {
                    code = (int)GamepadButtonCode.RightStickRight;
                }
                else if(id == 3)
                {
                    code = (int)GamepadButtonCode.RightStickUp;
                }
                else if(id == 19)
                {
                    code = (int)GamepadButtonCode.DPadUp;
                }
                else if(id == 20)
                {
                    code = (int)GamepadButtonCode.DPadRight;
                }
            }
            else if (range == AxisRange.Negative)
            {
                if (id == 0)
                {
                    code = (int)GamepadButtonCode.LeftStickLeft;
                }
                else if(id == 1)
                {
                    code = (int)GamepadButtonCode.LeftStickDown;
                }
                else if(id == 2)
                {
                    code = (int)GamepadButtonCode.RightStickLeft;
                }
                else if(id == 3)
                {
                    code = (int)GamepadButtonCode.RightStickDown;
                }
                else if(id == 19)
                {
                    code = (int)GamepadButtonCode.DPadDown;
                }
                else if(id == 20)
                {
                    code = (int)GamepadButtonCode.DPadLeft;
                }
            }
            
            // When Buttons holds duplicate codes, the earliest entry wins.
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
