using System;
using Microsoft.Xna.Framework;

namespace ScreenManagement
{
    /// <summary>
    /// A screen is one layer of the ScreenManager's stack. It transitions on when added, and off
    /// when it exits or another screen covers it.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

        /// <summary>
        /// The manager this screen belongs to; AddScreen sets it.
        /// </summary>
        public ScreenManager Owner { get; internal set; }

        /// <summary>
        /// The player allowed to control this screen, or null for any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// A popup leaves the screens beneath it uncovered, so they keep transitioning on.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// 1 is fully off, 0 is fully on.
        /// </summary>
        public float TransitionPosition { get; protected set; } = 1;

        public float TransitionAlpha { get { return 1f - TransitionPosition; } }

        public ScreenState ScreenState { get; set; } = ScreenState.TransitionOn;

        /// <summary>
        /// Set once the screen has started to leave; it is removed when its transition ends.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// Input is also handed in while the screen is still transitioning on.
        /// </summary>
        public bool AcceptInputImmediately { get; protected set; }

        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        bool otherScreenHasFocus;

        #endregion

        #region Virtual Methods

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Moves the transition; unlike HandleInput this runs whatever the screen's state.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    Remove();
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1)
                    ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1)
                    ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Returns true while the transition is still running.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = time == TimeSpan.Zero ? 1 :
                (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            TransitionPosition += delta * direction;

            if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Starts the transition off; with no off time the screen is removed at once. A screen
        /// already leaving ignores the call.
        /// </summary>
        public void ExitScreen()
        {
            if (IsExiting)
                return;
            if (TransitionOffTime == TimeSpan.Zero)
                Remove();
            else
                IsExiting = true;
        }

        void Remove()
        {
            IsExiting = true;
            ScreenState = ScreenState.Hidden;
            Owner.RemoveScreen(this);
        }
    }
}
