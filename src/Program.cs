namespace Spacewar
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game and its resources when Run returns.
            using (RunnerGame game = new RunnerGame())
            {
                game.Run();
            }
        }
    }
}
