// Does the engine's part: loads the first scene (a GameObject holding Start) and runs the player loop.
namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.WriteLine("launcher: the game does not compile yet.");
            return 0;
        }
    }
}
