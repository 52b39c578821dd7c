// Stands in for the Xbox 360 controller: an SDL virtual game controller, attached at the program's
// start, that MonoGame's GamePad reports as player one's pad. Its controls follow keyboard keys that
// the game does not read alongside the same control, so no key acts twice; tests press its controls
// with Press/Release, SetSticks and SetTriggers.
//
// Pad control              Keys
// Left stick               T up, F left, G down, H right
// Right stick              I up, J left, K down, L right
// D-pad                    Home up, Delete left, End down, Page Down right
// A, B, X, Y               Space, B, X, Y
// Start, Back              P, Backspace
// Left, right shoulder     Q, E
// Left, right trigger      1, 3
// Left, right stick click  V, M
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    public class VirtualGamePad : GameComponent
    {
        // The name MonoGame DesktopGL loads SDL2 by on Linux, so these calls reach the same library.
        const string Sdl = "libSDL2-2.0.so.0";

        [DllImport(Sdl)]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(Sdl)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(Sdl)]
        static extern void SDL_JoystickUpdate();

        /// <summary>
        /// SDL's game-controller button order: a virtual controller's button i is this control.
        /// </summary>
        static readonly Buttons[] SdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        static readonly Keys[] ButtonKeys =
        {
            Keys.Space, Keys.B, Keys.X, Keys.Y, Keys.Back, Keys.P, Keys.V, Keys.M, Keys.Q, Keys.E,
            Keys.Home, Keys.End, Keys.Delete, Keys.PageDown, Keys.D1, Keys.D3
        };

        static readonly Buttons[] KeyButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.Start, Buttons.LeftStick,
            Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown,
            Buttons.DPadLeft, Buttons.DPadRight, Buttons.LeftTrigger, Buttons.RightTrigger
        };

        static IntPtr joystick;
        static Buttons held;
        static Vector2 leftStick, rightStick;
        static float leftTrigger, rightTrigger;

        /// <summary>
        /// Adds the pad to the game; it is attached when the game initialises its components.
        /// </summary>
        public static void Attach(Game game)
        {
            game.Components.Add(new VirtualGamePad(game));
        }

        VirtualGamePad(Game game)
            : base(game)
        {
            // Runs before every other component, so the screens read this frame's pad.
            UpdateOrder = int.MinValue;
        }

        public override void Initialize()
        {
            // Type 1 is SDL_JOYSTICK_TYPE_GAMECONTROLLER: 6 axes and 15 buttons in SDL's order.
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            Apply();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            Apply();
        }

        /// <summary>
        /// Holds the given buttons down (Buttons.LeftTrigger/RightTrigger pull a trigger fully)
        /// until Release.
        /// </summary>
        public static void Press(Buttons buttons)
        {
            held |= buttons;
            Apply();
        }

        public static void Release(Buttons buttons)
        {
            held &= ~buttons;
            Apply();
        }

        /// <summary>
        /// Stick positions from -1 to 1, XNA's way round (positive Y is up).
        /// </summary>
        public static void SetSticks(Vector2 left, Vector2 right)
        {
            leftStick = left;
            rightStick = right;
            Apply();
        }

        /// <summary>
        /// Trigger positions from 0 to 1.
        /// </summary>
        public static void SetTriggers(float left, float right)
        {
            leftTrigger = left;
            rightTrigger = right;
            Apply();
        }

        /// <summary>
        /// Writes the pressed controls and keys to the virtual controller and has SDL take them in
        /// at once, so GamePad.GetState reports them from now on.
        /// </summary>
        static void Apply()
        {
            if (joystick == IntPtr.Zero)
                return;

            KeyboardState keys = Keyboard.GetState();
            Buttons buttons = held;
            for (int i = 0; i < ButtonKeys.Length; i++)
            {
                if (keys.IsKeyDown(ButtonKeys[i]))
                    buttons |= KeyButtons[i];
            }

            for (int i = 0; i < SdlButtons.Length; i++)
            {
                SDL_JoystickSetVirtualButton(joystick, i, (byte)((buttons & SdlButtons[i]) != 0 ? 1 : 0));
            }

            Vector2 left = KeyStick(keys, Keys.T, Keys.F, Keys.G, Keys.H, leftStick);
            Vector2 right = KeyStick(keys, Keys.I, Keys.J, Keys.K, Keys.L, rightStick);

            // SDL's stick Y runs downward; its triggers run from -32768 (at rest) to 32767.
            SDL_JoystickSetVirtualAxis(joystick, 0, StickAxis(left.X));
            SDL_JoystickSetVirtualAxis(joystick, 1, StickAxis(-left.Y));
            SDL_JoystickSetVirtualAxis(joystick, 2, StickAxis(right.X));
            SDL_JoystickSetVirtualAxis(joystick, 3, StickAxis(-right.Y));
            SDL_JoystickSetVirtualAxis(joystick, 4, TriggerAxis((buttons & Buttons.LeftTrigger) != 0 ? 1 : leftTrigger));
            SDL_JoystickSetVirtualAxis(joystick, 5, TriggerAxis((buttons & Buttons.RightTrigger) != 0 ? 1 : rightTrigger));

            SDL_JoystickUpdate();
        }

        /// <summary>
        /// The keys push the stick fully; with none of them down the stick stays where it was set.
        /// </summary>
        static Vector2 KeyStick(KeyboardState keys, Keys up, Keys left, Keys down, Keys right, Vector2 stick)
        {
            if (keys.IsKeyDown(left) || keys.IsKeyDown(right))
                stick.X = (keys.IsKeyDown(right) ? 1 : 0) - (keys.IsKeyDown(left) ? 1 : 0);
            if (keys.IsKeyDown(up) || keys.IsKeyDown(down))
                stick.Y = (keys.IsKeyDown(up) ? 1 : 0) - (keys.IsKeyDown(down) ? 1 : 0);
            return stick;
        }

        static short StickAxis(float value)
        {
            return (short)(value < 0 ? value * 32768 : value * 32767);
        }

        static short TriggerAxis(float value)
        {
            return (short)(value * 65535 - 32768);
        }
    }
}
