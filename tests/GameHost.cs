using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using ShadowShapes;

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
                Game.RunOneFrame();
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
        public static void Step(double seconds)
        {
            var dt = TimeSpan.FromSeconds(1 / 60.0);
            for (double t = 0; t < seconds; t += dt.TotalSeconds)
            {
                total += dt;
                var gt = new GameTime(total, dt);
                DrawHelper.GTime = gt;
                Manager.Update(gt);
            }
            Game.RunOneFrame();
        }

        public static GameScreen Top { get { return Manager.TopScreen; } }

        /// <summary>
        /// Hands the top screen one new press of the buttons on a pad, the way the manager does.
        /// </summary>
        public static void Press(PlayerIndex player, params Buttons[] buttons)
        {
            Top.HandleInput(Input(player, buttons));
        }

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
