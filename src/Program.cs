#region Using Statements
#endregion

namespace Missile_Escape___x86
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (MissileEscape game = new MissileEscape())
            {
                game.Run();
            }
        }
    }
#endif
}
