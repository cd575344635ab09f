// Plain stand-in for the game's servers (server list over HTTP, login and game server over TCP on 127.0.0.1).
namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.WriteLine("GameServer stand-in: not serving yet.");
            return 0;
        }
    }
}
