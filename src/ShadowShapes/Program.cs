namespace ShadowShapes
{
    /// <summary>
    /// Entry point: creates the game and runs it until it exits.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Run returns once the game exits, and the using block then disposes the game.
            using (Game1 g = new Game1())
            {
                g.Run();
            }
        }
    }
}
