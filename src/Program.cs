namespace Run
{
    #region Entry Point
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Run game = new Run())
            {
                game.Run();
            }
        }
    }
#endif
    #endregion
}
