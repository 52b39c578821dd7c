namespace GalvaNia
{
    /// <summary>
    /// Phases of a level, in the order they happen.
    /// </summary>
    public enum LevelState
    {        
        Intro,        
        InGame,        
        Finish,
    }
}
