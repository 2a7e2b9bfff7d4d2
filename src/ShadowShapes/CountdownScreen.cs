/*
 * Runs one timed guessing round: a randomly chosen item's model spins under a spotlight and is
 * drawn as a shadow, while human gamepads and AI players pick one of the answer buttons.
 * CountdownTimer holds the score curve, and the screen advances its Elapsed value each Update once
 * a five-second PrepTimer has run out. Each player's answer stores the Score at that moment into
 * the current round in GameData. When the timer completes, the screen adds a RevealScreen and
 * exits. Drawing swaps between two shared static render targets, and the previous frame is faded
 * into the next one so the shadow leaves trails.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using ScreenManagement;
using System;

namespace ShadowShapes
{
    /// <summary>
    /// Holds no clock of its own: the owning screen must advance Elapsed, and every other value
    /// here is derived from it.
    /// </summary>
    class CountdownTimer
    {
        public readonly int BaseScore;
        public readonly TimeSpan Duration;
        public readonly TimeSpan InitialScoreDelay;
        /// <summary>
        /// A zero-score tail after Duration; IsComplete, and therefore the reveal, waits for it to
        /// pass as well.
        /// </summary>
        public readonly TimeSpan FinalScoreDelay = TimeSpan.FromSeconds(1.84);
        public readonly TimeSpan TimedownDuration;
        public TimeSpan Elapsed = TimeSpan.Zero;

        /// <summary>
        /// The default timer is worth 1000 points, uses Utils.HalfSecond as the full-score delay,
        /// and ends its score ramp after Utils.FiveSeconds.
        /// </summary>
        public CountdownTimer():this(1000, Utils.HalfSecond, Utils.FiveSeconds)
        {
        }

        public CountdownTimer(int baseScore, TimeSpan initDelay, TimeSpan duration)
        {
            this.Duration = duration;
            this.InitialScoreDelay = initDelay;
            // This assignment both stores TimedownDuration and rejects an initial delay longer
            // than the whole duration.
            if((this.TimedownDuration = Duration - this.InitialScoreDelay)<TimeSpan.Zero)
            {
                throw new ArgumentException("InitDelay is greater than entire Duration!");
            }
            this.BaseScore = baseScore;
        }

        /// <summary>
        /// Full BaseScore until InitialScoreDelay, then a linear fall to zero at Duration. With the
        /// defaults at Elapsed 2.75s the fraction is 2.25/4.5 = 0.5, giving 500. At 4.99s the
        /// fraction is 0.99778, r is 2.22 and the result is 3. Ceiling keeps any time short of
        /// Duration above zero, and Min clamps to 0 from Duration on.
        /// </summary>
        public int Score { get {
            if(Elapsed<InitialScoreDelay)
            {
                return BaseScore;
            }
            else
            {
                float r = MathHelper.Lerp(BaseScore, 0f, Math.Min(1, (float)((Elapsed - InitialScoreDelay).TotalSeconds / (Duration - InitialScoreDelay).TotalSeconds)));
                return (int)Math.Ceiling(r);
            }
        } }

        public bool IsComplete { get { return Elapsed >= TotalDuration; } }
        public TimeSpan TotalDuration { get { return Duration + FinalScoreDelay; } }
    }

    /// <summary>
    /// Elapsed is moved only in Update, which also plays the sounds and spins the item. Draw reads
    /// the timer and ItemQ but changes only the render-target swap state.
    /// </summary>
    internal class CountdownScreen : ScreenManagement.GameScreen
    {
        private static TimeSpan SpotTurnOff = Utils.QuarterSecond;
        private static TimeSpan SpotTurnOn = Utils.TenthSecond;
        private static TimeSpan ItemResolveTime = Utils.OneSecond;
        /// <summary>
        /// The shadow targets are drawn unscaled, centred on the viewport.
        /// </summary>
        private readonly static Point ShadowTargetSize = new Point(1152, 648);
        /// <summary>
        /// These are static so every round's screen reuses them. LoadContent recreates them when
        /// they are missing or disposed.
        /// </summary>
        private static RenderTarget2D shadowTargetA = null;
        private static RenderTarget2D shadowTargetB = null;
        /// <summary>
        /// Both speeds are divided by 60 in Update, so the start speed is π/2 radians per Update
        /// for a unit axis component.
        /// </summary>
        private static float StartingSpeed = (float)Math.PI*30f;
        private static float EndingSpeed = (float)Math.PI;
        /// <summary>
        /// These are radians per Update by which the spin axis itself turns, so the tumble
        /// direction drifts.
        /// </summary>
        private static float StartAxisSpeed = (float)Math.PI * 2f / 30f;
        private static float EndAxisSpeed = (float)Math.PI *2f / 480f;
        /// <summary>
        /// Mid grey is the background of each shadow frame, and it is also the overlay used to
        /// blank the shadow as the spotlight dims.
        /// </summary>
        private static Color RTClearColor = new Color(Vector3.One * 0.5f);
        /// <summary>
        /// The two placeholders are the current lightning round's number and the total count of
        /// lightning rounds.
        /// </summary>
        private static string LightningMsg = "Lightning Round ({0}/{1}) - Be the first to answer!";
        private static Vector2 LightningMsgPos =  new Vector2(640, 88);
        private static Vector2 LightningScale = new Vector2(0.92f, 1f);

        readonly GameData GD;
        readonly CountdownTimer CDT;
        Texture2D spotlight;
        /// <summary>
        /// Accumulated spin, applied after ItemWorld when the model is drawn.
        /// </summary>
        private Quaternion ItemQ = Quaternion.Identity;
        Matrix ItemWorld, ChoicesWorld;
        /// <summary>
        /// Starts as a diagonal with random signs, for example (-0.707, 0.707).
        /// </summary>
        Vector2 axis;
        /// <summary>
        /// drawTrgA picks the target written this frame, and the other target holds the previous
        /// frame. cleared marks that the first frame was drawn without a previous one.
        /// </summary>
        bool drawTrgA = true, cleared;
        Vector2 thumbSum; // where the humans are pointing

        // spotlight, ding, and item effects
        TimeSpan PrepTimer = Utils.FiveSeconds;
        bool drumPlayed, songPlayed, paused;
        SoundEffect drumroll, tick, whip;
        /// <summary>
        /// The looped whip sound is bent in pitch and volume by Update as time runs out.
        /// </summary>
        SoundEffectInstance sfi;
        Song cdSong;
        /// <summary>
        /// This is the opacity of the previous frame in each new frame. Over 60 frames, 0.955
        /// leaves about 6% of an old shadow and 0.998 about 89%.
        /// </summary>
        readonly float ShadowFadeFactor;

        /// <summary>
        /// The previous Guide.IsVisible value, so that only the frame on which the guide opens is
        /// acted on.
        /// </summary>
        bool lastGuide;
        /// <summary>
        /// Set by any answer. In a lightning round it ends input for everyone and speeds up the
        /// timer.
        /// </summary>
        bool lightningSelect;

        /// <summary>
        /// Picks the correct item and the decoys, registers them as the next round in GameData, and
        /// builds this round's timer.
        /// </summary>
        public CountdownScreen(GameData gd)
        {
            this.GD = gd;
            Item[] decoys;
            Item correct = CountdownItemSelection.PopulateRandomItems(gd, out decoys);
            gd.AddNextRound(correct, decoys);
            ItemWorld = ChoicesWorld = Matrix.Identity;
            ItemWorld = Item.CreateWorld();
            axis = Vector2.Normalize(new Vector2(Utils.Random.Next(2) * 2 - 1, Utils.Random.Next(2) * 2 - 1));
            CDT = new CountdownTimer();
            if (gd.RoundIndex>=gd.DoublePtRoundIx)
            {
                // Double-point rounds keep both time spans but double the base score, which gives
                // 2000 by default.
                CDT = new CountdownTimer(CDT.BaseScore * 2, CDT.InitialScoreDelay, CDT.Duration);
            }
            ShadowFadeFactor = TitleScreen.DifficultySetting == 0 ? .955f : .998f;
        }

        TimeSpan Elapsed { get { return CDT.Elapsed; } }
        TimeSpan FinishTime { get { return CDT.TotalDuration; } }
        Item Item { get { return GD.CurrentRound.Item; } }
        /// <summary>
        /// The left side exceeds FinalScoreDelay exactly while Elapsed is below Duration. After
        /// that, brightness falls linearly to 0 over a quarter second, so at Duration + 0.125s it
        /// is 0.5.
        /// </summary>
        float SpotBrightness { get
        {
            if (FinishTime - Elapsed > CDT.FinalScoreDelay)
            {
                return 1f;
            }
            return 1f - Math.Min(1f, (float)((Elapsed - CDT.Duration).TotalSeconds / Utils.QuarterSecond.TotalSeconds));
        } }
        /// <summary>
        /// Stops the whip loop before leaving, and restores the title theme.
        /// </summary>
        public void ExitGame()
        {
            sfi.Stop();
            TitleScreen.PlayThemeSong();
            ExitScreen();
        }
        /// <summary>
        /// Input counts only while the score is above zero. In a lightning round it stops after the
        /// first answer from anyone.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            thumbSum = Vector2.Zero;
            if (CDT.Score > 0)
            {
                if (!GD.IsLightningRound || (GD.IsLightningRound & !lightningSelect))
                {
                    for (int i = 0; i < GD.PlayerCount; ++i)
                    {
                        // A positive stored score means the player has already answered. Any
                        // answer taken here is positive because Score > 0 was checked above.
                        if (GD.CurrentRound.PlayerScores[i] <= 0)
                        {
                            // Humans test every choice button. An AI player acts only on the j ==
                            // 0 pass and only after the prep countdown.
                            for (int j = 0; j < GD.CurrentRound.Choices.Length; ++j)
                            {
                                if (i >= GD.Humans.Length)
                                {   // AI
                                    if (j > 0 || PrepTimer >= TimeSpan.Zero)    // ai can only play once and must wait until timer allows answering
                                    {
                                        break;
                                    }
                                    Buttons btn;
                                    if (aiRoutine(i, out btn))
                                    {
                                        playerSelectionMade(i, btn);
                                    }
                                }
                                else
                                {   // Human
                                    thumbSum += input.CurrentGamePadStates[i].ThumbSticks.Left;
                                    // PrepTimer must be strictly negative, which is one frame
                                    // later than Update's `<= Zero` test.
                                    if (PrepTimer < TimeSpan.Zero)
                                    {   // do not answer itll prep countdown timer is complete
                                        Buttons btn = GameData.GetButtonByIndex(j);
                                        PlayerIndex p;
                                        if (input.IsNewButtonPress(btn, GD.Humans[i], out p))
                                        {
                                            playerSelectionMade(i, btn);
                                        }
                                    }
                                }
                            }
                        }

                        // The pause check runs for each human whether or not they have answered.
                        // It fires on the pause input, or on a controller that was connected last
                        // frame and is not now. The break skips the remaining players this frame.
                        if (i < GD.Humans.Length)
                        {
                            PlayerIndex p;
                            if (input.IsMenuPause(GD.Humans[i], out p) || (!input.CurrentGamePadStates[(int)GD.Humans[i]].IsConnected && input.LastGamePadStates[(int)GD.Humans[i]].IsConnected))
                            {
                                Owner.AddScreen(new PauseMenu(this), p);
                                break;
                            }
                        }
                    }
                }
            }
            // Clamps the combined stick direction to unit length while keeping its direction.
            if (thumbSum.LengthSquared() > 1)
            {
                thumbSum.Normalize();
            }
            base.HandleInput(input);
        }

        /// <summary>
        /// Makes two random rolls: whether to answer on this call, and then whether to answer
        /// correctly. A wrong roll picks any choice uniformly, so it can still hit the correct
        /// button.
        /// </summary>
        private bool aiRoutine(int i, out Buttons btn)
        {
            btn = 0;
            int ai_count = GD.PlayerCount-GD.Humans.Length;
            float ask_chance = getAiSelectionOdds(ai_count);
            if (Utils.RandomFloat()>ask_chance)
            {
                return false;
            }
            float correctChance = getAiCorrectnessOdds(i);
            if (Utils.RandomFloat() <= correctChance)
            {
                btn = GD.CurrentRound.CorrectButton;
            }
            else
            {
                btn = GameData.GetButtonByIndex(Utils.Random.Next(GD.CurrentRound.Choices.Length));
            }
            return true;
        }

        /// <summary>
        /// Returns the chance of answering per call, 1/(interpOdds × f). With one AI, baseOdds is
        /// 220. At full score interpOdds is 440, so the chance is 1/440. At score 400 of 1000 the
        /// max term is 0, interpOdds is 20 and f is 0.84, so the chance is about 0.06. Each
        /// difficulty level multiplies f by 0.6, and lightning doubles f.
        /// </summary>
        private float getAiSelectionOdds(int aic)
        {
            int score = CDT.Score;
            int baseScore = CDT.BaseScore;
            // Fewer AI players give smaller odds and so more eager answers: 300 for three AIs, 220
            // for one.
            int baseOdds = 300 - 40 * (3 - aic);
            float interpOdds = 20f + Math.Max(0, baseOdds - 500f * ((float)(baseScore - score) / baseScore));
            if (score == baseScore)
            {
                interpOdds = baseOdds * 2;
            }
            float f = GD.IsLightningRound ? 2 : 1;
            if(score < (baseScore / 2))
            {
                f*=.84f;
            }
            for (int i = 0; i < TitleScreen.DifficultySetting; ++i)
            {
                f *= 0.6f;
            }
            return 1f / (interpOdds * f);
        }

        /// <summary>
        /// Eases from minOdds to maxOdds as the score drains. At difficulty 0, min is 0.175, max is
        /// 0.84 and scoreBase is 0.77. At score 615 of 1000, bonus is 0.385 and interp is 0.5, so
        /// the result is the midpoint, about 0.51. Higher difficulty raises min and max and shrinks
        /// scoreBase, so accuracy peaks sooner.
        /// </summary>
        private float getAiCorrectnessOdds(int playerIndex)
        {
            int score = CDT.Score;
            int baseScore = CDT.BaseScore;
            float minOdds = 0.175f + Math.Min(0.6f,TitleScreen.DifficultySetting * 0.4f);
            float maxOdds = 0.99f - Math.Max(2-TitleScreen.DifficultySetting,0)*0.075f;
            float scoreBase = 1f - Math.Min(0.95f,0.0575f*(TitleScreen.DifficultySetting+2)*(TitleScreen.DifficultySetting+2));
            for (int i = GD.Humans.Length; i < GD.PlayerCount; ++i)
            {   // in order for one AI to reach threshold, all others must not be correct!
                // Each AI already answering correctly scales maxOdds by 0.92.
                if (GD.CurrentRound.IsCorrect(i))
                {
                    maxOdds*=0.92f;
                }
            }
            float bonus = 1f-(float)score/baseScore;
            float interp = MathHelper.Clamp(bonus / scoreBase, 0f, 1f);
            float result = MathHelper.SmoothStep(minOdds,maxOdds, interp);
            Console.WriteLine("AI Guess Odds: "+result);
            return result;
        }

        /// <summary>
        /// Records the score at this instant and the button pressed. The click is panned by seat:
        /// with 4 players, seat 0 is at -0.5 and seat 3 at 0.5.
        /// </summary>
        private void playerSelectionMade(int i,Buttons btn)
        {
            lightningSelect = true;
            GD.CurrentRound.PlayerScores[i] = CDT.Score;
            GD.CurrentRound.PlayerGuesses[i] = btn;
            tick.Play(1f*TitleScreen.UserSoundSetting, -0.5f, (i / (GD.PlayerCount - 1f)) - 0.5f);
            if (i < GD.Humans.Length)
            {
                Vibrator.Pulse(GD.Humans[i], 0.7f, 1f);
            }
        }

        /// <summary>
        /// The X input turns about the up axis and the Y input about the right axis. A zero
        /// component adds no rotation.
        /// </summary>
        private void RotateQuat(ref Quaternion q, Vector2 inp, Vector3 up, Vector3 right, float rotationSpeed)
        {
            if (inp.X != 0)
            {
                q *= Quaternion.CreateFromAxisAngle(up, inp.X * rotationSpeed);
            }
            if (inp.Y != 0)
            {
                q *= Quaternion.CreateFromAxisAngle(right, inp.Y * rotationSpeed);
            }
        }

        /// <summary>
        /// Each Update handles, in order, pause detection, the prep countdown or timer advance, the
        /// whip sound, item motion or resolution, and the drumroll.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            bool guideOpened = !lastGuide && Guide.IsVisible;
            lastGuide = Guide.IsVisible;
            if (guideOpened)
            {
                paused = true;
                if(!coveredByOtherScreen)
                {
                    Owner.AddScreen(new PauseMenu(this));
                }
                return;
            }
            // Being covered pauses the screen, except by the RevealScreen this screen adds itself
            // when it finishes.
            paused = coveredByOtherScreen & (Owner.TopScreen as RevealScreen==null);
            if (paused)
            {
                if (sfi.State == SoundState.Playing)
                {
                    sfi.Stop();
                }
                return;
            }
            // preparation
            if (PrepTimer > TimeSpan.Zero)
            {
                if (!songPlayed)
                {
                    MediaPlayer.Play(cdSong);
                    MediaPlayer.Volume = 0.28f*TitleScreen.UserMusicSetting;
                    songPlayed = true;
                }
                // A tick plays when PrepTimer crosses a whole-second boundary below 4: from 3 to
                // 2, 2 to 1, and 1 to 0. Crossing below zero keeps Seconds at 0, so no fourth tick
                // plays.
                int prepSeconds = PrepTimer.Seconds;
                if ((PrepTimer -= gameTime.ElapsedGameTime).Seconds < prepSeconds && prepSeconds < 4)
                {
                    tick.Play(1f*TitleScreen.UserSoundSetting, 0f, 0f);
                }
            }
            else if (!CDT.IsComplete)
            {
                TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;
                if (GD.IsLightningRound && lightningSelect)
                {   // Speed through timer in lightrounds after one guess made
                    // After a lightning answer, each Update adds an extra quarter second, so the
                    // timer drains quickly.
                    elapsedGameTime = elapsedGameTime + Utils.QuarterSecond;
                }
                CDT.Elapsed += elapsedGameTime;
            }
            if (PrepTimer <= TimeSpan.Zero && Elapsed < CDT.Duration)
            {
                // Pitch slides from 1 to -1 over Duration. Volume is 1 until the last second and
                // is then squared: 0.5s before Duration gives 0.25 times the sound setting.
                sfi.Pitch = MathHelper.Lerp(1f, -1f, Math.Min(1, (float)Elapsed.TotalSeconds / (float)CDT.Duration.TotalSeconds));
                sfi.Volume = Math.Min(1, (float)(CDT.Duration - Elapsed).TotalSeconds);
                sfi.Volume *= sfi.Volume * TitleScreen.UserSoundSetting;
                if (sfi.State != SoundState.Playing)
                {
                    sfi.Play();
                }
            }
            else if (Elapsed > CDT.Duration)
            {
                sfi.Stop();
            }
            // ItemWorld is never reassigned after construction, so these axes stay fixed.
            Vector3 up = ItemWorld.Up;
            Vector3 right = ItemWorld.Right;
            // resolve
            if (Elapsed >= FinishTime)
            {
                // Without the IsExiting check, another RevealScreen would be added on every frame
                // while the screen transitions off.
                if (!IsExiting)
                {
                    Owner.AddScreen(new RevealScreen(GD));
                    ExitScreen();
                }
            }
            else if (Elapsed > CDT.Duration + SpotTurnOff - ItemResolveTime)
            {
                ItemQ = Quaternion.Lerp(ItemQ, Quaternion.Identity, 1.5f * 2 * (1f / (float)ItemResolveTime.TotalSeconds) * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            else
            {
                float originalAng = (float)Math.Atan2(axis.Y, axis.X);
                // Item
                float s = (float)Math.Max(0, Elapsed.TotalSeconds / (FinishTime - Utils.TwoSeconds).TotalSeconds);
                float rotationSpeed = MathHelper.SmoothStep(StartingSpeed, EndingSpeed, s) / 60f;
                // The axis turn rate falls quadratically from the start speed to the end speed as
                // s grows.
                float aSpeed = MathHelper.Lerp(EndAxisSpeed, StartAxisSpeed, (1 - s) * (1 - s));
                axis = new Vector2((float)Math.Cos(originalAng + aSpeed), (float)Math.Sin(originalAng + aSpeed));
                RotateQuat(ref ItemQ, axis, up, right, rotationSpeed);
            }
            // This plays once, Utils.SecondOver30 after Duration, and stops the music. It is
            // pitched higher in lightning rounds.
            if (!drumPlayed && Elapsed > CDT.Duration + Utils.SecondOver30)
            {
                drumPlayed = true;
                drumroll.Play(.82f*TitleScreen.UserSoundSetting, GD.IsLightningRound? .3f : -.1f, 0f);
                MediaPlayer.Stop();
            }
            {
                // Repeated multiplication and lerping let the quaternion drift from unit length,
                // which would skew the model.
                ItemQ.Normalize();
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }
        public override void LoadContent()
        {
            // CurtainBlend is created alongside the targets as ordinary source-over alpha
            // blending.
            if(shadowTargetA==null || shadowTargetA.IsDisposed || shadowTargetB.IsDisposed)
            {
                shadowTargetA = new RenderTarget2D(Owner.GraphicsDevice, ShadowTargetSize.X, ShadowTargetSize.Y);
                shadowTargetB = new RenderTarget2D(Owner.GraphicsDevice, ShadowTargetSize.X, ShadowTargetSize.Y);
                CurtainBlend = new BlendState();
                CurtainBlend.ColorSourceBlend = Blend.SourceAlpha;
                CurtainBlend.ColorDestinationBlend = Blend.InverseSourceAlpha;
            }
            spotlight = Owner.Game.Content.Load<Texture2D>("spotlight");
            drumroll = Owner.Game.Content.Load<SoundEffect>("sfx/drum");
            tick = Owner.Game.Content.Load<SoundEffect>("sfx/click");
            whip = Owner.Game.Content.Load<SoundEffect>("sfx/whip");
            // A fresh looped instance is created per screen and released in UnloadContent.
            sfi = whip.CreateInstance();
            sfi.IsLooped = true;
            cdSong = Owner.Game.Content.Load<Song>("sfx/horror harp");
            base.LoadContent();
        }
        public override void UnloadContent()
        {
            // The whip loop is made anew for each round's screen.
            sfi.Dispose();
            base.UnloadContent();
        }
        /// <summary>
        /// The first frame fills one target without history and swaps. Every frame then renders
        /// into the current target over the faded previous one, shows it after the prep, and swaps.
        /// Starting from A, the first frame writes A then B and shows B, and the next frame writes
        /// and shows A.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if(paused)
            {
                return;
            }
            // When this flag is set, only the curtain and the shadow are drawn this frame.
            bool CurtainBoxHack = DrawHelper.CurtainBoxHack;
            if (!cleared)
            {
                cleared = true;
                drawItemToRenderTarget(true);
                drawTrgA = !drawTrgA;
                Owner.GraphicsDevice.SetRenderTarget(null);
            }
            if (!paused)
            {
                drawItemToRenderTarget(false);
            }
            drawScene();
            if (PrepTimer <= TimeSpan.Zero)
            {
                Owner.SpriteBatch.Begin(SpriteSortMode.Immediate, CurtainBlend);
                Owner.SpriteBatch.Draw((drawTrgA && !paused) ? shadowTargetA : shadowTargetB, Utils.GetCenter(Owner.GraphicsDevice.Viewport), null, Color.White, 0f, Utils.GetCenter(shadowTargetA), 1f, SpriteEffects.None, 0f);
                Owner.SpriteBatch.End();
            }
            drawTrgA = !drawTrgA;
            float choicesAlpha = 0f;
            // Alpha is 1 while PrepTimer is 3s or more, fades during the 2.x second (2.4s gives
            // 0.4), and is 0 below 2s and throughout play.
            if (PrepTimer.Seconds == 2)
            {
                choicesAlpha = MathHelper.Clamp(PrepTimer.Milliseconds / 1000f, 0f, 1f);
            }
            else if (PrepTimer.Seconds > 2)
            {
                choicesAlpha = 1f;
            }
            if(CurtainBoxHack)
            {
                return;
            }
            DrawHelper.DrawItemChoices(Owner.SpriteBatch, GD.CurrentRound.Choices, -1, choicesAlpha, Vector2.Zero);
            drawGameInfo(gameTime);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Each frame draws the spotlight with a random jitter scaled by 1.2, then the faded
        /// previous frame, then the model with black ambience and no lighting. The result builds up
        /// a shadow with trails.
        /// </summary>
        private void drawItemToRenderTarget(bool skipPreviousRT)
        {
            Owner.GraphicsDevice.SetRenderTarget(drawTrgA ? shadowTargetA : shadowTargetB);
            Owner.GraphicsDevice.Clear(RTClearColor);
            Owner.SpriteBatch.Begin();
            Owner.SpriteBatch.Draw(spotlight, Utils.GetCenter(shadowTargetA) + Utils.RandomVector2()*1.2f, null, Color.White, 0f, Utils.GetCenter(spotlight), 1f, SpriteEffects.None, 0f);
            if(!skipPreviousRT)
            { Owner.SpriteBatch.Draw(drawTrgA ? shadowTargetB : shadowTargetA, Vector2.Zero, Color.White * ShadowFadeFactor); }
            Owner.SpriteBatch.End();
            Utils.EnableAmbience(Item.Model, Color.Black);
            Utils.EnableLighting(Item.Model, 0f); // for shadows
            Item.Model.Draw(ItemWorld * Matrix.CreateFromQuaternion(ItemQ), DrawHelper.LookAtZ, DrawHelper.Proj45);
            if (SpotBrightness < 1f)
            {
                Owner.SpriteBatch.Begin();
                // Color × float scales every channel, so the overlay's strength grows as
                // brightness falls and reaches full grey at 0.
                Utils.FillViewport(Owner.SpriteBatch, RTClearColor * (1f - SpotBrightness));
                Owner.SpriteBatch.End();
            }
            Owner.GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Draws only the curtain backdrop behind the shadow.
        /// </summary>
        private void drawScene()
        {
            Owner.SpriteBatch.Begin();
            DrawHelper.DrawCurtain(Owner.SpriteBatch, 0f);
            Owner.SpriteBatch.End();
            
        }

        static BlendState CurtainBlend;
        /// <summary>
        /// Performs the same draw-and-swap step as the shadow block inside Draw.
        /// </summary>
        private void drawRenderTarget()
        {
            Owner.SpriteBatch.Begin(SpriteSortMode.Immediate, CurtainBlend);
            Owner.SpriteBatch.Draw((drawTrgA && !paused) ? shadowTargetA : shadowTargetB, Utils.GetCenter(Owner.GraphicsDevice.Viewport), null, Color.White,0f, Utils.GetCenter(shadowTargetA), 1f, SpriteEffects.None, 0f);
            Owner.SpriteBatch.End();
            drawTrgA = !drawTrgA;
        }

        private void drawGameInfo(GameTime gt)
        {
            Owner.SpriteBatch.Begin();
            // Player Count/Scores/Guesses/Picture
            for (int i = 0; i < GD.PlayerCount; ++i)
            {
                int score = GD.Scores[i];
                // A stored guess of 0 means the player has not answered yet.
                PlayerStatus status = GD.CurrentRound.PlayerGuesses[i] == 0 ? PlayerStatus.Watching : PlayerStatus.Selected;
                DrawHelper.DrawPlayerData(Owner.SpriteBatch, i, GD.PlayerCount, GD.GetPlayerName(i), score, status);
            }
            // Round #/#Players (bottom right)
            DrawHelper.DrawRound(Owner.SpriteBatch, GD);
            // Timer
            DrawHelper.DrawTimer(Owner.SpriteBatch, CDT, GD.CurrentRound.PlayerScores);
            // Shows 3, 2 and 1 during the last three prep seconds. Each digit shrinks as its
            // second runs out: at 2.75s it shows "3" at a scale of 0.8 + 3.2 × 0.75 = 3.2.
            if (PrepTimer > TimeSpan.Zero && PrepTimer < Utils.ThreeSeconds)
            {
                SpriteFont font = DrawHelper.Fonts[8];
                string s = "" + (PrepTimer.Seconds + 1);
                Vector2 center = Utils.GetCenter(Owner.GraphicsDevice.Viewport);
                Vector2 origin = Utils.GetCenter(font, s);
                float scale = MathHelper.Lerp(0.8f, 4f, PrepTimer.Milliseconds / 1000f);
                // A black copy offset 2 pixels sits behind the blue digit as a drop shadow.
                Owner.SpriteBatch.DrawString(font, s, center + Vector2.One * 2f, Color.Black, 0f, origin, scale, SpriteEffects.None, 0f);
                Owner.SpriteBatch.DrawString(font, s, center, Color.SkyBlue, 0f, origin, scale, SpriteEffects.None, 0f);
            }
            if(GD.IsLightningRound && !lightningSelect)
            {
                // The factor runs between 0 and 0.5 once per second, so the text pulses from white
                // to half-way to yellow.
                Color t = Color.Lerp(Color.White, Color.Yellow, Math.Abs(gt.TotalGameTime.Milliseconds - 500) / 1000f);
                SpriteFont f = DrawHelper.Fonts[2];
                // With 10 rounds and 2 extra lightning rounds, lightning starts at index 7, so
                // RoundIndex 7 reads "(1/3)".
                string s = String.Format(LightningMsg, 1+GD.RoundIndex-(GD.RoundCount-(1+GD.ExtraLightningRounds)), GD.ExtraLightningRounds+1);
                // Two black copies offset by a pixel either way outline the coloured banner.
                Owner.SpriteBatch.DrawString(f, s, LightningMsgPos-Vector2.One, Color.Black, 0f, Utils.GetCenter(f, s), LightningScale, SpriteEffects.None,0f);
                Owner.SpriteBatch.DrawString(f, s, LightningMsgPos+Vector2.One, Color.Black, 0f, Utils.GetCenter(f, s), LightningScale, SpriteEffects.None,0f);
                Owner.SpriteBatch.DrawString(f, s, LightningMsgPos, t, 0f, Utils.GetCenter(f, s), LightningScale, SpriteEffects.None,0f);
            }
            Owner.SpriteBatch.End();
        }
    }
}
