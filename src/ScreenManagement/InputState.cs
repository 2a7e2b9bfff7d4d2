/*
 * Tracks keyboard and gamepad input for four player slots, keeping each frame's snapshot beside
 * the previous frame's so that a press counts as new only when a key or button is down now and was
 * up last frame. Update must run once per frame before any query, because it shifts the current
 * states into the last states and then polls fresh ones. Each query takes an optional controlling
 * player: with a value it checks only that slot, and with null it tries slots One to Four in turn
 * and reports the matching slot through its out parameter. The menu helpers combine several key
 * and button checks into one action.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ScreenManagement
{
    public class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }

    public class InputState
    {
        /// <summary>
        /// Sizes every per-player array, and Update casts 0 to 3 straight to PlayerIndex, so this
        /// must stay in step with the four PlayerIndex values.
        /// </summary>
        public const int MaxInputs = 4;
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Set once a pad is seen connected and never cleared here, so IsControllerDisconnected
        /// only reports pads that were connected at some earlier point.
        /// </summary>
        public readonly bool[] GamePadWasConnected;
        /// <summary>
        /// Static, so it is shared by every InputState; when false, Update leaves both keyboard
        /// arrays exactly as they were.
        /// </summary>
        public static bool UpdateKeyboard = true;

        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }

        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // The last state has to be copied before the current one is overwritten; in the
                // other order both would hold the same snapshot and no press would ever count as
                // new.
                if (UpdateKeyboard) LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                if (UpdateKeyboard) CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }

        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                            out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;
                return (CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key));
            }
            // Short-circuit evaluation stops at the first slot that matches. For example, with
            // Enter newly pressed on slot Two, the One check fails, Two succeeds, and playerIndex
            // ends as Two. If no slot matches, playerIndex is left as Four from the last call.
            return IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
               IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
               IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
               IsNewKeyPress(key, PlayerIndex.Four, out playerIndex);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;
                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
            }
            return IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
               IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
               IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
               IsNewButtonPress(button, PlayerIndex.Four, out playerIndex);
        }


        /// <summary>
        /// True for a new Space, Enter, A or Start press. All four checks write the same out
        /// variable, so it holds the slot from the call that succeeded.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                                       out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start,
                                    controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                                       out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back,
                                    controllingPlayer, out playerIndex);
        }

        public bool IsMenuPause(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Uses the same any-slot search but discards which player pressed.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) || IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) || IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Polls GamePad.GetState directly instead of the cached array, so the answer reflects the
        /// moment of the call rather than the last Update.
        /// </summary>
        public bool IsControllerDisconnected(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                if (GamePadWasConnected[(int)playerIndex])
                {
                    GamePadState currentState = GamePad.GetState(playerIndex);

                    return !currentState.IsConnected;
                }
                return false;
            }

            return IsControllerDisconnected(PlayerIndex.One, out playerIndex) ||
                   IsControllerDisconnected(PlayerIndex.Two, out playerIndex) ||
                   IsControllerDisconnected(PlayerIndex.Three, out playerIndex) ||
                   IsControllerDisconnected(PlayerIndex.Four, out playerIndex);
        }

        //can be used any time
        public static Vector2 GetThumbstickWASD(KeyboardState kbs)
        {
            // Each axis ends in the range -1 to 1, and opposite keys cancel. W alone gives (0,1)
            // and W+S gives Y 0, while W+D gives (1,1), which is not normalised and has a length
            // of about 1.41. Positive Y means up, as on a gamepad stick.
            Vector2 r = Vector2.Zero;
            if (kbs.IsKeyDown(Keys.W)) r.Y += 1;
            if (kbs.IsKeyDown(Keys.S)) r.Y -= 1;
            if (kbs.IsKeyDown(Keys.A)) r.X -= 1;
            if (kbs.IsKeyDown(Keys.D)) r.X += 1;
            return r;
        }

        /// <summary>
        /// Same mapping and ranges as the WASD version, read from the arrow keys.
        /// </summary>
        public static Vector2 GetThumbstickUDLR(KeyboardState kbs)
        {
            Vector2 r = Vector2.Zero;
            if (kbs.IsKeyDown(Keys.Up)) r.Y += 1;
            if (kbs.IsKeyDown(Keys.Down)) r.Y -= 1;
            if (kbs.IsKeyDown(Keys.Left)) r.X -= 1;
            if (kbs.IsKeyDown(Keys.Right)) r.X += 1;
            return r;
        }

    }

}
