namespace GalvaNia
{
    /// <summary>
    /// Describes the transition state of a screen.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Order follows a screen's lifetime from coming on to being hidden.
        /// </summary>
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
