/// <summary>
/// Gamepad prompt codes. 0 to 25 are Rewired's Gamepad Template element ids. 26 to 33 stand for one
/// direction of a stick, which ControllerSprites picks from the axis id and its range.
/// </summary>
public enum GamepadButtonCode
{
    LeftStickX = 0,
    LeftStickY = 1,
    RightStickX = 2,
    RightStickY = 3,
    ActionBottomRow1 = 4,
    ActionBottomRow2 = 5,
    ActionBottomRow3 = 6,
    ActionTopRow1 = 7,
    ActionTopRow2 = 8,
    ActionTopRow3 = 9,
    LeftShoulder1 = 10,
    LeftShoulder2 = 11,
    RightShoulder1 = 12,
    RightShoulder2 = 13,
    Center1 = 14,
    Center2 = 15,
    Center3 = 16,
    LeftStickButton = 17,
    RightStickButton = 18,
    DPadUp = 19,
    DPadRight = 20,
    DPadDown = 21,
    DPadLeft = 22,
    LeftStick = 23,
    RightStick = 24,
    DPad = 25,
    LeftStickRight = 26,
    LeftStickDown = 27,
    RightStickRight = 28,
    RightStickDown = 29,
    LeftStickLeft = 30,
    LeftStickUp = 31,
    RightStickLeft = 32,
    RightStickUp = 33
}
