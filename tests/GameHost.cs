using System;
using System.Collections.Concurrent;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using ShadowShapes;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ShadowShapes.Tests
{
    /// <summary>
    /// One Game1 for the whole run (its static state loads once), on a thread of its own, since
    /// the OpenGL context belongs to the thread that made it.
    /// </summary>
    static class GameHost
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public static Game1 Game;
        public static ScreenManager Manager;
        static TimeSpan total = TimeSpan.Zero;

        static bool started;

        static void Start()
        {
            started = true;
            new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
            Do(() =>
            {
                Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                Game = new Game1();
                Frame();
                Manager = Game.Components.OfType<ScreenManager>().Single();
            });
        }

        /// <summary>
        /// Runs a test's body on the game's thread.
        /// </summary>
        public static void Do(Action body)
        {
            if (!started)
                Start();
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// Steps the screen manager's own Update by game time, 1/60 s at a time, and draws one frame
        /// at the end.
        /// </summary>
        public static void Step(double seconds, bool draw = true)
        {
            var dt = TimeSpan.FromSeconds(1 / 60.0);
            for (double t = 0; t < seconds; t += dt.TotalSeconds)
            {
                total += dt;
                var gt = new GameTime(total, dt);
                DrawHelper.GTime = gt;
                Manager.Update(gt);
            }
            if (draw)
                Frame();
        }

        /// <summary>
        /// One tick of the real game: one update of 1/60 s and one draw.
        /// </summary>
        public static void Frame()
        {
            Game.ResetElapsedTime();
            Game.RunOneFrame();
        }

        public static GameScreen Top { get { return Manager.TopScreen; } }

        /// <summary>
        /// Hands the top screen one new press of the buttons on a pad, the way the manager does.
        /// </summary>
        public static void Press(PlayerIndex player, params Buttons[] buttons)
        {
            for (int i = 0; i < 600 && Top.ScreenState != ScreenState.Active; i++)
                Step(1 / 60.0, false);
            Assert.Equal(ScreenState.Active, Top.ScreenState);
            Top.HandleInput(Input(player, buttons));
            Step(0.1);
        }

        public static void Press(params Buttons[] buttons)
        {
            Press(PlayerIndex.One, buttons);
        }

        /// <summary>
        /// The texts of a menu's entries.
        /// </summary>
        public static string[] Entries(GameScreen menu)
        {
            var entries = (List<MenuEntry>)typeof(MenuScreen).GetProperty("MenuEntries", Hidden).GetValue(menu);
            return entries.Select(e => e.Text).ToArray();
        }

        public static int Selected(GameScreen menu)
        {
            return (int)typeof(MenuScreen).GetProperty("SelectedIndex", Hidden).GetValue(menu);
        }

        /// <summary>
        /// Moves a menu's selection to the entry with that text and picks it.
        /// </summary>
        public static void Choose(string entry)
        {
            var menu = Top;
            int target = Array.IndexOf(Entries(menu), entry);
            Assert.True(target >= 0, entry + " is not in " + string.Join(", ", Entries(menu)));
            while (Selected(menu) != target)
                Press(Buttons.DPadDown);
            Press(Buttons.A);
        }

        /// <summary>
        /// The title screen's A: the main menu, over the title.
        /// </summary>
        public static Menus.MainMenuScreen MainMenu()
        {
            BackToTitle();
            Press(Buttons.A);
            return Assert.IsType<Menus.MainMenuScreen>(Top);
        }

        /// <summary>
        /// No games played and no items seen; the game keeps them in memory for the whole run.
        /// </summary>
        public static void ResetRecords()
        {
            typeof(Records).GetField("GamesPlayed", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new int[2, Menus.RoundsMenuScreen.MaxRoundLengths]);
            foreach (var name in Records.ItemsEncountered.Keys.ToList())
                Records.ItemsEncountered[name] = 0;
        }

        /// <summary>
        /// Runs the body with the full game bought, and puts the game back in trial after.
        /// </summary>
        public static void Bought(Action body)
        {
            Guide.IsBought = true;
            try { body(); }
            finally { Guide.IsBought = false; }
        }

        /// <summary>
        /// Whether the pad's motors have a pulse waiting or running.
        /// </summary>
        public static bool Pulsing(PlayerIndex player)
        {
            var pulses = (TimeSpan[])typeof(Vibrator).GetField("pulses", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return pulses[(int)player] != TimeSpan.Zero;
        }

        /// <summary>
        /// Steps the game until a screen of that type is on top and active.
        /// </summary>
        public static T WaitFor<T>(double seconds = 15) where T : GameScreen
        {
            for (double t = 0; t < seconds && !(Top is T && Top.ScreenState == ScreenState.Active); t += 1 / 60.0)
                Step(1 / 60.0, false);
            Frame();
            Assert.IsType<T>(Top);
            return (T)Top;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Hidden).GetValue(owner);
        }

        public const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        public static InputState Input(PlayerIndex player, params Buttons[] buttons)
        {
            var input = new InputState();
            for (int i = 0; i < InputState.MaxInputs; i++)
                input.LastGamePadStates[i] = input.CurrentGamePadStates[i] = Connected();
            input.CurrentGamePadStates[(int)player] = Connected(buttons);
            return input;
        }

        public static GamePadState Connected(params Buttons[] buttons)
        {
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        }

        /// <summary>
        /// Leaves only the title screen, past its intro, on the stack.
        /// </summary>
        public static TitleScreen BackToTitle()
        {
            var title = Manager.GetScreens().OfType<TitleScreen>().First();
            foreach (var screen in Manager.GetScreens())
                if (screen != title)
                    Manager.RemoveScreen(screen);
            foreach (var ad in Game.Components.OfType<JalraBex.UnAdComp>().ToList())
                Game.Components.Remove(ad);
            Step(TitleScreen.IntroSecs + 1);
            return title;
        }
    }
}
