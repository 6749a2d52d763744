#region Using Statements
#endregion

namespace Peldaro
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Peldaro _game = new Peldaro())
            {
                _game.Run();
            }
        }
    }

#endif
}
