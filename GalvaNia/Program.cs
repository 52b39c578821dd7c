namespace GalvaNia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Disposing releases the game and its graphics resources after Run returns.
            using (GameStateManagementGame game = new GameStateManagementGame())
            {
                VirtualGamePad.Attach(game);
                game.Run();
            }
        }
    }
}
