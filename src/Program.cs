namespace cog
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (CogGame game = new CogGame())
            {
                game.Run();
            }
        }
    }
#endif
}
