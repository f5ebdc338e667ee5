// Stand-in for XNA Framework 3.1, namespace Microsoft.Xna.Framework.Input.
// Real work: the console pad. Game.Run (Framework.cs) reads it from standard input and sets the
// state of PlayerIndex.One here; GamePad.GetState hands that state back. The other three pads
// are not connected. Vibration is a plain stand-in: accepted and ignored.
using System;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1 << 0,
        DPadDown = 1 << 1,
        DPadLeft = 1 << 2,
        DPadRight = 1 << 3,
        Start = 1 << 4,
        Back = 1 << 5,
        LeftStick = 1 << 6,
        RightStick = 1 << 7,
        LeftShoulder = 1 << 8,
        RightShoulder = 1 << 9,
        BigButton = 1 << 10,
        A = 1 << 11,
        B = 1 << 12,
        X = 1 << 13,
        Y = 1 << 14,
        LeftThumbstickLeft = 1 << 15,
        RightTrigger = 1 << 16,
        LeftTrigger = 1 << 17,
        RightThumbstickUp = 1 << 18,
        RightThumbstickDown = 1 << 19,
        RightThumbstickRight = 1 << 20,
        RightThumbstickLeft = 1 << 21,
        LeftThumbstickUp = 1 << 22,
        LeftThumbstickDown = 1 << 23,
        LeftThumbstickRight = 1 << 24,
    }

    public struct GamePadThumbSticks
    {
        private Vector2 m_Left, m_Right;

        internal GamePadThumbSticks(Vector2 left, Vector2 right) { m_Left = left; m_Right = right; }

        public Vector2 Left { get { return m_Left; } }
        public Vector2 Right { get { return m_Right; } }
    }

    /// <summary>A pad's buttons and sticks at one moment; the default holds nothing.</summary>
    public struct GamePadState
    {
        private Buttons m_Buttons;
        private GamePadThumbSticks m_ThumbSticks;

        internal GamePadState(Buttons buttons, Vector2 left, Vector2 right)
        {
            m_Buttons = buttons;
            m_ThumbSticks = new GamePadThumbSticks(left, right);
        }

        public GamePadThumbSticks ThumbSticks { get { return m_ThumbSticks; } }

        public bool IsButtonDown(Buttons button) { return (m_Buttons & button) == button; }
        public bool IsButtonUp(Buttons button) { return (m_Buttons & button) != button; }
    }

    public static class GamePad
    {
        private static GamePadState s_ConsolePad;

        /// <summary>The console pad for PlayerIndex.One; nothing held on the others.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return playerIndex == PlayerIndex.One ? s_ConsolePad : new GamePadState();
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return true;
        }

        /// <summary>Game.Run sets what the console pad holds for the coming frames.</summary>
        internal static void SetConsoleState(Buttons buttons, Vector2 left, Vector2 right)
        {
            s_ConsolePad = new GamePadState(buttons, left, right);
        }
    }
}
