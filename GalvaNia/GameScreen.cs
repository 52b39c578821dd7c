using System;
using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// A layer of the game held by the ScreenManager: a menu, a level or a popup. It transitions
    /// on and off, takes input while it is the topmost active screen, and draws itself.
    /// </summary>
    public abstract class GameScreen
    {
        /// <summary>
        /// The pad index of player one, as the splash screen chose it.
        /// </summary>
        public static int ControllerIndex
        {
            get { return SYTAREL_Statics.playerIndex; }
        }

        /// <summary>
        /// A popup leaves the screens beneath it drawn and running.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }

        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// 1 is fully off, 0 is fully on.
        /// </summary>
        public float TransitionPosition { get; protected set; }

        public byte TransitionAlpha
        {
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// Set by ExitScreen: the screen is removed once its transition off ends.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        bool otherScreenHasFocus;

        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player whose input this screen takes; null takes any player's.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        protected GameScreen()
        {
            TransitionPosition = 1;
            ScreenState = ScreenState.TransitionOn;
        }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Runs every frame, whether or not the screen has focus, and moves its transition.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the transition position; returns false once it has reached its end.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            TransitionPosition += transitionDelta * direction;

            if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called only while the screen is the topmost active one.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Transitions the screen off and then removes it.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }
    }
}
