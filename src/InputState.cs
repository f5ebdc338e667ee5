using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalbeNor
{
    /// <summary>
    /// Reads the four gamepads once a frame and keeps the previous reading, so that a button
    /// counts as a new press only on the frame it goes down.
    /// </summary>
    public class InputState
    {
        #region Fields

        public const int MaxInputs = 4;

        public readonly GamePadState[] CurrentGamePadStates;
        public readonly GamePadState[] LastGamePadStates;

        #endregion

        #region Initialization

        public InputState()
        {
            CurrentGamePadStates = new GamePadState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the latest state of the pads.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// Checks for a button pressed during this frame. A null controllingPlayer accepts any
        /// pad, and playerIndex tells which one pressed it.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                     out PlayerIndex playerIndex)
        {
            bool bResult = false;

            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                bResult = CurrentGamePadStates[i].IsButtonDown(button) &&
                          LastGamePadStates[i].IsButtonUp(button);
            }
            else
            {
                playerIndex = PlayerIndex.One;

                for (int i = 0; !bResult && i < MaxInputs; i++)
                {
                    bResult = IsNewButtonPress(button, (PlayerIndex)i, out playerIndex);
                }
            }

            return bResult;
        }

        /// <summary>
        /// A or Start selects a menu entry.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// B or Back cancels a menu.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        #endregion
    }
}
