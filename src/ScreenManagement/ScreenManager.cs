using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace ScreenManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields
        readonly List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Working list reused on every Update; RemoveScreen also removes the screen here, so a
        /// screen removed during the loop is not updated.
        /// </summary>
        readonly List<GameScreen> screensToUpdate = new List<GameScreen>();
        bool isLoaded = false;
		bool isUnloaded = false;

        public static string DefaultFontAsset = "mainfont0";

		public readonly InputState Input = new InputState();
        Texture2D sharedPixel = null;

        #endregion // Fields

        #region Initialization
        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        { }
        #endregion // Initialization

        #region Properties

		public string Name { get; set; }

        public int ScreenCount
        { get { return screens.Count; } }

        public Texture2D Pixel
        { get { return sharedPixel; } }

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
		public SpriteFont Font { get; set; }

        #endregion // Properties

// ============================================================================
		#region ScreenCollection Management
        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer = null)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.Owner = this;
            screen.IsExiting = false;

			screen.ScreenState = ScreenState.TransitionOn;

			// If we have a graphics device, tell the screen to load content.
            if (isLoaded)
				screen.LoadContent();

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
			if (isLoaded)
				screen.UnloadContent();

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }
		#endregion // ScreenCollection Management

		public string TraceScreens()
		{
			var list = new List<string>();
			list.Add("SMgr: " + Name);

			foreach (var screen in screens)
				list.Add(screen.GetType().Name);

			return string.Join(", ", list.ToArray());
		}

		#region Updating and Drawing

		/// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            Input.Update();  

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

			bool otherScreenHasFocus = false;
			// Guide is not available on every platform; in that case the call throws and focus is
			// treated as free.
			try { otherScreenHasFocus = Guide.IsVisible; }
            catch (Exception) { /* not avail on Windows */ }

            // Loop as long as there are screens waiting to be updated.
            bool coveredByOtherScreen = false;
            // The top as the frame starts: a screen that adds or removes others while it handles
            // input keeps the focus for this frame.
            GameScreen topScreen = TopScreen;

            // Screens are processed from the top of the stack down.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

				// Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

				if (screen.ScreenState != ScreenState.Hidden)
				{
					if (!otherScreenHasFocus)
					{
						// If this is an active non-popup, inform any subsequent screens
						// that they are covered by it.

						if (screen.ScreenState == ScreenState.Active ||
							screen.ScreenState == ScreenState.TransitionOn && screen.AcceptInputImmediately)
								screen.HandleInput(Input);
							
						// Only the top screen takes the focus; screens below it still get input
						// while the top screen is hidden.
						otherScreenHasFocus |= topScreen == screen;
					}
					// Lower screens are marked as covered only by a non-popup that is the top of
					// the stack.
					if (!screen.IsPopup && topScreen == screen)
						coveredByOtherScreen = true;
				}
            }
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Screens are drawn bottom to top so the top screen is drawn last, over the others.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }
		#endregion // Updating and Drawing

		#region Unloading
		/// <summary>
		/// Load your graphics content.
		/// </summary>
		protected override void LoadContent()
		{
			// A second call would create a second SpriteBatch and load every screen again.
			if (isLoaded)
				throw new InvalidOperationException("Don't call LoadContent twice.");
			isLoaded = true;
			isUnloaded = false;

			if (sharedPixel == null)
			{
				sharedPixel = new Texture2D(Game.GraphicsDevice, 1, 1);
				sharedPixel.SetData<Color>(new Color[] { Color.White });
			}

			if (Font == null)
				Font = Game.Content.Load<SpriteFont>(DefaultFontAsset);

			SpriteBatch = new SpriteBatch(Game.GraphicsDevice);

			foreach (GameScreen screen in screens)
			{
				screen.LoadContent();
			}
		}


		/// <summary>
        /// Tell each screen to unload content.
        /// </summary>
        protected override void UnloadContent()
        {
			// Guards against unloading twice. The next LoadContent, after the graphics device is
			// made again, loads every screen again.
			if (isUnloaded) return;
			isUnloaded = true;
			isLoaded = false;

            foreach (GameScreen screen in screens)
                screen.UnloadContent();
        }
		#endregion // Unloading

		public override string ToString()
		{
			return base.ToString() + (Name == null ? "" : "(" + Name + ")");
		}

		/// <summary>
		/// The last screen in the list, or null when there are no screens.
		/// </summary>
		public GameScreen TopScreen
		{get{return screens.Count == 0 ? null : screens[screens.Count - 1];}}
    }
}
