// Stand-in for the gamepad input library used by ButtonTracker (not available here): no gamepad is connected.
using UnityEngine;

public enum CButton
{
    A,
    B,
    X,
    Y,
    LeftShoulder,
    RightShoulder,
    Back,
    Start,
    LeftStick,
    RightStick
}

public enum CStick
{
    Left,
    Right,
    DPad
}

public enum PlayerIndex
{
    Any,
    One,
    Two,
    Three,
    Four
}

public static class GamePad
{
    // With no device connected nothing is ever pressed.
    public static bool GetButton(CButton button, PlayerIndex player)
    {
        return false;
    }

    // With no device connected every stick rests at the centre.
    public static Vector2 GetStick(CStick stick, PlayerIndex player)
    {
        return Vector2.zero;
    }
}
