using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Xna.Framework;

namespace ShadowShapes.Tests
{
    /// <summary>
    /// A game pad made with SDL's virtual joysticks, which MonoGame then reads as a connected pad,
    /// for the parts of the game that read the pads themselves.
    /// </summary>
    sealed class VirtualPad : IDisposable
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)] static extern Guid SDL_JoystickGetDeviceGUID(int deviceIndex);
        [DllImport(Sdl)] static extern void SDL_JoystickGetGUIDString(Guid guid, StringBuilder text, int size);
        [DllImport(Sdl)] static extern int SDL_GameControllerAddMapping(string mapping);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_NumJoysticks();
        [DllImport(Sdl)] static extern int SDL_JoystickIsVirtual(int deviceIndex);

        /// <summary>
        /// SDL's button numbers in the mapping below.
        /// </summary>
        public const int A = 0, B = 1, Back = 4, Start = 6, DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;

        readonly IntPtr joystick;

        public VirtualPad()
        {
            int index = SDL_JoystickAttachVirtual(2, 6, 15, 0);
            var guid = new StringBuilder(64);
            SDL_JoystickGetGUIDString(SDL_JoystickGetDeviceGUID(index), guid, guid.Capacity);
            SDL_GameControllerAddMapping(guid + ",Virtual Pad,a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6,leftstick:b7," +
                "rightstick:b8,leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12,dpleft:b13,dpright:b14," +
                "leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,");
            // Attached again so that the mapping makes it a game controller.
            SDL_JoystickDetachVirtual(index);
            index = SDL_JoystickAttachVirtual(2, 6, 15, 0);
            joystick = SDL_JoystickOpen(index);
            Pump();
        }

        public void Set(int button, bool down)
        {
            SDL_JoystickSetVirtualButton(joystick, button, (byte)(down ? 1 : 0));
            Pump();
        }

        /// <summary>
        /// Presses a button for a few frames of the real game, then lets it go for a few.
        /// </summary>
        public void Tap(int button)
        {
            Set(button, true);
            Frames(3);
            Set(button, false);
            Frames(3);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Pump();
                GameHost.Frame();
            }
        }

        /// <summary>
        /// MonoGame's own event loop, which the real run calls before every frame.
        /// </summary>
        static void Pump()
        {
            Platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Platform, null);
        }

        static object Platform
        {
            get { return typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameHost.Game); }
        }

        /// <summary>
        /// Whether the game has asked its platform to quit since the last call; the run loop would
        /// end there, and the tests' game goes on.
        /// </summary>
        public static bool TakeExit()
        {
            var field = Platform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance);
            bool exiting = (int)field.GetValue(Platform) > 0;
            field.SetValue(Platform, 0);
            return exiting;
        }

        public void Dispose()
        {
            for (int i = SDL_NumJoysticks() - 1; i >= 0; i--)
                if (SDL_JoystickIsVirtual(i) != 0)
                    SDL_JoystickDetachVirtual(i);
            SDL_JoystickClose(joystick);
            Pump();
        }
    }
}
