namespace Aether
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (AetherGame game = new AetherGame())
            {
                game.Run();
            }
        }
    }
#endif
}
