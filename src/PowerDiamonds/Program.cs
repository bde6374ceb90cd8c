namespace PowerDiamonds
{
    /// <summary>
    /// Desktop start of the game.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The using block disposes the game and its graphics resources after Run returns.
        /// </summary>
        static void Main()
        {
            using (var game = new Game1())
                game.Run();
        }
    }
}
