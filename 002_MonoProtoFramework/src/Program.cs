#region Using Statements
#endregion

namespace MonoProtoFramework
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
            // The using block disposes the game once Run returns.
            using (var game = new TestGame())
                game.Run();
        }
    }
}
