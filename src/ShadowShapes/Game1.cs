/*
 * Sets up a 1280x720 multisampled window and adds gamer services and the main screen manager as
 * components. It also loads shared content, the title screen and an ad component, which other
 * screens read through statics. Each Update eases BackgroundIntensity back toward 1. Each Draw
 * clears to dark grey and draws a slowly rotating sunburst scaled by that intensity, then
 * base.Draw lets the components draw.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Net;
using ScreenManagement;
using Microsoft.Xna.Framework.GamerServices;

namespace ShadowShapes
{
    /// <summary>
    /// a party game....
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Shared across screens: other code may lower it, Update raises it back toward 1, and Draw
        /// multiplies the sunburst's alpha by it, skipping the sunburst entirely at 0 or below.
        /// </summary>
        public static float BackgroundIntensity = 1f;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private ScreenManager SMgr;

        private Color bgColor = new Color(Vector3.One * 0.2f);
        private Texture2D burst;

        public static JalraBex.UnAdComp AdComp;
        public static Texture2D UnalliedDotCom;

        public Game1()
        {
            this.Components.Add(new GamerServicesComponent(this));

            this.graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferMultiSampling = true;
            // The console used 4 samples; asking for more fails where the driver offers 4.
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount =
                Math.Min(4, e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount);
            graphics.ApplyChanges();

            this.Content.RootDirectory = "Content";
            
            Guide.SimulateTrialMode = GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.RightStick) || Keyboard.GetState().IsKeyDown(Keys.CapsLock);

            Vibrator.Init(this);

            // The manager is assigned inside the Add call, so SMgr holds the same instance the
            // game runs as a component.
            this.Components.Add(this.SMgr = new ScreenManager(this));

            ScreenManager.DefaultFontAsset = "mainfont3";
            InputState.UpdateKeyboard = false;

            Guide.SimulateTrialMode = false;

            Console.WriteLine(Guide.SimulateTrialMode + " sim trial");
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            // DrawHelper.LoadContent must run before the ad component is built, because that
            // constructor reads DrawHelper.Fonts[1].
            DrawHelper.LoadContent(this);
            Items.LoadContent(this);

            SMgr.AddScreen(new TitleScreen(), null);

            burst = Content.Load<Texture2D>("sunburst");

            UnalliedDotCom = Content.Load<Texture2D>("ads/unalliedcom");

            // Each row of UnAd.Ads supplies five values: columns 0, 2, 3 and 4 are passed through
            // unchanged, and column 1 is prefixed with the "ads/" content folder.
            var ads = new JalraBex.UnAd[JalraBex.UnAd.Ads.Length];

            for(int i = 0; i < ads.Length; i++)
                ads[i] = new JalraBex.UnAd(
                    Content,
                    JalraBex.UnAd.Ads[i][0],
                    "ads/" + JalraBex.UnAd.Ads[i][1],
                    JalraBex.UnAd.Ads[i][2],
                    JalraBex.UnAd.Ads[i][3],
                    JalraBex.UnAd.Ads[i][4]
                );

            AdComp = new JalraBex.UnAdComp(this, null, ads, DrawHelper.Fonts[1], UnalliedDotCom);
            AdComp.LongOptions.AddedLineSpacing = -3;
            AdComp.BannerHeight = 160;
            AdComp.ButtonTop = Color.Lerp(Color.Red, new Color(Vector3.One * 0.6f), 0.825f);
            AdComp.ButtonBottom = new Color(Vector3.One * 0.42f);
            // ApplyColors comes after the ButtonTop and ButtonBottom assignments, so it sees the
            // new values.
            AdComp.ApplyColors();

            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            if(GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // Stores this frame's GameTime in DrawHelper before the components update.
            DrawHelper.GTime = gameTime;

            // The step is a twentieth of the remaining gap, but never less than 0.001, and Min
            // clamps the result at 1. From 0 it moves to 0.05; from 0.9 the gap step is 0.005. The
            // 0.001 floor lets the value actually reach 1 instead of only approaching it.
            BackgroundIntensity = Math.Min(1, BackgroundIntensity + Math.Max(0.001f, (1 - BackgroundIntensity) / 20));

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(bgColor);

            if(BackgroundIntensity > 0)
            {
                spriteBatch.Begin();

                // The angle grows by 0.5 * π/4 = π/8 radians per second of game time, which is one
                // full turn every 16 seconds.
                float rotation = (float) (gameTime.TotalGameTime.TotalSeconds * 0.5 * (Math.PI / 4));

                // The texture's centre is used as the origin so it spins in place, 20 px above the
                // viewport centre, at scale 1.75 and 60% alpha times BackgroundIntensity.
                spriteBatch.Draw(burst, Utils.GetCenter(GraphicsDevice.Viewport) + Vector2.UnitY * -20,
                        null, Color.White * 0.6f * Game1.BackgroundIntensity, rotation, Utils.GetCenter(burst),
                        1.75f, SpriteEffects.None, 0);

                spriteBatch.End();
            }

            base.Draw(gameTime);
        }
    }
}
